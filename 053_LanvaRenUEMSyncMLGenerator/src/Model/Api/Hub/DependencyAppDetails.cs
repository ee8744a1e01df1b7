/*
 * Holds one dependency's version identifier and install context for ApplicationResponse.
 */
namespace LanvaRen.UEM.SyncML.Generator.Model.Api.Hub
{
   public class DependencyAppDetails
    {
        public string ApplicationIdentifier { get; set; }
        public string InstallContext { get; set; }
        
    }
}
