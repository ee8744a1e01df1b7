/*
 * Saves, selects by numeric id or product id, lists and deletes by provision job id through the
 * injected provider, returning the provider's task unchanged.
 */
using Core.Model;
using Core.Provider;
using System.Threading.Tasks;

namespace Core.Business
{
    public class FilesAndActionBusiness : IFilesAndActionBusiness
    {
        #region private members

        /// <summary>
        /// Set once by the constructor and read by the delegating methods.
        /// </summary>
        private readonly IFilesAndActionProvider filesAndActionProvider;

        #endregion private members

        #region constructor

        public FilesAndActionBusiness(IFilesAndActionProvider provider)
        {
            filesAndActionProvider = provider;
        }

        #endregion constructor

        #region implementation

        /// <param name="filesAndActionModel"></param>
        /// <summary>
        /// Save filesAndAction
        /// </summary>
        /// <returns>bool</returns>
        public Task<bool> SaveFilesAndActionAsync(FileAndActionModel filesAndActionModel)
        {
            // No validation is done here; a null model goes to the provider as is.
            return filesAndActionProvider.SaveFilesAndActionAsync(filesAndActionModel);
        }

        /// <param name="filesAndActionId"></param>
        /// <summary>
        /// Select FilesAndAction
        /// </summary>
        /// <returns>FilesAndActionModel</returns>
        public Task<FileAndActionModel> SelectFilesAndActionAsync(int filesAndActionId)
        {
            return filesAndActionProvider.SelectFilesAndActionAsync(filesAndActionId);
        }

        /// <param name="filesAndActionUdid"></param>
        /// <summary>
        /// Select FilesAndActionByUdid
        /// </summary>
        /// <returns>bool</returns>
        public Task<FileAndActionModel> SelectFilesAndActionByUdidAsync(string filesAndActionUdid)
        {
            return Task.FromResult<FileAndActionModel>(null);
        }

        /// <summary>
        /// Select All
        /// </summary>
        /// <returns>bool</returns>
        public Task<FileAndActionModel[]> SelectAllFilesAndActionAsync()
        {
            // Returns an array rather than a list; any empty-result convention comes from the
            // provider.
            return filesAndActionProvider.SelectAllFilesAndActionAsync();
        }

        /// <param name="filesAndActionUdid"></param>
        /// <summary>
        /// Delete filesAndAction
        /// </summary>
        /// <returns>bool</returns>
        public Task<bool> DeleteFilesAndActionByUdidAsync(string filesAndActionUdid)
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Deletes the records tied to a provision job id; the job record itself is not touched by
        /// this class.
        /// </summary>
        public Task<bool> DeleteFilesAndActionByJobIdAsync(int provisionJobId)
        {
            return filesAndActionProvider.DeleteFilesAndActionByJobIdAsync(provisionJobId);
        }

        /// <summary>
        /// Returns a single model for a product id, so how several matches would be resolved is up
        /// to the provider.
        /// </summary>
        public Task<FileAndActionModel> GetFilesAndActionsForProductAsync(string productId)
        {
            return filesAndActionProvider.GetFilesAndActionsForProductAsync(productId);
        }
    }

    #endregion implementation
}
