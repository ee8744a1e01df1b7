using VELVEREN.Win32.Utilities.GenericHelper;
using Core.Model;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Globalization;
using System.Linq;
using Microsoft.Extensions.Logging;
using Provider.Helpers;
using System.Threading.Tasks;
using EvviNo.Hub.Logging;

namespace Provider.SqlLite
{
  /// <summary>
  /// Provider responsible for accessing workflow scheduler information from the database.
  /// </summary>
  public class SchedulerProvider
  {
    private readonly IHelper helper;
    private readonly ILogger<SchedulerProvider> logger;

    /// <summary>
    /// Initializes a new instance of the <see cref="SchedulerProvider"/> class.
    /// </summary>
    /// <param name="helper"> The agent databse helper dependency</param>
    public SchedulerProvider(IHelper helper) : this(helper, Log.CreateLogger<SchedulerProvider>())
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SchedulerProvider"/> class.
    /// </summary>
    /// <param name="helper"> The agent databse helper dependency</param>
    /// <param name="logger"> The logger</param>
    public SchedulerProvider(IHelper helper, ILogger<SchedulerProvider> logger)
    {
      this.helper = helper;
      this.logger = logger;
    }

    /// <summary>
    /// Retrieves a list of workflow scheduler from the database asynchronously.
    /// </summary>
    /// <returns>The list of workflow scheduler from the database asynchronously.</returns>
    public async Task<List<SchedulerModel>> GetAllAsync()
    {
      await Helpers.Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
      try
      {
        using (var context = new awWindowsAgentProviderDbEntities(this.helper))
        {
          List<SchedulerModel> schedulerModelList = new List<SchedulerModel>();
          try
          {
            var schedulerList = await context.Schedulers.ToListAsync();

            foreach (var entityItem in schedulerList)
            {
              schedulerModelList.Add(MapModel(entityItem));
            }
          }
          catch (Exception exception)
          {
            this.logger.LogError(exception, "Failed to get all the workflow schedulers");
          }

          return schedulerModelList;
        }
      }
      finally
      {
        Helpers.Helper.AgentDatabaseSemaphore.Release();
      }
    }

    /// <summary>
    /// Retrieves the corresponding workflow scheduler from the database asynchronously.
    /// </summary>
    /// <param name="uuid">Unique identifier associated with a workflow.</param>
    /// <param name="stepName">Name of the scheduler step</param>
    /// <param name="stepScheduleMessageTypeName">The stepScheduleMessageTypeName of the scheduled step</param>
    /// <returns>The corresponding workflow scheduler, if present. Otherwise returns null.</returns>
    public async Task<SchedulerModel> GetAsync(Guid uuid, string stepName, string stepScheduleMessageTypeName)
    {
      await Helpers.Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
      try
      {
        using (var context = new awWindowsAgentProviderDbEntities(this.helper))
        {
          try
          {
            var uuidString = uuid.ToString();
            var entityItem = await context.Schedulers.FirstOrDefaultAsync(x => x.Uuid == uuidString && x.StepName.ToUpper() == stepName.ToUpper() &&
              (stepScheduleMessageTypeName == null || stepScheduleMessageTypeName.ToUpper() == x.StepScheduleMessageTypeName.ToUpper()));
            if (entityItem != null)
            {
              return MapModel(entityItem);
            }
          }
          catch (Exception exception)
          {
            this.logger.LogError(exception, "Failed to get the workflow scheduler with Workflow Uuid:{uuid}", uuid.ToString());
          }

          return null;
        }
      }
      finally
      {
        Helpers.Helper.AgentDatabaseSemaphore.Release();
      }
    }

