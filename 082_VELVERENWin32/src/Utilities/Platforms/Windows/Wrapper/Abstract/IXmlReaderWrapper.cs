/*
 * Creates XmlReader instances from a TextReader, a Stream or a URI string.
 */
using System.IO;
using System.Xml;

namespace VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Abstract
{
    public interface IXmlReaderWrapper
    {
        XmlReader Create(TextReader input);

        XmlReader Create(Stream input);

        XmlReader Create(string inputUri);
    }
}
