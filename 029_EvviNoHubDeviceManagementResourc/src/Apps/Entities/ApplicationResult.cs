using System;
using EvviNo.Hub.DeviceManagementResources.Entities;

namespace EvviNo.Hub.DeviceManagementResources.Apps.Entities
{
   /// <summary>
   /// Application Result.
   /// </summary>
    public class ApplicationResult : ActionResult
    {
       /// <summary>
       /// Gets or sets Uuid.
       /// </summary>
       public Guid Uuid { get; set; }

       /// <summary>
       /// Gets or sets ProductCode.
       /// </summary>
       public string ProductCode { get; set; }
       
       /// <summary>
       /// Gets or sets Status.
       /// </summary>
       public ValidationStatusCode Status { get; set; }

       /// <summary>
       /// Gets or sets Reason.
       /// </summary>
       public string Reason { get; set; }

       /// <summary>
       /// Gets or sets Description.
       /// </summary>
       public string Description { get; set; }

        /// <summary>
        /// Gets or sets DeploymentVersionUuid.
        /// </summary>
        public string DeploymentVersionUuid { get; set; }
   }

   /// <summary>
   /// Application result description.
   /// </summary>
   public class AppResultDescription
   {
       /// <summary>
       /// Gets or sets Errors.
       /// </summary>
       public string Errors { get; set; }

       /// <summary>
       /// Gets or sets AppErrorCode.
       /// </summary>
       public AppErrorCode AppErrorCode { get; set; }

       /// <summary>
       /// Constructor.
       /// </summary>
       public AppResultDescription()
       {
       }
   }

    /// <summary>
    /// Rollback details of an app.
    /// </summary>
    public class RollbackAppDetails
    {
        /// <summary>
        /// Gets or sets rollback version
        /// </summary>
        public string? RollbackAppBuildVersion { get; set; }

        /// <summary>
        /// Gets or sets rollback app context.
        /// </summary>
        public string? RollbackAppContext { get; set; }
    }
}
