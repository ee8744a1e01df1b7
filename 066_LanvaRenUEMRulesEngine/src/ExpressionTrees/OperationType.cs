namespace LanvaRen.UEM.RulesEngine.ExpressionTrees
{
    /// <summary>
    /// Describes the shape of an operation's operands, not the operator itself.
    /// </summary>
    public enum OperationType
    {
        BinaryIdentLiteral, // ident op literal
        BinaryExpressionExpression, // expression BinaryOp expression (for AND/OR's)
        BinaryIdentExpression, // ident BinaryOp expression (for ANY/ALL)
        UnaryExpression, // !/NOT expression
        UnaryIndent, // !/NOT ident
    }
}
