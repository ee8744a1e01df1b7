// Stand-in for the TextFieldParserStandard package (not served by the registry): its
// TextFieldParser, handing on to Microsoft.VisualBasic.FileIO.TextFieldParser of .NET Framework
// (and Mono), which the package copies.
using System.IO;

namespace TextFieldParserStandard
{
    public class TextFieldParser : Microsoft.VisualBasic.FileIO.TextFieldParser
    {
        public TextFieldParser(TextReader reader)
            : base(reader)
        {
        }
    }
}
