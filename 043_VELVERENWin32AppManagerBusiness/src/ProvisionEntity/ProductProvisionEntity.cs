/*
 * Holds one product from a parsed manifest: its identity, priority, raw action payload, parsed
 * action requests, outcome, and the stored package it matched.
 */
namespace VELVEREN.Win32.AppManagerBusiness.ProvisionEntity
{
    using Core.Model;
    using System;

    public class ProductProvisionEntity
    {
        public string Name { get; set; }

        public string Version { get; set; }

        public int Priority { get; set; }

        public int Id { get; set; }

        public string Payload { get; set; }

        /// <summary>
        /// Returns true when no stored package exists or when Version, read as an integer, is
        /// greater than the stored one; equal versions give false. A value that is not a plain
        /// integer, such as "1.2", parses as 0, so "3" against a stored "1.2" gives true and "1.2"
        /// against a stored "3" gives false.
        /// </summary>
        public bool IsVersionLatest
        {
            get
            {
                if (ExistingProvisionPackage == null)
                {
                    return true;
                }

                int.TryParse(ExistingProvisionPackage.Version, out int existingVersion);
                int.TryParse(this.Version, out int version);
                if (version > existingVersion)
                {
                    return true;
                }

                return false;
            }
        }

        public BaseProvisionEntity[] ActionRequests { get; set; }

        public ProductProvisionModel ExistingProvisionPackage { get; set; }

        public bool Success { get; set; }

        public string FailureDescription { get; set; }

        public string Description { get; set; }
    }
}
