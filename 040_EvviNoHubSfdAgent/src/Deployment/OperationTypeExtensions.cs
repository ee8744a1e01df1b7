/*
 * Turns an OperationType into its enum name in uppercase; for example, Install becomes "INSTALL".
 */
using System;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    public static class OperationTypeExtensions
    {
        public static string ToAction(this OperationType type) => type.ToString().ToUpper();
    }
}
