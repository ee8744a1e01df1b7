namespace EvviNo.Hub.Sdk.Http.HttpResource
{
    /// <summary>
    /// Marks a data contract that is sent or received as the body of an HTTP call.
    /// </summary>
    public interface IHttpResource
    {
    }
}
