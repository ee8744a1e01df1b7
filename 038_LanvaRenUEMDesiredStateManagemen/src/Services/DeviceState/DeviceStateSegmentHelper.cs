using System.Collections.Generic;
using System.Linq;

namespace LanvaRen.UEM.DesiredStateManagement.Services.DeviceState
{
    public static class DeviceStateSegmentHelper
    {
        /// <summary>
        /// Keys use the default case-sensitive string comparer, so "Security" is not found while
        /// "security" is. A segment name must match a key exactly to be resolved.
        /// </summary>
        private static readonly Dictionary<string, IReadOnlyCollection<string>> SegmentSchemaMap =
            new Dictionary<string, IReadOnlyCollection<string>>
            {
                { "default_attribute",
                    new []{
                        "avro://device_ns/system", "avro://device_ns/content_compliance", "avro://uem/device", "avro://device_ns/enrollment",
                        "avro://device_ns/management_provider", "avro://device_ns/security"
                    }
                },
                { "application",
                    new []
                    {
                        "avro://device_ns/application", "avro://device_ns/book", 
                    }
                },
                { "system_information",
                    new []{
                        "avro://device_ns/bios", "avro://device_ns/system", "avro://device_ns/power", "avro://uem/device",
                        "avro://device_ns/health_attestation", "avro://device_ns/memory"
                    }
                },
                { "security",
                    new []{
                        "avro://device_ns/bios", "avro://device_ns/security", "avro://device_ns/enrollment"
                    }
                },
                { "telecom",
                    new []{
                        "avro://device_ns/cell_information", "avro://device_ns/system", "avro://device_ns/gps",
                    }
                },
                { "certificate",
                    new []{
                        "avro://device_ns/certificate"
                    }
                },
                { "custom_attribute",
                    new []{
                        "avro://device_ns/custom_attribute"
                    }
                },
                { "product_provisioning",
                    new []{
                        "avro://device_ns/event_action", "avro://device_ns/file_action", "avro://device_ns/product"
                    }
                },
                { "network",
                    new []{
                        "avro://device_ns/network"
                    }
                },
                { "profile",
                    new []{
                        "avro://device_ns/profile"
                    }
                },
                { "software_update",
                    new []{
                        "avro://device_ns/os_update"
                    }
                },
                { "workflow",
                    new []{
                        "avro://device_ns/workflow", "avro://device_ns/workflow_step"
                    }
                },
                { "users_and_accounts",
                    new []{
                        "avro://device_ns/management_provider", "avro://device_ns/enrollment"
                    }
                },
                { "time_window",
                    new []{
                        "avro://uem/device"
                    }
                },
                { "labels",
                    new []{
                        "avro://device_ns/labels"
                    }
                }

            };
        /// <summary>
        /// Returns a new list, which is empty when no segments are given. Because ToList evaluates
        /// eagerly, any lookup failure surfaces during this call rather than later.
        /// </summary>
        public static IReadOnlyCollection<string> GetSchemasForSegments(IReadOnlyCollection<string> segments)
        {

            // A name missing from the map makes the dictionary indexer throw KeyNotFoundException.
            // For example, ["security", "users_and_accounts"] yields bios, security, enrollment
            // and management_provider, with enrollment listed once even though both segments
            // include it.
            return segments.Distinct().SelectMany(segment => SegmentSchemaMap[segment]).Distinct().ToList();
        }
    }
}
