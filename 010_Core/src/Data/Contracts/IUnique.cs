namespace Core.Data.Contracts
{
    /// <summary>
    /// Marks a local database model whose records are told apart by a key of their own.
    /// </summary>
    public interface IUnique
    {
    }
}
