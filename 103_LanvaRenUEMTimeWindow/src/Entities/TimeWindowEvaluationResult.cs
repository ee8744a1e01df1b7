using System.Runtime.Serialization;


namespace LanvaRen.UEM.TimeWindow.Entities;

/// <summary>
/// Model sent by TimeWindow Evaluation Endpoint to device.
/// Provides result of Time window resource whether;
/// it is available and if provides value if the feature is in a time window or not.
/// Note: Value is not reliable is is_available property is false
/// </summary>
[DataContract]
public class TimeWindowEvaluationResult
{
    /// <summary>
    /// When false, Value carries no meaning.
    /// </summary>
    [DataMember(Name = "is_available")]
    public bool IsAvailable { get; set; }

    [DataMember(Name = "value")]
    public bool Value { get; set; }

    /// <summary>
    /// The parameterless constructor is also needed for deserialization.
    /// </summary>
    public TimeWindowEvaluationResult() // Required by MSTest for Data serialization
    {
    }

    public TimeWindowEvaluationResult(bool isAvailable, bool value = false)
    {
        IsAvailable = isAvailable;
        Value = value;
    }
}
