/*
 * Builds command IDs from a transaction provider, injected or created by default, with an optional
 * prefix: prefix "5" and identifier "2" give "5.2", while a null or empty prefix returns the
 * identifier alone.
 */
using LanvaRen.UEM.SyncML.Generator.Implementations;
using LanvaRen.UEM.SyncML.Generator.Interfaces;

namespace LanvaRen.UEM.SyncML.Generator.Util
{
    public class CommandPrefixUtil : ICommandPrefixUtil
    {
        private readonly ITransactionProvider transactionProvider;
        public CommandPrefixUtil(ITransactionProvider transactionProvider = null)
        {
            this.transactionProvider = transactionProvider ?? new TransactionProvider();
        }

        public string GetCommandId(string prefixCmdId = null)
        {
            if (!string.IsNullOrEmpty(prefixCmdId))
                return $"{prefixCmdId}.{transactionProvider.GetTransactionIdentifier}";
            return transactionProvider.GetTransactionIdentifier;
        }
    }
}
