/*
 * Runs the resource actions that carry a profile sub-type through sub-type handlers from the
 * factory, then stores profile and profile-group records for the results that succeeded.
 * ResolveClaimedActions picks out the actions whose "resource_sub_type" the factory's IsAvailable
 * accepts. HandleAsync groups the actions by that sub-type and gets one handler per group. It
 * awaits each handler in turn and joins their results into one list. Only after every group has
 * run does SaveSubTypeProfileDataAsync write the records, and it logs its own failures instead of
 * throwing, so the joined results are still returned.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Utilities.GenericHelper;
using Core.Business;
using Core.Model;
using Microsoft.Extensions.Logging;

namespace VELVEREN.Win32.NortaRia.CommandHandlers
{
    /// <summary>
    /// Handles profile actions for profile sub-types.
    /// Owns factory-based multi-subtype orchestration and profile persistence.
    /// </summary>
    public class InstallProfileSubTypeHandler : IInstallProfileSubTypeHandler
    {
        private readonly IProfileSubTypeHandlerFactory profileSubTypeHandlerFactory;
        private readonly IUserMapBusiness userMapBusiness;
        private readonly IHelper helper;
        private readonly IProfilexBusiness profilexBusiness;
        private readonly IProfileGroupBusiness profileGroupBusiness;
        private readonly ILogger<InstallProfileSubTypeHandler> logger;

        public InstallProfileSubTypeHandler(
            IProfileSubTypeHandlerFactory profileSubTypeHandlerFactory,
            IUserMapBusiness userMapBusiness,
            IHelper helper,
            IProfilexBusiness profilexBusiness,
            IProfileGroupBusiness profileGroupBusiness,
            ILogger<InstallProfileSubTypeHandler> logger)
        {
            this.profileSubTypeHandlerFactory = profileSubTypeHandlerFactory;
            this.userMapBusiness = userMapBusiness;
            this.helper = helper;
            this.profilexBusiness = profilexBusiness;
            this.profileGroupBusiness = profileGroupBusiness;
            this.logger = logger;
        }

        /// <summary>
        /// A null list gives an empty result, and the filter keeps the input order; an action with
        /// no sub-type is tested as an empty string.
        /// </summary>
        public IReadOnlyCollection<ResourceAction> ResolveClaimedActions(IList<ResourceAction> resourceActions)
        {
            return (resourceActions ?? Array.Empty<ResourceAction>())
                .Where(action => this.profileSubTypeHandlerFactory.IsAvailable(GetSubType(action)))
                .ToList();
        }

        public async Task<IReadOnlyCollection<ResourceActionResult>> HandleAsync(
            IEnumerable<ResourceAction> resourceActions,
            Guid deviceUuid,
            Guid userUuid)
        {
            // The input is copied into a list once because it is read twice, by the grouping and
            // by the counts in the log messages; a null input becomes an empty list.
            var allActions = resourceActions?.ToList() ?? new List<ResourceAction>();
            var handlerGroups = ResolveGroups(allActions);
            var subTypeResults = new List<ResourceActionResult>();

            this.logger.LogDebug("Starting sub-type handler iteration with {Count} actions", allActions.Count);

            // Groups come in the order in which each sub-type first appears, and each handler
            // finishes before the next one starts, so results follow that order.
            foreach (var group in handlerGroups)
            {
                var handler = group.Handler;
                var groupedActions = group.Actions;

                this.logger.LogDebug(
                    "Handler {HandlerType} matched {Count} actions for sub-type {SubType}",
                    handler.GetType().Name,
                    groupedActions.Count,
                    GetSubType(groupedActions.FirstOrDefault()));

                var results = await handler.HandleAsync(groupedActions, deviceUuid, userUuid)
                    .ConfigureAwait(false);
                // A handler that returns null or an empty set adds nothing, and that is not
                // treated as an error.
                if (results != null && results.Any())
                {
                    subTypeResults.AddRange(results);
                }
            }

            this.logger.LogDebug(
                "Sub-type handler processing complete. {SubTypeResultCount} subtype results from {TotalCount} total actions",
                subTypeResults.Count,
                allActions.Count);

            // Saving runs once, over the joined results from all groups, and after every handler
            // has finished.
            await this.SaveSubTypeProfileDataAsync(subTypeResults, userUuid).ConfigureAwait(false);
            return subTypeResults;
        }

        private static string GetSubType(ResourceAction resourceAction)
        {
            // A null action, null Properties or a missing key all give an empty string, so
            // grouping and the log messages never see null.
            return resourceAction?.Properties?.GetPropertyValueOrDefault("resource_sub_type", string.Empty) ?? string.Empty;
        }

        private List<(IProfileSubTypeHandler Handler, List<ResourceAction> Actions)> ResolveGroups(List<ResourceAction> allActions)
        {
            var handlerGroups = new List<(IProfileSubTypeHandler Handler, List<ResourceAction> Actions)>();

            // The grouping ignores case, so "Abc" and "ABC" form one group, and the factory gets
            // the spelling of the first action in that group.
            foreach (var resourceActionsGroup in allActions.GroupBy(GetSubType, StringComparer.OrdinalIgnoreCase))
            {
                var handler = this.profileSubTypeHandlerFactory.CreateObject(resourceActionsGroup.Key);
                // With no handler, the whole group is skipped with a warning, and those actions
                // get no result, so the returned list can be shorter than the input.
                if (handler == null)
                {
                    this.logger.LogWarning(
                        "No profile sub-type handler for {SubType}. Skipping {Count} actions.",
                        resourceActionsGroup.Key,
                        resourceActionsGroup.Count());
                    continue;
                }

                handlerGroups.Add((handler, resourceActionsGroup.ToList()));
            }

            return handlerGroups;
        }

        private async Task SaveSubTypeProfileDataAsync(
            IEnumerable<ResourceActionResult> subTypeResults,
            Guid userUuid)
        {
            try
            {
                // A result is saved only when IsSuccessful is true, its status is SUCCESS and it
                // still carries its action; a failed result writes no record.
                var successfulSubTypeResults = subTypeResults
                    .Where(result =>
                        result.IsSuccessful
                        && result.ActionStatus == ResourceActionStatus.SUCCESS
                        && result.ResourceAction != null)
                    .ToList();

                if (successfulSubTypeResults.Count == 0)
                {
                    return;
                }

                // The SID is looked up once for the whole batch; if the user map returns a blank
                // value, the current user's SID is used instead.
                var userSid = await this.userMapBusiness.GetUserSidAsync(userUuid).ConfigureAwait(false);
                if (string.IsNullOrWhiteSpace(userSid))
                {
                    userSid = await this.helper.GetCurrentUserSidAsync().ConfigureAwait(false);
                }

                foreach (var resourceAction in successfulSubTypeResults.Select(result => result.ResourceAction))
                {
                    // Each action has its own try so that one failed save is logged and the other
                    // profiles are still written.
                    try
                    {
                        var profileExecutionContext = resourceAction.Properties.GetProfileExecutionContext();
                        // With no display_name, the resource UUID is used as the name; with no
                        // resource_unique_key, a new GUID is made, so such a profile gets a
                        // different UniqueId on each run.
                        var profileName = resourceAction.Properties.GetPropertyValueOrDefault(
                            "display_name",
                            resourceAction.ResourceUuid.ToString());
                        var profileUuid = resourceAction.ResourceUuid.ToString();
                        var uniqueKey = resourceAction.Properties.GetPropertyValueOrDefault(
                            "resource_unique_key",
                            Guid.NewGuid().ToString());

                        // Missing properties default to user "-1", version "1" and an empty
                        // creation time; the execution context is stored as its enum name in upper
                        // case, using the invariant culture.
                        var profilexModel = new ProfilexModel
                        {
                            Name = profileName,
                            UniqueId = uniqueKey,
                            Status = "Success",
                            UserId = resourceAction.Properties.GetPropertyValueOrDefault("user", "-1"),
                            ProfileUuid = profileUuid,
                            Version = resourceAction.Properties.GetPropertyValueOrDefault("version", "1"),
                            ProfileContext = profileExecutionContext.ToString().ToUpper(CultureInfo.InvariantCulture),
                            CreatedOn = resourceAction.Properties.GetPropertyValueOrDefault("resource_created_at", string.Empty),
                        };

                        profilexModel.SetUserSidIfUserContextProfileOrDefault(userSid);

                        var isProfileSaved = await this.profilexBusiness.SaveProfilexBusinessAsync(profilexModel).ConfigureAwait(false);

                        // The group record links to the profile through CompositeKey, which is
                        // read after the profile model is filled in. It gets a new random Id each
                        // time, and it is saved even when the profile save returned false. Its
                        // Type falls back to the action's Type name when the sub-type property is
                        // missing.
                        var isProfileGroupSaved = await this.profileGroupBusiness.SaveProfileGroupBusinessAsync(new ProfileGroupModel
                        {
                            Id = Guid.NewGuid().ToString(),
                            Name = profileName,
                            ProfileId = profilexModel.CompositeKey,
                            Type = resourceAction.Properties.GetPropertyValueOrDefault(
                                "resource_sub_type",
                                resourceAction.Type.ToString()),
                            ProfileExecutionContext = profileExecutionContext,
                            UserId = profilexModel.UserId,
                            CreatedOn = profilexModel.CreatedOn,
                        }).ConfigureAwait(false);

                        // A false return from either save is only logged, and the loop goes on
                        // with the next action.
                        if (!isProfileSaved || !isProfileGroupSaved)
                        {
                            this.logger.LogWarning(
                                "Subtype profile metadata save returned false for profile {ProfileUuid}. profileSaved={IsProfileSaved}, groupSaved={IsProfileGroupSaved}",
                                resourceAction.ResourceUuid,
                                isProfileSaved,
                                isProfileGroupSaved);
                        }
                    }
                    catch (Exception ex)
                    {
                        this.logger.LogError(
                            ex,
                            "Failed to save subtype profile data for profile {ProfileUuid}.",
                            resourceAction.ResourceUuid);
                    }
                }
            }
            catch (Exception ex)
            {
                // This catch covers failures outside the loop, such as filtering the results or
                // looking up the SID, and it makes the whole save step quietly do nothing.
                this.logger.LogError(
                    ex,
                    "Failed to save subtype profile data due to a pre-processing error for user {UserUuid}.",
                    userUuid);
            }
        }
    }
}
