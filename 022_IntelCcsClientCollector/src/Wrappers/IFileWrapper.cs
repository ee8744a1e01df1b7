/*
 * Abstracts file existence checks and whole-file reads for the validators.
 */
namespace Intel.Ccs.ClientCollector.Wrappers
{
    internal interface IFileWrapper
    {
        byte[] ReadAllBytes(string path);
        bool Exists(string path);
    }
}
