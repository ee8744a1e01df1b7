namespace Core.Model
{
    /// <summary>
    /// Base of the local database models that carry their own identifier.
    /// </summary>
    public abstract class AgentIdentifierModel : AgentBaseModel
    {
    }
}
