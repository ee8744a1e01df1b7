namespace EvviNo.Hub.SfdAgent.Deployment
{
    /// <summary>
    /// Identifies the type of node in a parsed rule stream.
    /// </summary>
    public enum TokenAndNodeType
    {
        /// <summary>
        /// Node representing the OR (|) operator.
        /// </summary>
        OpOR,

        /// <summary>
        /// Node representing the AND (&amp;) operator.
        /// </summary>
        OpAND,

        /// <summary>
        /// Node representing the unary NOT (!) operator.
        /// </summary>
        OpNOT,

        /// <summary>
        /// Node representing the greater than (gt) operator.
        /// </summary>
        OpGreaterThan,

        /// <summary>
        /// Node representing the lesser than (lt) operator.
        /// </summary>
        OpLesserThan,

        /// <summary>
        /// Node representing the greater than or equal (ge) operator.
        /// </summary>
        OpGreaterThanOrEqual,

        /// <summary>
        /// Node representing the lesser than or equal (le) operator.
        /// </summary>
        OpLesserThanOrEqual,

        /// <summary>
        /// Node representing the equals (eq) operator.
        /// </summary>
        OpEqual,

        /// <summary>
        /// Node representing the "not equals" (ne) operator.
        /// </summary>
        OpNotEqual,

        /// <summary>
        /// Node representing the "contains" (cn) operator.
        /// </summary>
        OpContains,

        /// <summary>
        /// Node representing an integer constant.
        /// </summary>
        Integer = 10,

        /// <summary>
        /// Node representing a symbol identifier.
        /// </summary>
        Symbol = 11,

        /// <summary>
        /// Node representing a list of integers or literals.
        /// </summary>
        List = 12,

        /// <summary>
        /// Node representing a string literal.
        /// </summary>
        Literal = 13,

        /// <summary>
        /// Node representing an opening parenthesis.
        /// </summary>
        OpeningParenthesis = 14,

        /// <summary>
        /// Node representing a closing parenthesis.
        /// </summary>
        ClosingParenthesis = 15,

        /// <summary>
        /// Node representing the end of a parsed expression token stream.
        /// </summary>
        EndOfLine = 16
    }
}
