/*
 * Keeps one schedule row per sample type, holding the time a sample was last sent and its hash.
 * Every public method waits on the shared static AgentDatabaseSemaphore, opens a fresh context
 * from the injected helper, and releases the semaphore in finally, so a throwing query still frees
 * it for other providers. Saving inserts or updates by sample type, and the two mappers convert
 * between the entity and the model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VELVEREN.Win32.Utilities.GenericHelper;
using Core.Model;
using Newtonsoft.Json;
using Provider.Helpers;
using EvviNo.Hub.Logging;

namespace Provider.SqlLite
{
  public class SampleSchedulerProvider
  {
    private readonly IHelper helper;
    public SampleSchedulerProvider(IHelper helper)
    {
      this.helper = helper;
    }
    
    public bool SaveSampleSchedule(SampleSchedulerModel sampleSchedulerModel)
    {
      Helpers.Helper.AgentDatabaseSemaphore.Wait();

      try
      {
        using (var context = new awWindowsAgentProviderDbEntities(this.helper))
        {
          // The lookup is by SampleType alone, so if several rows share a type only the first one
          // returned is updated.
          var sampleScheduler = context.SampleSchedulers.FirstOrDefault(
            b => b.SampleType == sampleSchedulerModel.SampleType);

          //no SampleScheduler in db? no problem: just add a new one.
          if (sampleScheduler == null)
            context.SampleSchedulers.Add(this.MapModelToEntity(sampleSchedulerModel));
          //if the given SampleScheduler exists, update it.
          else
          {
            // An existing row keeps its Id and SampleType; only these two fields are overwritten.
            sampleScheduler.LastSentTime = sampleSchedulerModel.LastSentTime;
            sampleScheduler.SampleHash = sampleSchedulerModel.SampleHash;
          }

          var reslt = context.SaveChanges();
          // SaveChanges returns the count of written entries, so true means at least one row was
          // inserted or changed.
          return reslt > 0;
        }
      }
      finally
      {
        Helpers.Helper.AgentDatabaseSemaphore.Release();
      }
    }

    public SampleSchedulerModel GetSampleSchedule(string sampleType)
    {
      Helpers.Helper.AgentDatabaseSemaphore.Wait();
      
      try
      {
          using (var context = new awWindowsAgentProviderDbEntities(this.helper))
          {
            //Fetch the corresponding SampleScheduler Option from the db based on sample type
            var sampleSchedulerEntity = context.SampleSchedulers.Where(sampleScheduler => sampleScheduler.SampleType == sampleType).FirstOrDefault();
            // Returns null rather than throwing when no row has this sample type.
            return sampleSchedulerEntity != null ? this.MapEntityToModel(sampleSchedulerEntity) : null;
          }
      }
      finally
      {
        Helpers.Helper.AgentDatabaseSemaphore.Release();
      }
    }

    public SampleSchedulerModel[] GetAllSampleSchedule()
    {
      Helpers.Helper.AgentDatabaseSemaphore.Wait();
      try
      {
          using (var context = new awWindowsAgentProviderDbEntities(this.helper))
          {
            //Fetch all SampleScheduler Options from the db
            var sampleSchedulerEntities = context.SampleSchedulers.Select(sampleScheduler => sampleScheduler);
            var sampleSchedulerModels = new List<SampleSchedulerModel>();

            // The query is enumerated inside the using block; enumerating it after the context is
            // disposed would fail.
            foreach(var sampleSchedulerEntity in sampleSchedulerEntities)
            {
              var sampleSchedulerModel = this.MapEntityToModel(sampleSchedulerEntity);
              sampleSchedulerModels.Add(sampleSchedulerModel);
            }
            return sampleSchedulerModels.ToArray();
          }
      }
      finally
      {
        Helpers.Helper.AgentDatabaseSemaphore.Release();
      }
    }

    /// <summary>
    /// The model carries no Id, so each insert gets a new Guid string as its key.
    /// </summary>
    private SampleScheduler MapModelToEntity(SampleSchedulerModel sampleScheduleModel) => new SampleScheduler
      {
        Id = Guid.NewGuid().ToString(),
        SampleType = sampleScheduleModel.SampleType,
        LastSentTime = sampleScheduleModel.LastSentTime,
        SampleHash = sampleScheduleModel.SampleHash,
      };

    /// <summary>
    /// The entity Id is not copied, so models read back cannot be matched to rows by Id.
    /// </summary>
    private SampleSchedulerModel MapEntityToModel(SampleScheduler sampleSchedulerEntity) => new SampleSchedulerModel
      {
        SampleType = sampleSchedulerEntity.SampleType,
        LastSentTime = sampleSchedulerEntity.LastSentTime,
        SampleHash = sampleSchedulerEntity.SampleHash,
      };
  }
}
