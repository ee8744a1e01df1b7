namespace VELVEREN.Win32.AppManagerBusiness.Parsers
{
    using System.Collections;
    using VELVEREN.Win32.AppManagerBusiness.ProvisionEntity;

    /// <summary>
    /// Parser to Parse Warm Boot command.
    /// </summary>
    public class WarmBootParser : IProvisionParser
    {
        /// <summary>
        /// Parses warm boot command.
        /// </summary>
        /// <param name="jsonString">json paylaod</param>
        /// <returns></returns>
        public BaseProvisionEntity ParseJson(string jsonString)
        {
            // The payload is ignored; the command carries no parameters.
            return new WarmBootEntity();
        }

        /// <summary>
        /// Parses warm boot command.
        /// </summary>
        /// <param name="xmlNode">xml payload</param>
        /// <returns></returns>
        public ArrayList ParseXml(string xmlNode)
        {
            // Always exactly one entity, whatever the XML holds.
            return new ArrayList() { new WarmBootEntity() };
        }
    }
}
