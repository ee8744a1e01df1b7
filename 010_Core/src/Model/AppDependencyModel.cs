/*
 * Each row links one ApplicationId to one DependencyId under an integer Id.
 */
using LiteDB;

namespace Core.Model
{
    public partial class AppDependencyModel
    {
        public int Id { get; set; }
        public string ApplicationId { get; set; }
        public string DependencyId { get; set; }
    }
}
