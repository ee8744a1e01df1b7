using System;
using System.Linq.Expressions;
using EvviNo.Hub.Sdk.ClientPlatform.Api.DataCache;

namespace EvviNo.Hub.Sdk.ClientPlatform.LiteDbCache
{
    public class LiteDbCacheTableEntity : LiteDbEntity<CacheRecord, string>
    {        

        /// <summary>
        /// default constructor
        /// </summary>
        /// <param name="name">collection name</param>
        public LiteDbCacheTableEntity(ICacheConnection connection, string name) : base(connection, name) { }
               

        /// <summary>
        /// default column to be used for lookup
        /// </summary>
        protected override Expression<Func<CacheRecord, object>> DefaultLookupField()
        {
            return x => x.Name;
        }


        /// <summary>
        /// default column to be used as filter
        /// </summary>
        /// <param name="id"></param>
        protected override Expression<Func<CacheRecord, bool>> DefaultLookupFieldFilter(string id)
        { 
            return x => x.Name == id;
        }
        
    }
}
