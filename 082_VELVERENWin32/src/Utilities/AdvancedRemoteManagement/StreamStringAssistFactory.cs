using EvviNo.Hub.Common;
using EvviNo.Hub.Logging;
using System.IO;

namespace VELVEREN.Win32.Utilities.AdvancedRemoteManagement;

/// <summary>
/// Supports the creation of an <see cref="IStreamString"/> instance.
/// </summary>
public class StreamStringAssistFactory : IStreamStringFactory
{
    private readonly IFramer framer;

    /// <summary>
    /// Initializes an instance of the <see cref="StreamStringAssistFactory"/> class.
    /// </summary>
    public StreamStringAssistFactory(IFramer framer)
    {
        this.framer = framer;
    }

    /// <summary>
    /// Creates a new instance of the <see cref="StreamStringAssist"/> class.
    /// </summary>
    public IStreamString Create(Stream stream)
    {
        return new StreamStringAssist(stream, framer, Log.CreateLogger<StreamStringAssist>());
    }
}