    /// <summary>
    ///  Adds or updates the workflow scheduler information in the database.
    /// </summary>
    /// <param name="schedulerModel">The scheduler model.</param>
    /// <returns> True: If the workflow scheduler is added/updated successfully.</returns>
    public bool AddOrUpdate(SchedulerModel schedulerModel)
    {
      if (schedulerModel == null)
      {
        throw new ArgumentNullException(nameof(schedulerModel));
      }

      Helpers.Helper.AgentDatabaseSemaphore.Wait();

      try
      {
        using (var context = new awWindowsAgentProviderDbEntities(this.helper))
        {
          try
          {
            var uuidString = schedulerModel.Uuid.ToString();
            var stepName = schedulerModel.StepName;
            var stepScheduleMessageTypeName = schedulerModel.StepScheduleMessageTypeName;
            var entityItem = context.Schedulers.FirstOrDefault(x => x.Uuid == uuidString && x.StepName.ToUpper() == stepName.ToUpper() &&
              (stepScheduleMessageTypeName == null || stepScheduleMessageTypeName.ToUpper() == x.StepScheduleMessageTypeName.ToUpper()));
            if (entityItem != null)
            {
              // Only save/update interval if there is a meaningful value , since there are a few places this method is called where we do not have the inverval info
              if (schedulerModel.IntervalInMins > 0)
              {
                entityItem.Interval = schedulerModel.IntervalInMins;
              }

              // for better performance avoid making any updates to the DB if the values are the same
              entityItem.LastRunTime = entityItem.LastRunTime == schedulerModel.LastRunTime.ToString(CultureInfo.InvariantCulture) ? entityItem.LastRunTime : schedulerModel.LastRunTime.ToString(CultureInfo.InvariantCulture);
              entityItem.NextRunTime = entityItem.NextRunTime == schedulerModel.NextRunTime.ToString(CultureInfo.InvariantCulture) ? entityItem.NextRunTime : schedulerModel.NextRunTime.ToString(CultureInfo.InvariantCulture);
              entityItem.State = entityItem.State == schedulerModel.State.ToString() ? entityItem.State : schedulerModel.State.ToString();

              // Save/Update action and context information, if present.
              if (!string.IsNullOrEmpty(schedulerModel.ActionAndContext))
              {
                entityItem.ActionAndContext = schedulerModel.ActionAndContext;
              }

              //Save
              if (!string.IsNullOrEmpty(schedulerModel.StepName))
              {
                entityItem.StepName = schedulerModel.StepName;
              }
              if (!string.IsNullOrEmpty(schedulerModel.StepScheduleMessageTypeName))
              {
                entityItem.StepScheduleMessageTypeName = schedulerModel.StepScheduleMessageTypeName;
              }
            }
            else
            {
              entityItem = new Scheduler
              {
                Uuid = schedulerModel.Uuid.ToString(),
                Interval = schedulerModel.IntervalInMins,
                LastRunTime = schedulerModel.LastRunTime.ToString(CultureInfo.InvariantCulture),
                NextRunTime = schedulerModel.NextRunTime.ToString(CultureInfo.InvariantCulture),
                State = schedulerModel.State.ToString(),
                ActionAndContext = schedulerModel.ActionAndContext,
                StepName= schedulerModel.StepName,
                StepScheduleMessageTypeName= schedulerModel.StepScheduleMessageTypeName
              };
            }
            context.Schedulers.AddOrUpdate(entityItem);
            var reslt = context.SaveChanges();

            return reslt > 0;
          }
          catch (Exception exception)
          {
            this.logger.LogError(exception, "Failed to add/update the workflow scheduler with Workflow Uuid:{Uuid}", schedulerModel.Uuid.ToString());
            return false;
          }
        }
      }
      finally
      {
        Helpers.Helper.AgentDatabaseSemaphore.Release();
      }
    }
    
