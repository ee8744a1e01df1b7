/*
 * Holds the fields of one antivirus product entry as plain settable properties behind
 * IAntivirusProduct, with no logic of its own.
 */
using System;
using EvviNo.Hub.Device.Management.Models;

namespace EvviNo.Hub.Device.Management.WinMock.Models
{
    public class AntivirusProduct : IAntivirusProduct
    {
        public String DisplayName { get; set; }

        public String InstanceGuid { get; set; }

        public String PathToSignedProductExe { get; set; }

        public String PathToSignedReportingExe { get; set; }

        public UInt32 ProductState { get; set; }

        public String Timestamp { get; set; }
    }
}
