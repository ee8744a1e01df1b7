namespace EvviNo.WUA.DeviceSensor.Business.SensorDataSync
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class DesiredState
    {
        /// <summary>
        /// Both lists default to empty sequences so consumers can enumerate without null checks.
        /// </summary>
        public DesiredState()
        {
            // Ensure that the any consumers don't have to worry about GEtting a null result
            this.NewSensors = Enumerable.Empty<Guid>();
            this.Obsoletes = Enumerable.Empty<Guid>();
        }

        public IEnumerable<Guid> NewSensors
        {
            get;
            set;
        }

        public IEnumerable<Guid> Obsoletes
        {
            get;
            set;
        }
    }
}
