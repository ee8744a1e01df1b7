namespace C2CClientModule.Interfaces
{
    internal interface IFileInfoWrapper
    {
        /// <summary>
        /// Full path, used for locking and reading the file.
        /// </summary>
        string FullName { get; }
        string Name { get; }
        string DirectoryName { get; }
    }
}
