/*
 * Serializes a content and a deployment manifest into a WindowsIngestApplication, both with one
 * GUID taken from the content identity.
 */
using LanvaRen.UEM.SyncML.Generator.Model.Api.Hub;
using LanvaRen.UEM.SyncML.Generator.Xsd;
using System;

namespace LanvaRen.UEM.SyncML.Generator.Model.Api.Hub
{
    public class WindowsIngestApplicationHelper
    {
        public static WindowsIngestApplication Create(ContentManifest content, DeploymentManifest deployment)
        {
            var windowsIngestApplication = new WindowsIngestApplication();

            // Guid.Parse throws when Id is null or not GUID text.
            Guid transactionId = Guid.Parse(content.Identity.Id);

            windowsIngestApplication.ContentManifest = XMLSerializer.Serialize(content, transactionId);
            windowsIngestApplication.DeploymentManifest = XMLSerializer.Serialize(deployment, transactionId);

            return windowsIngestApplication;
        }
    }
}
