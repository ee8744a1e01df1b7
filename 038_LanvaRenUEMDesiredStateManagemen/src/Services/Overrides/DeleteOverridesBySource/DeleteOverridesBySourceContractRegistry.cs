using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Overrides.DeleteOverridesBySource
{
    /// <summary>
    /// Defines the override selection and blocking semantics for a delete request source.
    /// </summary>
    public sealed class DeleteOverridesBySourceContract
    {
        public DeleteOverridesBySourceContract(
            string name,
            Func<string, bool> isRequestSourceAllowed,
            OverrideType overrideType,
            string actionType)
        {
            Name = name;
            IsRequestSourceAllowed = isRequestSourceAllowed;
            OverrideType = overrideType;
            ActionType = actionType;
        }

        /// <summary>
        /// Gets the human-readable contract name.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets the predicate used to match the request source.
        /// </summary>
        public Func<string, bool> IsRequestSourceAllowed { get; }

        /// <summary>
        /// Gets the override type targeted by this contract.
        /// </summary>
        public OverrideType OverrideType { get; }

        /// <summary>
        /// Gets the override action type targeted by this contract.
        /// </summary>
        public string ActionType { get; }

        /// <summary>
        /// Determines whether the specified override matches the override type and action type of this contract.
        /// </summary>
        /// <param name="overrideEntity">The override to evaluate.</param>
        /// <returns><c>true</c> if the override matches this contract; otherwise <c>false</c>.</returns>
        public bool MatchesOverride(Override overrideEntity)
        {
            return overrideEntity.OverrideType == OverrideType &&
                string.Equals(overrideEntity.ActionType, ActionType, StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// Provides the supported delete-source contracts for override management.
    /// </summary>
    public static class DeleteOverridesBySourceContractRegistry
    {
        private static readonly ImmutableArray<DeleteOverridesBySourceContract> Contracts = ImmutableArray.Create(CreateEulaContract());

        /// <summary>
        /// Gets the supported delete-source contracts.
        /// </summary>
        public static IReadOnlyList<DeleteOverridesBySourceContract> All => Contracts;

        /// <summary>
        /// Attempts to resolve the contract for the specified request source.
        /// </summary>
        /// <param name="requestSource">The request source to match against the registered contracts.</param>
        /// <param name="contract">Receives the matching contract when one is found.</param>
        /// <returns><c>true</c> when a matching contract is found; otherwise <c>false</c>.</returns>
        public static bool TryGetContract(string requestSource, out DeleteOverridesBySourceContract contract)
        {
            contract = Contracts.FirstOrDefault(entry => entry.IsRequestSourceAllowed(requestSource));
            return contract != null;
        }

        private static DeleteOverridesBySourceContract CreateEulaContract()
        {
            return new DeleteOverridesBySourceContract(
                name: "EULA",
                isRequestSourceAllowed: source => !string.IsNullOrWhiteSpace(source) &&
                    source.StartsWith("EULA", StringComparison.Ordinal),
                overrideType: OverrideType.PERMANENT,
                actionType: "BLOCK_OR_REMOVE");
        }
    }
}
