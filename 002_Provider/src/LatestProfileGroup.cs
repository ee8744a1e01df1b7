/*
 * Holds one profile group's id, name, type, profile id and characteristic as strings.
 */
namespace Provider
	{
		public partial class LatestProfileGroup

	{

        public string Id { get; set; }

        public string Name { get; set; }

        public string Type { get; set; }

        public string ProfileId { get; set; }

        public string Characteristic { get; set; }

	}

}
