using System;
using System.Reflection;
using System.Collections.Generic;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;

namespace EvviNo.IntelligentHub.App.Logic.Comparers;

/// <summary>
/// Supports comparing entitlement for sorting.
/// </summary>
/// <typeparam name="T">Primarily the type <see cref="Entitlement"/>.</typeparam>
public class EntitlementDataComparer<T> : IComparer<T>
{
    private readonly SortOrder sortOrder;
    private readonly string propertyName;

    /// <summary>
    /// Initializes a new instance of the <see cref="EntitlementDataComparer{T}"/> class.
    /// Initializes <see cref="EntitlementDataComparer{T}"/>.
    /// </summary>
    /// <param name="sortOrder">The type of sort. Can be incremental or decremental.</param>
    /// <param name="propertyName">Name of the field on which the sorting is to be done.</param>
    public EntitlementDataComparer(SortOrder sortOrder, string propertyName)
    {
        this.sortOrder = sortOrder;
        this.propertyName = propertyName;
    }

    /// <summary>
    /// Throws rather than ordering nulls, so any list holding a null item fails the whole sort
    /// instead of placing the null first or last.
    /// </summary>
    public int Compare(T x, T y)
    {
        if (x == null || y == null)
        {
            throw new ArgumentNullException(typeof(T).Name);
        }

        // The property is looked up by name on every call; a name that does not exist on T, or one
        // whose value is not a string, ends up throwing below.
        PropertyInfo selector = typeof(T).GetProperty(this.propertyName);
        if (selector == null)
        {
            throw new ArgumentNullException(this.propertyName);
        }

        string s1 = selector.GetValue(obj: x) as string;
        string s2 = selector.GetValue(obj: y) as string;

        // An empty or null value in either item throws, so every item being sorted must carry a
        // non-empty string in this property.
        if (string.IsNullOrEmpty(s1) || string.IsNullOrEmpty(s2))
        {
            throw new ArgumentNullException(this.propertyName);
        }

        int result = string.Compare(s1, s2, StringComparison.InvariantCulture);

        // Descending just negates the culture-aware result, so for "a" vs "b" Ascending gives a
        // negative value and any other SortOrder gives a positive one.
        return this.sortOrder == SortOrder.Ascending ? result : -result;
    }
}
