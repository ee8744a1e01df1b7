/*
 * Stores branded resources on the generic repository, keyed by Id, and adds a lookup by name that
 * runs under the shared lock.
 */
using LiteDB;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Storage.Contract.Models;
using EvviNo.IntelligentHub.Storage.Contract.Repositories;

namespace EvviNo.IntelligentHub.Storage.LiteDb.Repositories
{
    internal class BrandingRepository : GenericRespository<BrandedResource>, IBrandingRepository
    {
        /// <inheritdoc />
        public BrandingRepository(LiteDatabase dataContext, SemaphoreSlim dbLock)
            : base(dataContext, dbLock)
        {
            BsonMapper.Global.Entity<BrandedResource>()
                .Id(x => x.Id);
        }

        /// <inheritdoc/>
        public BrandedResource Get(string name)
        {
            Validator.ValidateString(name, nameof(name));

            // The name is passed as parameter @0 instead of being spliced into the expression
            // text; FindOne returns null when no document matches.
            var expression = BsonExpression.Create("$.name = @0", name);

            try
            {
                this.DbLock.Wait();
                return this.DbSet.FindOne(expression);
            }
            finally
            {
                this.DbLock.Release();
            }
        }
    }
}
