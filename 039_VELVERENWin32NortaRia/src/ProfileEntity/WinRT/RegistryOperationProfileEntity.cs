/*
 * Holds a profile's registry operation details. The constructor starts the list empty, so callers
 * can add items without a null check.
 */
using System.Collections.Generic;
using VELVEREN.Win32.Agent.Entity.Profiles;
using VELVEREN.Win32.Agent.Entity.RegistryOperation;

namespace VELVEREN.Win32.NortaRia.ProfileEntity.WinRT
{
	public class RegistryOperationProfileEntity : BaseProfileEntity
	{
		public List<RegistryOperationDetails> RegistryOperationDetails { get; set; }

		public RegistryOperationProfileEntity()
		{
			RegistryOperationDetails = new List<RegistryOperationDetails>();
		}
	}
}