    /// <summary>
    /// Deletes the corresponding workflow from the database.
    /// </summary>
    /// <param name="uuid">Unique identifier associated with a workflow</param>
    /// <param name="stepName">Name of the scheduler step</param>
    /// <param name="stepScheduleMessageTypeName">The stepScheduleMessageTypeName of the scheduled step</param>
    /// <returns>  True: If the database entry is deleted successfully. </returns>
    public bool Delete(Guid uuid, string stepName, string stepScheduleMessageTypeName)
    {
      Helpers.Helper.AgentDatabaseSemaphore.Wait();

      try
      {
        using (var context = new awWindowsAgentProviderDbEntities(this.helper))
        {
          try
          {
            var uuidString = uuid.ToString();
            var entityItem = context.Schedulers.FirstOrDefault(x => x.Uuid == uuidString && x.StepName.ToUpper() == stepName.ToUpper() &&
              (stepScheduleMessageTypeName == null || stepScheduleMessageTypeName.ToUpper() == x.StepScheduleMessageTypeName.ToUpper()));
            if (entityItem == null)
            {
              return true;
            }

            context.Schedulers.Remove(entityItem);
            var reslt = context.SaveChanges();

            return reslt > 0;
          }
          catch (Exception exception)
          {
            this.logger.LogError(exception, "Failed to delete the workflow scheduler with Workflow {Uuid}", uuid.ToString());
            return false;
          }
        }
      }
      finally
      {
        Helpers.Helper.AgentDatabaseSemaphore.Release();
      }
    }

    /// <summary>
    /// Deletes the corresponding workflow from the database.
    /// </summary>
    /// <param name="uuid">Unique identifier associated with a workflow</param>
    /// <returns>  True: If the database entry is deleted successfully. </returns>
    public bool Delete(Guid uuid)
    {
      Helpers.Helper.AgentDatabaseSemaphore.Wait();

      try
      {
        using (var context = new awWindowsAgentProviderDbEntities(this.helper))
        {
          try
          {
            var uuidString = uuid.ToString().ToUpper();
            var entityItem = context.Schedulers.Where(x => x.Uuid.ToUpper() == uuidString);
            if (entityItem.Any() == false)
            {
              return true;
            }

            context.Schedulers.RemoveRange(entityItem);
            var reslt = context.SaveChanges();

            return reslt > 0;
          }
          catch (Exception exception)
          {
            this.logger.LogError(exception, "Failed to delete the workflow scheduler with Workflow {Uuid}", uuid.ToString());
            return false;
          }
        }
      }
      finally
      {
        Helpers.Helper.AgentDatabaseSemaphore.Release();
      }
    }

    /// <summary>
    /// Maps 'Scheduler' entity type to 'SchedulerModel' type.
    /// </summary>
    /// <param name="model">'Scheduler' entity type object</param>
    /// <returns>'SchedulerModel' type object.</returns>
    private SchedulerModel MapModel(Scheduler model)
    {
      if (model != null)
      {
        DateTime lastRunTime;
        if (!DateTime.TryParse(model.LastRunTime, CultureInfo.InvariantCulture, DateTimeStyles.None, out lastRunTime))
        {
          this.logger.LogWarning("Failed to parse LastRunTime '{LastRunTime}' for scheduler with Uuid {Uuid}. Using DateTime.MinValue.", model.LastRunTime, model.Uuid);
        }

        DateTime nextRunTime;
        if (!DateTime.TryParse(model.NextRunTime, CultureInfo.InvariantCulture, DateTimeStyles.None, out nextRunTime))
        {
          this.logger.LogWarning("Failed to parse NextRunTime '{NextRunTime}' for scheduler with Uuid {Uuid}. Using DateTime.MinValue.", model.NextRunTime, model.Uuid);
        }

        return new SchedulerModel
        {
          ActionAndContext = model.ActionAndContext,
          IntervalInMins = Convert.ToInt32(model.Interval),
          Uuid = Guid.Parse(model.Uuid),
          LastRunTime = lastRunTime,
          NextRunTime = nextRunTime,
          State = (SchedulerState)Enum.Parse(typeof(SchedulerState), model.State, true),
          StepName = model.StepName,
          StepScheduleMessageTypeName = model.StepScheduleMessageTypeName
        };
      }

      return null;
    }
  }
}
