namespace LanvaRen.UEM.RulesEngine.ExpressionTrees
{
    /// <summary>Defines the supported operation types for the expressions V2</summary>
    public enum Operation
    {
        /// <summary>Operation Equals</summary>
        Equals,

        /// <summary>Operation Not Equals</summary>
        NotEquals,

        /// <summary>Operation Less Than</summary>
        LessThan,

        /// <summary>Operation Less Than Or Equals</summary>
        LessThanOrEquals,

        /// <summary>Operation Greater Than</summary>
        GreaterThan,

        /// <summary>Operation Greater Than Or Equals</summary>
        GreaterThanOrEquals,

        /// <summary>Operation And</summary>
        And,

        /// <summary>Operation Or</summary>
        Or,

        /// <summary>Operation Any</summary>
        Any,

        /// <summary>Operation All</summary>
        All,

        /// <summary>Operation Like</summary>
        Like,

        /// <summary>Operation Not Like</summary>
        NotLike,

        /// <summary>Operation Intersects</summary>
        Intersects,

        /// <summary>Operation Not Intersects</summary>
        NotIntersects,

        /// <summary>Operation In</summary>
        In,

        /// <summary>Operation Not In</summary>
        NotIn,

        /// <summary>Operation Contains</summary>
        Contains,

        /// <summary>Operation Not Contains</summary>
        NotContains,

        /// <summary>Operation Not</summary>
        Not,

        /// <summary>Operation Is Null</summary>
        IsNull,

        /// <summary>Operation Not Null</summary>
        NotNull,
    }
}
