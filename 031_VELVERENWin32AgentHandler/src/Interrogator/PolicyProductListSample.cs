/*
 * Reads every files-and-actions entry and encodes each one as a fixed-layout record: version as a
 * short, the product id through BitConverter, and status as a short. The records are concatenated
 * in the order the business layer returns them and wrapped in a PolicyProductList header. Any
 * exception replaces the result with an empty byte array.
 */
using Microsoft.Extensions.Logging;
using System.Text;
using Core.Business;
using Core.Model;
using VELVEREN.Win32.Agent.Entity.Sample;
using VELVEREN.Win32.AgentHandler.Common;

namespace VELVEREN.Win32.AgentHandler.Interrogator
{
    /// <summary>
    /// Class which prepare sample for policy product list
    /// </summary>
    public class PolicyProductListSample : IPolicyProductListSample
    {
        private readonly IFilesAndActionBusiness filesActionsJobBusiness;
        private readonly ILogger < PolicyProductListSample > logger;

        /// <inheritdoc />
        public object SampleObject
        {
            get;
            set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PolicyProductListSample"/> class.
        /// </summary>
        /// <param name="filesActionsJobBusiness">files and action business</param>
        /// <param name="logger">logger instance</param>
        public PolicyProductListSample(IFilesAndActionBusiness filesActionsJobBusiness
            , ILogger < PolicyProductListSample > logger)
        {
            this.filesActionsJobBusiness = filesActionsJobBusiness;
            this.logger = logger;
        }

        /// <inheritdoc />
        public async Task < SampleMessageEntity > PrepareSamplesAsync()
        {
            SampleMessageEntity sampleMessage = new SampleMessageEntity();
            try
            {
                // An empty result still produces a header, just with no records after it.
                var filesAndActions = await filesActionsJobBusiness.SelectAllFilesAndActionAsync().ConfigureAwait(false);
                var sampleList = new List < byte >();
                foreach(var fileAndActionModel in filesAndActions)
                {
                    // If Version or Status is a wider integer, the short cast in the default
                    // unchecked context keeps only the low 16 bits, so 70000 becomes 4464.
                    byte[] filesAndActionVersion = BitConverter.GetBytes((short)fileAndActionModel.Version);
                    byte[] filesAndActionproductId = BitConverter.GetBytes(fileAndActionModel.ProductId);
                    byte[] filesAndActionstatus = BitConverter.GetBytes((short)fileAndActionModel.Status);
                    sampleList.AddRange(filesAndActionVersion);
                    sampleList.AddRange(filesAndActionproductId);
                    sampleList.AddRange(filesAndActionstatus);
                }

                // The receiver has to split records using the fixed per-entry size, because no
                // count or separator is written.
                sampleMessage.SampleMessage = Utility.AddHeaderToSample(sampleList, InterrogatorEnumerations.PolicyProductList);
            }
            catch(Exception ex)
            {
                // Errors are logged and the sample is cleared rather than partially sent.
                sampleMessage.SampleMessage = Array.Empty<byte>();
                logger.LogError(ex, "Error while preparing the policy Product list Sample. ");
            }

            return sampleMessage;
        }
    }
}
