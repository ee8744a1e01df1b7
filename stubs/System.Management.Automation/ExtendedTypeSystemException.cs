namespace System.Management.Automation
{
    /// <summary>Stand-in: the error PowerShell raises when a value can't be converted to the type asked for.</summary>
    public class ExtendedTypeSystemException : Exception
    {
        public ExtendedTypeSystemException(string message)
            : base(message)
        {
        }
    }
}
