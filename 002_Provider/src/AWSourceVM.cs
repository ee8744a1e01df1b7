/*
 * Holds one source image record as eight string properties, among them EULA text, a download URL
 * and the image type and data, with no logic.
 */
namespace Provider
{
    public partial class AWSourceVM
    {
        public string svmId { get; set; }
        public string name { get; set; }
        public string eula { get; set; }
        public string downloadurl { get; set; }
        public string vmdescription { get; set; }
        public string uniqueIdentifier { get; set; }
        public string image_type { get; set; }
        public string image_data { get; set; }
    }
}
