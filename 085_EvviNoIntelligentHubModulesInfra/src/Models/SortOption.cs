/*
 * A sort field name and a direction flag; IsAscending starts false until it is set.
 */
namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Models
{
    public class SortOption
    {
        public string Name { get; set; }
        public bool IsAscending { get; set; }
    }
}
