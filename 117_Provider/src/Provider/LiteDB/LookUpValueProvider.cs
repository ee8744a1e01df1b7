/*
 * Stores and reads named lookup values through a LiteDB repository obtained from the injected
 * IDbContext. Each method opens its own async storage context, makes one repository call and
 * disposes the context on return, so the provider keeps no state besides the context source.
 */
namespace Provider.LiteDB
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using Core.Model;
    using Core.Provider;

    using global::LiteDB;

    using Storage.Contexts;

    using EvviNo.Hub.Logging;

    public class LookUpValueProvider : ILookUpValueProvider
    {
        private readonly IDbContext dbContext;

        public LookUpValueProvider(IDbContext dbContext)
        {
            this.dbContext = dbContext;
        }

        public async Task<bool> SaveLookUpValueAsync(LookUpValueModel lookUp)
        {
            using ILiteDbContextAsync storageContext = this.dbContext.GetAsyncStorageContext();
            return await storageContext.LookUpValueRepository.UpsertAsync(lookUp).ConfigureAwait(false);
        }

        public async Task<int> SaveLookUpValueAsync(ICollection<LookUpValueModel> lookupValues)
        {
            using ILiteDbContextAsync storageContext = this.dbContext.GetAsyncStorageContext();
            return await storageContext.LookUpValueRepository.UpsertManyAsync(lookupValues).ConfigureAwait(false);
        }

        public async Task<int> DeleteLookUpValueAsync(string name)
        {
            using ILiteDbContextAsync storageContext = this.dbContext.GetAsyncStorageContext();
            // Matches the document _id against name through the @0 parameter, so the name is bound
            // as a value rather than written into the expression text.
            return await storageContext.LookUpValueRepository.DeleteManyAsync(BsonExpression.Create("$._id = @0", name)).ConfigureAwait(false);
        }

        public async Task<string> GetLookUpValueAsync(string name)
        {
            using ILiteDbContextAsync storageContext = this.dbContext.GetAsyncStorageContext();
            // Compares names ignoring case; when several stored names differ only in case the
            // first returned wins, and no match yields null.
            return (await storageContext.LookUpValueRepository.GetManyAsync(lv => lv.Name.Equals(name, System.StringComparison.OrdinalIgnoreCase)).ConfigureAwait(false)).FirstOrDefault()?.Value;
        }

        public async Task<Dictionary<string, string>> GetAllLookupsAsync(ICollection<string> names)
        {
            using ILiteDbContextAsync storageContext = this.dbContext.GetAsyncStorageContext();
            // names.Contains uses the collection's own equality, so for a default string list or
            // set this match is case-sensitive, unlike GetLookUpValueAsync.
            IEnumerable<LookUpValueModel> result = await storageContext.LookUpValueRepository.GetManyAsync(lv => names.Contains(lv.Name)).ConfigureAwait(false);
            var dict = new Dictionary<string, string>();
            foreach (LookUpValueModel r in result)
            {
                // Dictionary.Add throws ArgumentException if two returned values share a Name;
                // requested names with no stored value are simply absent.
                dict.Add(r.Name, r.Value);
            }

            return dict;
        }
    }
}
