/*
 * Declares a read-write antivirus product record: five string fields, two of them executable
 * paths, and one unsigned state code.
 */
using System;

namespace EvviNo.Hub.Device.Management.Models {

    public interface IAntivirusProduct {
        String DisplayName { get; set; }
        String InstanceGuid { get; set; }
        String PathToSignedProductExe { get; set; }
        String PathToSignedReportingExe { get; set; }
        UInt32 ProductState { get; set; }
        String Timestamp { get; set; }
    }
}
