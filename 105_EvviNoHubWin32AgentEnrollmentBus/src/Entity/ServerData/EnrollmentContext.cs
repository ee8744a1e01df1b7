/*
 * Holds the enrollment type and device data, with device data required to be non-null and both
 * fixed at construction, plus a settable side-load flag. Step handlers pass this object on
 * unchanged from one handler to the next.
 */
using VELVEREN.Win32.Agent.Entity;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.ServerData
{
    public class EnrollmentContext
    {
        public EnrollmentContext(WindowsDeviceEnrollmentType enrollmentType, DeviceData deviceData)
        {
            Enforce.NotNull(deviceData, nameof(deviceData));
            this.DeviceData = deviceData;
            this.EnrollmentType = enrollmentType;
        }

        public DeviceData DeviceData { get; }
        public WindowsDeviceEnrollmentType EnrollmentType { get; }
        public bool SideLoadFlow { get; set; }
    }
}
