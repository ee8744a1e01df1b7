using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    /// <summary>
    /// The actor of an audit context.
    /// </summary>
    [DataContract(Name = "Actor")]
    public class Actor
    {
    }
}
