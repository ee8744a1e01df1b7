/*
 * Stores script details keyed by a script uuid string and hands the script's variables to
 * ScriptVariableProvider. Each method waits on the shared AgentDatabaseSemaphore, does its work in
 * a fresh context and releases the semaphore in finally. SaveScript writes the details first,
 * releases the semaphore, and only then saves variables, so the variable save runs outside this
 * method's hold on the semaphore.
 */
using VELVEREN.Win32.Agent.Entity.Script;
using VELVEREN.Win32.Utilities.GenericHelper;
using Core.Model;
using Provider.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Provider.SqlLite
{
  public class ScriptDetailsProvider
  {
    private readonly IHelper helper;
    private readonly ScriptVariableProvider scriptVariableProvider;

    public ScriptDetailsProvider(IHelper helper, ScriptVariableProvider scriptVariableProvider)
    {
      this.helper = helper;
      this.scriptVariableProvider = scriptVariableProvider;
    }

    public bool SaveScript(Script script, Guid scriptUuid)
    {
      Helpers.Helper.AgentDatabaseSemaphore.Wait();
      bool isSuccess;

      try
      {
        using (var context = new awWindowsAgentProviderDbEntities(this.helper))
        {
          // The uuid is compared ignoring case, so a stored "ABC" value matches an input of "abc".
          var existingScriptDetail = context.ScriptDetails.FirstOrDefault(s => s.ScriptUuid.Equals(scriptUuid.ToString(), StringComparison.InvariantCultureIgnoreCase));

          if (existingScriptDetail != null)
          {
            // An existing row is changed in place; otherwise a new entity is built from the script
            // and its uuid.
            existingScriptDetail.UpdateScriptDetailEntity(script); ;
          }
          else
          {
            context.ScriptDetails.Add(script.ToScriptDetailEntity(scriptUuid));
          }

          // If SaveChanges throws, the exception leaves through finally before isSuccess is read.
          isSuccess = context.SaveChanges() > 0;
        }
      }
      finally
      {
        Helpers.Helper.AgentDatabaseSemaphore.Release();
      }

      // Because of the short-circuit, variables are saved only when the details save wrote rows.
      // The result is true only if the variable provider also returns zero or more.
      return isSuccess && this.scriptVariableProvider.SaveScriptVariables(script, scriptUuid) >= 0;
    }

    /// <summary>
    /// Returns script data associate with the given script Uuid from DB
    /// </summary>
    /// <param name="scriptUuid">Input script Uuid for matching record</param>
    /// <returns>Returns matching Script data from DB</returns>
    public ScriptDetailsModel GetScriptData(string scriptUuid)
    {
      Helpers.Helper.AgentDatabaseSemaphore.Wait();
      try
      {
        using (var context = new awWindowsAgentProviderDbEntities(this.helper))
        {
          var scriptDetails = context.ScriptDetails.Where(scriptDetail => scriptDetail.ScriptUuid.Equals(scriptUuid, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
          // Returns null when no row matches the uuid.
          return scriptDetails?.ToScriptDetailsModel();
        }
      }
      finally
      {
        Helpers.Helper.AgentDatabaseSemaphore.Release();
      }
    }

    public List<string> GetAllScriptUuid()
    {
      Helpers.Helper.AgentDatabaseSemaphore.Wait();
      try
      {
        using (var context = new awWindowsAgentProviderDbEntities(this.helper))
        {
          // The query is copied into a list before the context is disposed.
          return new List<string>(context.ScriptDetails.Select(scriptDetail => scriptDetail.ScriptUuid));
        }
      }
      finally
      {
        Helpers.Helper.AgentDatabaseSemaphore.Release();
      }
    }

    public IReadOnlyList<ScriptDetailsModel> GetAllScript()
    {
      var scriptDetailsModels = new List<ScriptDetailsModel>();

      Helpers.Helper.AgentDatabaseSemaphore.Wait();
      try
      {
        using (var context = new awWindowsAgentProviderDbEntities(this.helper))
        {
          // Every row is converted while the context is open; the filled list is returned after
          // the semaphore is released.
          foreach (var scriptDetail in context.ScriptDetails.Select(scriptDetail => scriptDetail))
          {
            scriptDetailsModels.Add(scriptDetail.ToScriptDetailsModel());
          }
        }
      }
      finally
      {
        Helpers.Helper.AgentDatabaseSemaphore.Release();
      }

      return scriptDetailsModels;
    }

    /// <summary>
    /// Deletes every row and returns false when the table was already empty, since SaveChanges then
    /// reports zero.
    /// </summary>
    public bool DeleleteAll()
    {
      Helpers.Helper.AgentDatabaseSemaphore.Wait();
      try
      {
        using (var context = new awWindowsAgentProviderDbEntities(this.helper))
        {
          var entireScriptList = context.ScriptDetails.ToList();
          context.ScriptDetails.RemoveRange(entireScriptList);

          return context.SaveChanges() > 0;
        }
      }
      finally
      {
        Helpers.Helper.AgentDatabaseSemaphore.Release();
      }
    }
  }
}
