namespace Core.Model
{
    /// <summary>
    /// Common base of the models kept in the agent's local database.
    /// </summary>
    public abstract class AgentBaseModel
    {
    }
}
