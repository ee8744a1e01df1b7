/*
 * Records which sensor changed for a user SID and when that change was evaluated.
 */
using System;

namespace Core.Model
{
    public class ChangedDeviceSensorModel
    {
        public string UserSid { get; set;}

        public DateTime EvaluatedTime { get; set;}

        public string ChangedSensor { get; set;}
    }
}
