namespace EvviNo.Hub.Win32Agent.Enrollment.Business.PcRefresh
{
    using System;

    public interface IPcRefresh
    {
        event Action PcRefreshSuccessEvent;

        event Action PcRefreshReinitializeEvent;
    }
}
