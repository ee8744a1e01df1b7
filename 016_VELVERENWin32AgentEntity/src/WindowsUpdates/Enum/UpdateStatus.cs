/*
 * Windows update state values 0 to 16. The type is marked Flags, yet each number names a single
 * state. HasFlag tests bits, so for RebootPending, 7, both HasFlag(InProgress) and
 * HasFlag(Installed) return true.
 */
using System;

namespace VELVEREN.Win32.Agent.Entity.WindowsUpdates.Enum
{
	[Flags]
	public enum UpdateStatus
	{
		None = 0,
		InProgress = 1, // 2^0
		Installed = 2, // 2^1
		InstalledWithErrors = 3, // (2^0 | 2^1)
		Failed = 4, // 2^2
		Aborted = 5, // (2^0 | 2^2)
		Superseded = 6, // (2^1 | 2^2)
		RebootPending = 7, // (2^0 | 2^1 | 2^2)
		UninstallPending = 8, // 2^3
		InstallPending = 9, // (2^0 | 2^3)
		Staged = 10, // (2^1 | 2^3)
		Removed = 11, // (2^0 | 2^1 | 2^3)
		NotPresent = 12, // 2^2 | 2^3
		PartiallyInstalled = 13, // (2^0 | 2^2 | 2^3)
		Downloaded = 14,
		NotApplicable = 15,
		Pending = 16,
    }
}
