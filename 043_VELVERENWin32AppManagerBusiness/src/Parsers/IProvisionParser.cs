using VELVEREN.Win32.AppManagerBusiness.ProvisionEntity;
using System.Collections;

namespace VELVEREN.Win32.AppManagerBusiness.Parsers
{
    /// <summary>
    /// Contains method signature for parsing
    /// </summary>
    public interface IProvisionParser
    {
        /// <summary>
        /// Get the provsion object by parsing json 
        /// </summary>
        /// <param name="jsonString">Json string to be parsed</param>
        /// <returns> Object of Base provision type</returns>
        BaseProvisionEntity ParseJson(string jsonString);

        /// <summary>
        ///  Get the provsion objects by parsing xml 
        /// </summary>
        /// <param name="xmlNode">XmlNode to be parsed for provision entities.</param>
        /// <returns>ArrayList holding the provision entity items.</returns>
        ArrayList ParseXml(string xmlNode);
    }
}
