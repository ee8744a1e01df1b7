namespace EvviNo.IntelligentHub.App.Logic.Models.Catalog
{
    using System;
    using EvviNo.IntelligentHub.App.Logic.Enums;
    using EvviNo.IntelligentHub.Storage.Contract.Models;

    /// <summary>
    /// Entitlement action with flags which specify if the entitlement needs to be added/ removed / updated from/ to storage.
    /// </summary>
    internal class EntitlementAction : IEquatable<Entitlement>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EntitlementAction"/> class.
        /// </summary>
        /// <param name="ent">Current Entitlement.</param>
        public EntitlementAction(Entitlement ent)
        {
            this.Entitlement = ent;
        }

        /// <summary>
        /// Gets or sets the db action. Default: None.
        /// </summary>
        public DbAction Action { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the new icons need to downloaded to all entitlements.
        /// </summary>
        public bool DownloadNewImage { get; set; }

        /// <summary>
        /// Gets or sets the entitlement with fields to be updated.
        /// </summary>
        public Entitlement Entitlement { get; set; }

        /// <summary>
        /// Gets or sets the old image.
        /// </summary>
        public string OldImage { get; set; }

        /// <summary>
        /// Check if Entitlements are equal.
        /// </summary>
        /// <param name="other">Entitlement to check against.</param>
        /// <returns>true or false.</returns>
        public bool Equals(Entitlement other)
        {
            // Equality is delegated to Entitlement's own object.Equals, so the action flags and
            // OldImage never take part. Two actions with different DbAction values on equal
            // entitlements compare equal. This throws if Entitlement is null.
            return this.Entitlement.Equals((object)other);
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            // Only another EntitlementAction can be equal. Comparing against a bare Entitlement
            // through this overload returns false, while the typed Equals(Entitlement) overload
            // compares entitlements directly.
            return obj is EntitlementAction entitlementAction && this.Equals(entitlementAction.Entitlement);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // The hash follows the wrapped entitlement so it stays consistent with Equals.
            // Replacing Entitlement while the action is in a hash set or dictionary breaks
            // lookups.
            return this.Entitlement.GetHashCode();
        }

        /// <inheritdoc/>
        public static bool operator ==(EntitlementAction entitlement1, EntitlementAction entitlement2)
        {
            // The null check comes first so a null left operand does not call an instance method.
            // Two nulls are equal, and one null is unequal.
            if (entitlement1 is null || entitlement2 is null)
            {
                return object.Equals(entitlement1, entitlement2);
            }

            return entitlement1.Equals((object)entitlement2);
        }

        /// <inheritdoc/>
        public static bool operator !=(EntitlementAction entitlement1, EntitlementAction entitlement2)
        {
            if (entitlement1 is null || entitlement2 is null)
            {
                return !object.Equals(entitlement1, entitlement2);
            }

            return !entitlement1.Equals((object)entitlement2);
        }
    }
}
