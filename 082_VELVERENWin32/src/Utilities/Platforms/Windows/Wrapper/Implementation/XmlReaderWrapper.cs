using System.IO;
using System.Xml;
using VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Abstract;

namespace VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Implementation
{
    /// <summary>
    /// <see cref="IXmlReaderWrapper"/> over <see cref="XmlReader.Create(string)"/> and its overloads.
    /// </summary>
    public class XmlReaderWrapper : IXmlReaderWrapper
    {
        public XmlReader Create(TextReader input) => XmlReader.Create(input);

        public XmlReader Create(Stream input) => XmlReader.Create(input);

        public XmlReader Create(string inputUri) => XmlReader.Create(inputUri);
    }
}
