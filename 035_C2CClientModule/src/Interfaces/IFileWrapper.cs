namespace C2CClientModule.Interfaces
{
    internal interface IFileWrapper
    {
        /// <summary>
        /// File access behind an interface so it can be replaced.
        /// </summary>
        bool Exists(string path);

        string ReadAllText(string path);

        byte[] ReadAllBytes(string path);
    }
}
