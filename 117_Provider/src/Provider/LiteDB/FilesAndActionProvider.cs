using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.Model;
using Core.Provider;
using Microsoft.Extensions.Logging;
using Storage.Common;
using Storage.Contexts;
using EvviNo.Hub.Logging;

namespace Provider.LiteDB
{
    /// <summary>
    /// This class provides access to the LiteDB repository to update and delete cab information
    /// </summary>
    public class FilesAndActionProvider : IFilesAndActionProvider
    {
        /// <summary>
        /// The underlying DB context for storage interactions
        /// </summary>
        private readonly IDbContext dbContext;

        /// <summary>
        /// Initializes a new instance of the <see cref="FilesAndActionProvider"/> class
        /// </summary>
        /// <param name="dbContext">The <see cref="IDbContext"/> instance</param>
        public FilesAndActionProvider(IDbContext dbContext)
        {
            this.dbContext = dbContext;
        }

        /// <summary>
        /// Supposed to save fileAndAction model archived file
        /// </summary>
        /// <param name="filesAndActionModel"><see cref="FileAndActionModel"/> instance</param>
        /// <returns>returns true for success and false for failure</returns>
        public async Task<bool> SaveFilesAndActionAsync(FileAndActionModel filesAndActionModel)
        {
            _ = Enforce.NotNull(filesAndActionModel, nameof(filesAndActionModel));
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                return await storageContext.FilesAndActionRepository.UpsertAsync(filesAndActionModel);
            }
        }

        /// <summary>
        /// Supposed to save fileAndAction model archived file
        /// </summary>
        /// <param name="filesAndActionModels"><see cref="IList{FileAndActionModel}"/> collection instance</param>
        /// <returns>returns true for success and false for failure</returns>
        public async Task<bool> SaveFilesAndActionAsync(IList<FileAndActionModel> filesAndActionModels)
        {
            _ = Enforce.NotNull(filesAndActionModels, nameof(filesAndActionModels));
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                return await storageContext.FilesAndActionRepository.UpsertManyAsync(filesAndActionModels) >= 0;
            }
        }

        /// <summary>
        /// Selects files and actions
        /// </summary>
        /// <param name="filesAndActionId">The filesAndAction Id</param>
        /// <returns>The instance of FilesAndActionModel</returns>
        public async Task<FileAndActionModel> SelectFilesAndActionAsync(int filesAndActionId)
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                var models = await storageContext.FilesAndActionRepository.GetManyAsync(pex => pex.ProductId == filesAndActionId);
                return models.FirstOrDefault();
            }
        }

        /// <summary>
        /// Selects all files and actions
        /// </summary>
        /// <returns>An array of FilesAndActionModel</returns>
        public async Task<FileAndActionModel[]> SelectAllFilesAndActionAsync()
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                var models = await storageContext.FilesAndActionRepository.GetAllAsync();
                return models.ToArray();
            }
        }

        /// <summary>
        /// Deletes files and actions by JobId
        /// </summary>
        /// <param name="provisionJobId">The provision job Id</param>
        /// <returns>true for deleted and false for no match</returns>
        public async Task<bool> DeleteFilesAndActionByJobIdAsync(int provisionJobId)
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                var filesandActions = await storageContext.FilesAndActionRepository.GetManyAsync(pex => pex.ProvisionJobId == provisionJobId);
                return await storageContext.FilesAndActionRepository.DeleteManyAsync(filesandActions.ToList()) >= 0;
            }
        }

        /// <summary>
        /// Gets the FilesActions for specific product
        /// </summary>
        /// <param name="productId">The product code</param>
        /// <returns>The instance of FilesAndActionModel</returns>
        public async Task<FileAndActionModel> GetFilesAndActionsForProductAsync(string productId)
        {
            using (var storageContext = dbContext.GetAsyncStorageContext())
            {
                var filesActions = await storageContext.FilesAndActionRepository.GetManyAsync(pex => pex.ProductId.ToString() == productId);
                return filesActions.SingleOrDefault();
            }
        }
    }
}
