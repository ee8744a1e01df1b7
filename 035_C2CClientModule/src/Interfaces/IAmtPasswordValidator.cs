namespace C2CClientModule.Interfaces
{
    /// <summary>
    /// Returns success and, on failure, the message to report.
    /// </summary>
    internal interface IAmtPasswordValidator
    {
        /// <summary>
        /// Used to check if the provided AMT Password is valid
        /// </summary>
        /// <param name="amtPwd"></param>
        /// <param name="possibleFailMessage"></param>
        /// <returns>A tuple with a bool indicating success and a message</returns>
        (bool, string) IsValidAmtPassword(string amtPwd, string possibleFailMessage);
    }
}
