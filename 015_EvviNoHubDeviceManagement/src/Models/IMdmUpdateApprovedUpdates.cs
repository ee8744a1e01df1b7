/*
 * Declares a read-write record pairing an approval DateTime with two string identifiers.
 */
using System;

namespace EvviNo.Hub.Device.Management.Models {

    public interface IMdmUpdateApprovedUpdates {
        DateTime ApprovedTime { get; set; }
        String InstanceID { get; set; }
        String ParentID { get; set; }
    }
}
