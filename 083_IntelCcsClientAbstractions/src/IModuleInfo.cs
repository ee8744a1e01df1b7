/*
 * Adds a name to the Guid identity inherited from IModuleId.
 */
namespace Intel.Ccs.Client.Abstractions
{
  public interface IModuleInfo : IModuleId
  {
    string Name { get; }
  }
}
