namespace LanvaRen.UEM.SyncML.Generator.Interfaces
{
    public interface ICommandPrefixUtil
    {
        /// <summary>
        /// Returns "prefix.transactionId", or the transaction id alone when no prefix is given.
        /// </summary>
        string GetCommandId(string prefixCmdId = null);
    }
}
