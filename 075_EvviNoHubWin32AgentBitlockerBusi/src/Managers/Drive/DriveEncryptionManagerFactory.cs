/*
 * Resolves drive encryption managers from the dependency injection container by encryption type.
 * TPM_EXT yields only the OS drive manager, TPM yields every registered IDriveEncryptionManager,
 * and any other type yields an empty list. The single-manager getters ask for the concrete
 * classes, so those classes must be registered under their own types, because GetService returns
 * null for an unregistered type.
 */
using VELVEREN.Win32.Agent.Entity;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;

namespace EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.Drive
{
    public class DriveEncryptionManagerFactory : IDriveEncryptionManagerFactory
    {
        private readonly IServiceProvider serviceProvider;

        public DriveEncryptionManagerFactory(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }

        public List<IDriveEncryptionManager> GetEncryptionManagers(EncryptionType encryptionType)
        {
            List<IDriveEncryptionManager> encryptionManagers = new List<IDriveEncryptionManager>();

            if (encryptionType == EncryptionType.TPM_EXT)
            {
                var osDriveEncryptionManager = serviceProvider.GetService<OsDriveEncryptionManager>()!;
                encryptionManagers.Add(osDriveEncryptionManager);
            }
            else if (encryptionType == EncryptionType.TPM)
            {
                // The list holds whatever implementations the container has registered for the
                // interface, in its registration order.
                encryptionManagers.AddRange(
                    serviceProvider.GetServices<IDriveEncryptionManager>()!);

            }

            return encryptionManagers;
        }

        public IDriveEncryptionManager GetOsDriveEncryptionManager()
        {
            return serviceProvider.GetService<OsDriveEncryptionManager>()!;
        }

        public IDriveEncryptionManager GetFixedDriveEncryptionManager()
        {
            return serviceProvider.GetService<FixedDriveEncryptionManager>()!;
        }
    }
}
