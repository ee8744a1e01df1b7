using FluentValidation;
using System.Collections.Generic;
using System.Linq;

namespace LanvaRen.UEM.DeviceSampling.Models.PropertyValidators;

/// <summary>
/// Fails a list that holds the same item twice, as the item type's Equals decides.
/// </summary>
internal sealed class UniqueValidator<T> : AbstractValidator<List<T>>
{
    private UniqueValidator()
    {
        RuleFor(s => s)
            .Must(items => items.Distinct().Count() == items.Count)
            .WithName(typeof(T).Name)
            .WithMessage("{PropertyName} contains duplicate items.");
    }

    internal static UniqueValidator<T> Instance { get; } = new UniqueValidator<T>();
}
