/*
 * Kinds of sample; Snapshot is the zero value, not None.
 */
namespace Core.Model
{
    public enum SampleType
    {
        Snapshot,
        Change,
        All,
        None,
        LogUpload,
        HeartBeat
    }
}
