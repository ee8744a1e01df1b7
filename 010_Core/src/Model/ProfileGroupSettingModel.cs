/*
 * Holds an id, a name and a string value for one setting.
 */
namespace Core.Model
{
    public partial class  ProfileGroupSettingModel 
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Value { get; set; }

    }
}
