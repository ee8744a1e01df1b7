/*
 * Declares one operation that sets up an updater from a supplied UpdateContext.
 */
using Microsoft.Extensions.Logging;
using System.Xml.XPath;
using EvviNo.Hub.Common;


namespace EvviNo.Hub.UpdateManager
{
  public interface ISyncUpdaterHelper
  {
    void InitializeUpdater(UpdateContext updateContext);
  }
}
