/*
 * Thin wrapper over System.IO.File that deletes a file or reports whether one exists.
 */
using System.Diagnostics.CodeAnalysis;

namespace EvviNo.Sdk.Security.Helper.Platforms.UWP;

[ExcludeFromCodeCoverage]
public class FileSystemHelper : IFileSystemHelper
{
    public void DeleteFile(string filePath) => File.Delete(filePath);
    public bool IsFileExists(string filePath) => File.Exists(filePath);
}
