/*
 * Interprets the native collector's integer return codes as flags, descriptions and an error
 * threshold.
 */
using Intel.Ccs.ClientCollector.Enums;
using Intel.Ccs.ClientCollector.Interfaces;

namespace Intel.Ccs.ClientCollector.Utils
{
    internal class ReturnCodesHelper : IReturnCodesHelper
    {
        public bool IsCodeSet(int status, CollectorReturnCode statusCode)
        {
            return (status & (int)statusCode) > 0;
        }

        public string GetCodeDescription(int returnCode)
        {
            string description = ((CollectorReturnCode)returnCode).GetDescription();
            return $"Return code: {returnCode:X8} - {description}\n";
        }

        public bool IsErrorCode(int returnCode)
        {
            // Example: 0x00000002 is a warning and not an error, while 0x00010000, like any code
            // of 0x00000100 or more, is an error.
            return returnCode >= (int)CollectorReturnCode.GET_MANIFEST_ERR_CONF_PARSE_ERROR;
        }
    }
}
