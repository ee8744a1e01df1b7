using System.Collections.Generic;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.EnrollmentEula
{
    /// <summary>
    /// The enrollment EULAs the user still has to answer, each with the devices it waits on.
    /// </summary>
    public class PendingEnrollmentEulaRootResponse
    {
        public List<PendingEnrollmentEula> Eulas { get; set; }
    }

    public class PendingEnrollmentEula
    {
        public string EulaUUID { get; set; }

        public List<PendingEnrollmentEulaDevice> Devices { get; set; }
    }

    public class PendingEnrollmentEulaDevice
    {
        public string DeviceUdid { get; set; }
    }
}
