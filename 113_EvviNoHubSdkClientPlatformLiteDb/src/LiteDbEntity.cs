using LiteDB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.ClientPlatform.Api.DataCache;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;

namespace EvviNo.Hub.Sdk.ClientPlatform.LiteDbCache
{

    public abstract class LiteDbEntity<_DataType, _LookupType>
    {

        protected string DbFile { get; private set; }


        /// <summary>
        /// Gets the collection name
        /// </summary>
        public string Name { get; private set; }


        /// <summary>
        /// Gets the DB Set. 
        /// </summary>
        public ILiteCollection<_DataType> DbSet { get; private set; }


        /// <summary>
        /// Gets the Database
        /// </summary>
        public LiteDatabase Database { get; private set; }


        /// <summary>
        /// default constructor
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="name"></param>
        protected LiteDbEntity(ICacheConnection connection, string name = null)
        {
            this.Name = !name.IsNullOrEmpty() ? name : typeof(_DataType).Name;
            this.Database = (LiteDatabase) connection.Connection;
            DbSet = Database.GetCollection<_DataType>(Name, BsonAutoId.ObjectId);
        }



        #region KeepAlive

        /// <summary>
        /// Gets the Database Connection
        /// </summary>
        public static LiteDatabase GetDatabase(string dbFile, string password)
        {
            var connectionString = "FileName=" + dbFile + ";Password='" + password + "';Connection='Shared';auto-rebuild=true";
            return new LiteDatabase(connectionString);
        }


        /// <summary>
        /// Datadel
        /// </summary>
        public async Task<int> DeleteAllAsync()
        {
            return await Task.Run(() =>
            {
                return DbSet.DeleteAll();

            });
        }


        #endregion
        #region Multiple



        /// <summary>
        /// Datadel
        /// </summary>
        public virtual int DeleteAll()
        {
            return DbSet.DeleteAll();

        }

        /// <summary>
        /// Datadel
        /// </summary>
        public virtual int Delete(_LookupType entityId)
        {
            return DbSet.Delete(new BsonValue(entityId)) ? 1 : 0;
        }

        /// <summary>
        /// Datadel
        /// </summary>
        public virtual async Task<int> DeleteAsync(_LookupType id)
        {
            return await Task.Run(() => { return Delete(id); });
        }



        /// <summary>
        /// Liste
        /// </summary>
        /// <returns>Liste</returns>
        public IQueryable<_DataType> Get()
        {
            return DbSet.Query().ToEnumerable().AsQueryable();
        }

        /// <summary>
        /// Liste
        /// </summary>
        /// <returns>Liste</returns>
        public _DataType Get(_LookupType id)
        {
            return this.DbSet.FindById(new BsonValue(id));
        }

        /// <summary>
        /// Liste
        /// </summary>
        /// <returns>Liste</returns>
        public async Task<_DataType> GetAsync(_LookupType id)
        {
            return await Task.Run(() => { return this.DbSet.FindById(new BsonValue(id)); });
        }

        /// <summary>
        /// Liste
        /// </summary>
        /// <returns>Liste</returns>
        public async Task<IQueryable<_DataType>> GetAsync()
        {
            return await Task.Run(() => { return DbSet.Query().ToEnumerable().AsQueryable(); });
        }


        /// <summary>
        /// Ekleme (Insert into)
        /// </summary>
        /// <param name="collection">Kaydedilecek nesneler</param>
        /// <returns>Kaydedilen nesne sayısı</returns>
        public async Task<int> InsertAllAsync(IEnumerable<_DataType> collection)
        {
            return await Task.Run(() =>
            {
                if (collection is null || !collection.Any())
                {
                    return 0;
                }

                const int batchSize = 5000;
                return DbSet.InsertBulk(collection, batchSize);
            });
        }


        /// <summary>
        /// Ekleme (Insert into)
        /// </summary>
        /// <param name="entity">Kaydedilecek nesne</param>
        /// <returns>Kaydedilen nesnenin anahtarı</returns>
        public async Task<_LookupType> InsertAsync(_DataType entity)
        {
            return await Task.Run(() =>
            {
               return Insert(entity);
            });
        }

        /// <summary>
        /// Ekleme (Insert into)
        /// </summary>
        /// <param name="entity">Kaydedilecek nesne</param>
        /// <returns>Kaydedilen nesnenin anahtarı</returns>
        public _LookupType Insert(_DataType entity)
        {
            if(entity == null)
                return default(_LookupType);
            var newId = DbSet.Insert(entity);
            return Utils.CastType<_LookupType>(newId.RawValue);
        }




        /// <summary>
        /// Güncelleme (Update)
        /// </summary>
        /// <param name="entity">Kaydedilecek nesne</param>
        public async Task<int> UpdateAsync(_DataType entity)
        {
            return await Task.Run(() =>
            {
                return Update(entity);
            });
        }


        /// <summary>
        /// Güncelleme (Update)
        /// </summary>
        /// <param name="entity">Kaydedilecek nesne</param>
        public int Update(_DataType entity)
        {
            if (entity != null)
            {
                if (DbSet.Update(entity))
                    return 1;
            }

            return 0;
        }



        /// <summary>
        /// Güncelleme (Upsert)
        /// </summary>
        /// <param name="entity">Kaydedilecek nesne</param>
        public int Upsert(_DataType entity)
        {
            if(entity != null) { 
                DbSet.Upsert(entity);
                return 1;
            }

            return 0;
        }



        /// <summary>
        /// Güncelleme (Upsert)
        /// </summary>
        /// <param name="entities">Kaydedilecek nesneler</param>
        public int Upsert(ICollection<_DataType> entities)
        {
            return entities.Select(e => DbSet.Upsert(e)).Count();
        }

        /// <summary>
        /// Güncelleme (Upsert)
        /// </summary>
        /// <param name="entity">Kaydedilecek nesne</param>
        public async Task<int> UpsertAsync(_DataType entity)
        {
            return await Task.Run(() =>
            {
                return Upsert(entity);
            });
        }



        /// <summary>
        /// Güncelleme (Upsert)
        /// </summary>
        /// <param name="entities">Kaydedilecek nesneler</param>
        public async Task<int> UpsertAsync(ICollection<_DataType> entities)
        {
            return await Task.Run(() =>
            {
                return entities.Select(e => DbSet.Upsert(e)).Count();
            });
        }



        /// <summary>
        /// Güncelleme (Upsert)
        /// </summary>
        /// <param name="entities">Kaydedilecek nesneler</param>
        public async Task<int> RunSql(ICollection<_DataType> entities)
        {
            return await Task.Run(() =>
            {
                return entities.Select(e => DbSet.Upsert(e)).Count();
            });
        }

        #endregion



        #region abstract methods


        protected abstract Expression<Func<_DataType, object>> DefaultLookupField();


        protected abstract Expression<Func<_DataType, bool>> DefaultLookupFieldFilter(_LookupType id);

        #endregion

    }
}
