namespace System.Management.Automation
{
    /// <summary>Stand-in: the error PowerShell raises when a text can't be parsed.</summary>
    public class ParseException : Exception
    {
        public ParseException(string message)
            : base(message)
        {
        }
    }
}
