/*
 * Holds a fixed set of resource types whose only member is COMPLIANCE_POLICY and answers
 * membership checks. It also reports which members are absent from a published collection while
 * still counting as default for the device type, as DefaultResourceTypes decides.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanvaRen.UEM.DesiredStateManagement.Utilities
{
	using Entity;

	public static class EntitlementOnlyDrlResourceTypes
	{
		private static readonly HashSet<ResourceType> SupportedResourceTypes = new HashSet<ResourceType>
		{
				ResourceType.COMPLIANCE_POLICY
		};

		public static bool IsEntitlementOnlyDrlResourceType(ResourceType resourceType)
		{
			return SupportedResourceTypes.Contains(resourceType);
		}

		public static IReadOnlyCollection<ResourceType> GetTypesMissingFromPublishedDrl(string deviceType, IEnumerable<ResourceType> publishedEvaluatedResourceTypes)
		{
			if (deviceType == null)
			{
				throw new ArgumentNullException(nameof(deviceType));
			}

			// A null collection is treated as empty, so every set member that is default for the
			// device type is returned. Copying into a set also collapses duplicates.
			var publishedEvaluatedResourceTypeSet = publishedEvaluatedResourceTypes == null
				? new HashSet<ResourceType>()
				: new HashSet<ResourceType>(publishedEvaluatedResourceTypes);

			return SupportedResourceTypes
				.Where(resourceType => !publishedEvaluatedResourceTypeSet.Contains(resourceType)
					&& DefaultResourceTypes.IsDefaultResourceType(deviceType, resourceType))
				.ToList();
		}
	}
}
