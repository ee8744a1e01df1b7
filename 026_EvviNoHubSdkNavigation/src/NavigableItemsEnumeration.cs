namespace EvviNo.Hub.Sdk.Navigation
{
    using System;

    using EvviNo.Hub.Sdk.Validation;

    /// <summary>
    /// An item to hold the enumeration of navigable pages within the project.
    /// </summary>
    public abstract class NavigableItemsEnumeration : IComparable
    {
        /// <summary>
        /// Gets the identifier for this instance.
        /// </summary>
        public int Id { get; }

        /// <summary>
        /// Gets or sets the identifier that provides uniqueness to each instance.
        /// </summary>
        private static int id { get; set; }

        /// <summary>
        /// Gets or sets the page type.
        /// </summary>
        public Type PageType { get; set; }

        /// <summary>
        /// Gets or sets the page action.
        /// </summary>
        public Action<Type,Object> PageAction { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="NavigableItemsEnumeration"/> class.
        /// </summary>
        /// <param name="type">The instance type.</param>
        protected NavigableItemsEnumeration(Type type)
        {
            // The type is checked before anything is assigned, so a rejected type never consumes a
            // sequence number.
            Validator.ValidateObject(type, "type");

            PageType = type;
            // Ids come from one counter shared by every subclass, so they run 1, 2, 3 in
            // construction order across all registered pages and no two instances share one.
            Id = ++id;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NavigableItemsEnumeration"/> class.
        /// </summary>
        /// <param name="type">The instance type.</param>
        /// <param name="action">The action.</param>
        protected NavigableItemsEnumeration(Type type, Action<Type, Object> action)
        {
            Validator.ValidateObject(type, "type");

            PageType = type;
            // This follows the same numbering rule as the single-argument constructor. The action
            // is stored as given and may be null.
            Id = ++id;
            PageAction = action;
        }

        /// <summary>
        /// Comparison handler for use comparisons.
        /// </summary>
        /// <param name="obj">The instance to test against.</param>
        /// <returns>The relative order of the identifiers.</returns>
        public int CompareTo(object obj)
        {
            // The ordering follows Id alone, so sorting gives the order in which the items were
            // constructed, whatever their page types.
            return Id.CompareTo((obj as NavigableItemsEnumeration).Id);
        }

        /// <summary>
        /// Gets a readable description.
        /// </summary>
        /// <returns>The instance readable format.</returns>
        public override string ToString()
        {
            // The text describes this instance's PageType value.
            return Convert.ToString(PageType);
        }

        /// <summary>
        /// Compares equality between two object instances.
        /// </summary>
        /// <param name="obj">The instance object.</param>
        /// <returns>A value specifying equality.</returns>
        public override bool Equals(object obj)
        {
            var equals = false;
            if (obj is NavigableItemsEnumeration other)
            {
                // The exact runtime types must match, so two different subclasses that wrap the
                // same page type are not equal.
                var isSameType = this.GetType().Equals(obj.GetType());
                var equalPageType = this.PageType.Equals(other.PageType);
                equals = isSameType && equalPageType;
            }

            return equals;
        }

        /// <summary>
        /// Gets the hashcode for the instance.
        /// </summary>
        /// <returns>The program hash code.</returns>
        public override int GetHashCode()
        {
            // Only PageType feeds the hash, which stays consistent with Equals because equal items
            // always share a PageType.
            return this.PageType.GetHashCode();
        }
    }
}
