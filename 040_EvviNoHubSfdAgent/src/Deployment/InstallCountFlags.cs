/*
 * Reads and edits a packed uint whose top bits are flags and whose low 16 bits hold a reference
 * count. Bit 31 marks permanent, bit 30 assume-managed, bit 29 required, bit 28 hide-notifications
 * and bit 27 dependency-missing; bit 26 is exposed only as the IsInstalled mask. The setters and
 * clearers take the value by ref and change only their own bit.
 */
namespace EvviNo.Hub.SfdAgent.Deployment
{
    public static class InstallCountFlags
    {
        public static bool IsPermanent(uint value) => (value & 0x80000000u) > 0;
        public static void SetPermanent(ref uint value) => value |= 0x80000000u;
        public static void ClearPermanent(ref uint value) => value &= ~0x80000000u;

        public static bool IsAssumeManaged(uint value) => (value & 0x40000000u) > 0;
        public static void SetAssumeManaged(ref uint value) => value |= 0x40000000u;

        public static void ClearAssumeManaged(ref uint value) => value = unchecked(value & ~0x40000000u);

        public static bool IsRequired(uint value) => (value & 0x20000000u) > 0;
        public static void SetRequired(ref uint value) => value |= 0x20000000u;
        public static void ClearRequired(ref uint value) => value = unchecked(value & ~0x20000000u);

        public static bool IsHideNotifications(uint value) => (value & 0x10000000u) > 0;
        public static void SetHideNotifications(ref uint value) => value |= 0x10000000u;

        public static void ClearHideNotifications(ref uint value) => value = unchecked(value & ~0x10000000u);

        /// <summary>
        /// Set while the app is installed (DeploymentManager's install count accumulator).
        /// </summary>
        public const uint IsInstalled = 0x04000000u;

        public static bool IsDependencyMissing(uint value) => (value & 0x08000000u) > 0;
        public static void SetDependencyMissing(ref uint value) => value |= 0x08000000u;

        public static void ClearDependencyMissing(ref uint value) =>
            value = unchecked(value & ~0x08000000u);

        public static uint GetReferenceCount(uint value) => value & 0xFFFFu;

        /// <summary>
        /// Lowers the whole value by one only when the low 16 bits are nonzero, so 0x80000003
        /// becomes 0x80000002 and 0x80000000 stays as it is; because the count is nonzero, no
        /// borrow reaches the flags.
        /// </summary>
        public static uint DecrementRefrenceCount(ref uint value) =>
            value = GetReferenceCount(value) > 0 ? --value : value;


        /// <summary>
        /// Adds one to the whole value unless it already equals uint.MaxValue, and returns the
        /// stored result.
        /// </summary>
        public static uint IncrementReferenceCount(ref uint value) =>
            value = value < uint.MaxValue ? ++value : value;
    }
}
