/*
 * Turns a rule string into a binary tree of TreeNode objects by recursive descent. GetNextToken
 * reads the rule through the shared CharEnumerator and rewrites the single currentToken in place.
 * The grammar methods Expression, ORPart, ANDPart, Term and Value each read that token and move
 * on. Precedence from loosest to tightest is OR, then AND, then NOT, then a comparison. Because of
 * the recursion, chains of OR or AND nest to the right. Parse must reset both fields before any
 * grammar method runs, so one instance serves one parse at a time, and %NAME% environment
 * variables are expanded through ISys while tokenizing and become literals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Utils;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    /// <summary>
    /// This class provides valid rule structure to <see cref="TreeNode" /> object only if the evaluation date are of same type.
    /// </summary>
    public class RuleParser
    {
        /// <summary>
        /// Used only by GetEnvironmentVariable to expand %NAME% text.
        /// </summary>
        private readonly ISys sys;
        /// <summary>
        /// Cursor over the rule being parsed, replaced by each Parse call; every tokenizer helper
        /// leaves it on the first character it did not consume.
        /// </summary>
        private CharEnumerator characters;
        /// <summary>
        /// One node reused for every token; leaves copy its Value into new nodes, so this object
        /// itself must never be linked into the tree.
        /// </summary>
        private TreeNode currentToken; // cached current token

        /// <summary>
        /// Creates new instance of <see cref="RuleParser" /> class.
        /// </summary>
        /// <param name="sys">An instance of the interface <see cref="ISys" /> class.</param>
        public RuleParser(ISys sys)
        {
            this.sys = sys;
        }

        /// <summary>
        /// Normal node creation
        /// </summary>
        /// <param name="type">Type of token/operator token or node</param>
        /// <param name="leftNode">Left node pointer</param>
        /// <param name="rightNode">Right node pointer</param>
        /// <param name="createdNode">Tree node to be created</param>
        /// <returns>Create node</returns>
        public static bool CreateNode(TokenAndNodeType type, TreeNode leftNode, TreeNode rightNode, out TreeNode createdNode)
        {
            // Always succeeds; the bool return only lets callers use the same if-failed pattern as
            // CreateLeafNode.
            createdNode = new TreeNode();

            createdNode.Type = type;
            createdNode.Left = leftNode;
            createdNode.Right = rightNode;
            return true;
        }

        /// <summary>
        /// Leaf node creation
        /// </summary>
        /// <param name="type">Type of token/operator token or node</param>
        /// <param name="nodeData">Node data, a number, a literal or a symbol name</param>
        /// <param name="createdNode">Tree node to be created</param>
        /// <returns>Create node</returns>
        public static bool CreateLeafNode(TokenAndNodeType type, object nodeData, out TreeNode createdNode)
        {
            createdNode = null;

            // Null data is the only failure; for example an unterminated "abc leaves a Literal
            // token with a null Value, so Value fails here with "NULL node data".
            if (nodeData == null)
            {
                Logger.TraceSource.Error("NULL node data.");
                return false;
            }

            createdNode = new TreeNode { Left = null, Right = null, Type = type, Value = nodeData };
            return true;
        }

        /// <summary>
        /// Unary node creation
        /// </summary>
        /// <param name="type">Type of token/operator token or node</param>
        /// <param name="childNode">Child node pointer</param>
        /// <param name="createdNode">Tree node to be created</param>
        /// <returns>Create node</returns>
        public static bool CreateUnaryNode(TokenAndNodeType type, TreeNode childNode, out TreeNode createdNode)
        {
            // The single child goes in Left and Right stays null.
            return CreateNode(type, childNode, null, out createdNode);
        }

        /// <summary>
        /// Parse a rule and builds a binary tree.
        /// </summary>
        /// <param name="rule">Rule syntax which follows <code> cond ::= expr | expr AND cond </code></param>
        /// <param name="root">Root node of the tree</param>
        /// <returns>The rule syntax</returns>
        public bool Parse(string rule, out TreeNode root)
        {
#pragma warning disable CCN0002 // CCN counter did not understand how to count this if statement
            if (string.IsNullOrEmpty(rule))
            {
                Logger.TraceSource.Error("rule cannot be null or empty!");
                root = null;
                return false;
            }

            // A fresh token means a type left over from an earlier Parse cannot satisfy any check
            // in this one.
            currentToken = new TreeNode();

            // Generate tokens
            characters = new CharEnumerator(rule);

            // Primes the first token; each grammar method expects currentToken to hold the next
            // unread token on entry and leaves the token after its own input on exit.
            if (!GetNextToken())
            {
                root = null;
                return false;
            }

            if (!Expression(out root))
            {
                return false;
            }

            // Catches input left after a complete expression, e.g. "A=1 B" stops after A=1 with
            // Symbol B current, and "A)" stops on the unmatched parenthesis.
            if (currentToken.Type != TokenAndNodeType.EndOfLine)
            {
                Logger.TraceSource.Error($"Unexpected token in rule string at index = {characters.Index}.");
                root = null;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Relational Operator =,<>, <=, >=, <,>
        /// </summary>
        /// <returns> true if Relational operator</returns>
        private bool IsRelationalOperator()
        {
            // Relies on the declaration order of TokenAndNodeType: every member from OpGreaterThan
            // through OpContains counts as a comparison, so inserting members in that range
            // changes what Term accepts.
            return (currentToken.Type >= TokenAndNodeType.OpGreaterThan) && (currentToken.Type <= TokenAndNodeType.OpContains);
        }

        /// <summary>
        /// Skips all whitespaces.
        /// </summary>
        private void SkipWhiteSpaces()
        {
            // Stops on the first non-whitespace character or when MoveNext reports the end of the
            // rule.
            while (char.IsWhiteSpace(characters.Current) && characters.MoveNext())
            {
            }
        }

        /// <summary>
        /// ORPart := <ANDPart> | <ANDPart> AND <ORPart>
        /// </summary>
        /// <param name="resultNode">Node structure which holds the comparing values.</param>
        /// <returns> True if successful else false.</returns>
        private bool ORPart(out TreeNode resultNode)
        {
            resultNode = null;

            // Builds OpAND nodes; the right side recurses, so "A AND B AND C" becomes AND(A,
            // AND(B, C)).
            if (!ANDPart(out var leftNode))
            {
                return false;
            }

            if (currentToken.Type == TokenAndNodeType.OpAND)
            {
                if (!GetNextToken())
                {
                    return false;
                }

                if (!ORPart(out var rightNode))
                {
                    return false;
                }

                if (!CreateNode(TokenAndNodeType.OpAND, leftNode, rightNode, out resultNode))
                {
                    return false;
                }
            }
            else
            {
                resultNode = leftNode;
            }

            return true;
        }

        /// <summary>
        /// ANDPart := <TERM> | NOT <TERM>
        /// </summary>
        /// <param name="resultNode">Node structure which holds the comparing values.</param>
        /// <returns> True if successful else false.</returns>
        private bool ANDPart(out TreeNode resultNode)
        {
            resultNode = null;

            // NOT takes a single Term, so "NOT A = 1" is NOT(A = 1); "NOT NOT A" fails because
            // Value cannot accept a NOT token.
            if (currentToken.Type == TokenAndNodeType.OpNOT)
            {
                if (!GetNextToken())
                {
                    return false;
                }

                if (!Term(out var innerNode))
                {
                    return false;
                }

                if (!CreateUnaryNode(TokenAndNodeType.OpNOT, innerNode, out resultNode))
                {
                    return false;
                }
            }
            else if (!Term(out resultNode))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// TERM := '(' ORPart ')' | <symbol> = <value>
        /// </summary>
        /// <param name="resultNode">Node structure which holds the comparing values.</param>
        /// <returns> True if successful else false.</returns>
        private bool Term(out TreeNode resultNode)
        {
            resultNode = null;

            if (currentToken.Type == TokenAndNodeType.OpeningParenthesis)
            {
                if (!GetNextToken())
                {
                    return false;
                }

                // Parentheses restart at Expression, so OR is allowed inside a group.
                if (!Expression(out resultNode))
                {
                    return false;
                }

                if (currentToken.Type != TokenAndNodeType.ClosingParenthesis)
                {
                    Logger.TraceSource.Error("Closing parenthesis not found.");
                    return false;
                }

                // Consumes the ')' so the caller sees the token after the group.
                if (!GetNextToken())
                {
                    return false;
                }
            }
            else
            {
                // this procedure returns a leaf node.
                if (!Value(out var leftNode))
                {
                    Logger.TraceSource.Error("Expected a value.");
                    return false;
                }

                // Value never advances the token, so Term advances after each Value; for a list
                // this moves past the ')' on which GetList stopped.
                if (!GetNextToken())
                {
                    return false;
                }

                if (IsRelationalOperator())
                {
                    // The operator type is saved because the next GetNextToken overwrites
                    // currentToken.
                    var opNode = currentToken.Type;
                    if (!GetNextToken())
                    {
                        return false;
                    }

                    if (!Value(out var rightNode))
                    {
                        return false;
                    }

                    // A list is accepted only on the right of CONTAINS; "X = LIST(1,2)" is
                    // rejected here.
                    if (rightNode.Type == TokenAndNodeType.List && opNode != TokenAndNodeType.OpContains)
                    {
                        Logger.TraceSource.Error("Unsupported operation on List.");
                        return false;
                    }

                    if (!CreateNode(opNode, leftNode, rightNode, out resultNode))
                    {
                        return false;
                    }

                    // Advances past the right-hand value so the caller sees AND, OR, ')' or end of
                    // line.
                    if (!GetNextToken())
                    {
                        return false;
                    }
                }
                else
                {
                    // No relational operator means only a value is listed to be evaluated.
                    resultNode = leftNode;
                    // A bare value such as "Installed" becomes the leaf itself; the token after it
                    // is already current, so no further advance.
                    return true;
                }
            }

            return true;
        }

        /// <summary>
        /// Value := <symbol with value> to be processed by the rules.
        /// </summary>
        /// <param name="resultNode">Node structure which holds the comparing values.</param>
        /// <returns> True if successful else false.</returns>
        private bool Value(out TreeNode resultNode)
        {
            resultNode = null;

            // Each branch copies currentToken.Value into a new leaf rather than linking the shared
            // token.
            if (currentToken.Type == TokenAndNodeType.Integer)
            {
                return CreateLeafNode(TokenAndNodeType.Integer, currentToken.Value, out resultNode);
            }

            if (currentToken.Type == TokenAndNodeType.Literal)
            {
                return CreateLeafNode(TokenAndNodeType.Literal, currentToken.Value, out resultNode);
            }

            if (currentToken.Type == TokenAndNodeType.Symbol)
            {
                return CreateLeafNode(TokenAndNodeType.Symbol, currentToken.Value, out resultNode);
            }

            // The LIST keyword only starts a list; GetList reads the parenthesised items.
            if (currentToken.Type == TokenAndNodeType.List)
            {
                if (!GetList(out var items))
                {
                    return false;
                }

                return CreateLeafNode(TokenAndNodeType.List, items, out resultNode);
            }

            // Reached for any other token where a value is required, such as an operator, ')' or
            // end of line.
            Logger.TraceSource.Error($"Bad value in rule string at index = {characters.Index}.");

            return false;
        }

        /// <summary>
        /// GetList := <symbol> = <("LIST" | "list") <'('><"Litera1",...,"Literal_N"><')'> | ("LIST" | "list") <'('><Integer1,Integer_2,...,Integer_N><')'>
        /// </summary>
        /// <param name="items">List of items.</param>
        /// <returns>True is successful else false.</returns>
        private bool GetList(out IList<object> items)
        {
            // Entered with the LIST keyword as the current token.
            items = null;

            if (!GetNextToken())
            {
                return false;
            }

            if (currentToken.Type != TokenAndNodeType.OpeningParenthesis)
            {
                Logger.TraceSource.Error("Opening parenthesis not found for the List.");
                return false;
            }

            if (!GetNextToken())
            {
                return false;
            }

            // "LIST()" never enters the loop and yields an empty item list.
            items = new List<object>();

            // The first item fixes the type of the whole list, e.g. LIST(1, "a") fails on the
            // second item as heterogeneous.
            var expectedType = currentToken.Type;
            while (currentToken.Type != TokenAndNodeType.ClosingParenthesis)
            {
                // Rejects a list whose first item is neither a literal nor an integer, such as
                // LIST(A).
                if ((expectedType != TokenAndNodeType.Literal) && (expectedType != TokenAndNodeType.Integer))
                {
                    Logger.TraceSource.Error($"Unsupported character. Bad value in rule string at index = {characters.Index}.");

                    return false;
                }

                if (expectedType == currentToken.Type)
                {
                    items.Add(currentToken.Value);
                }
                else
                {
                    Logger.TraceSource.Error($"Heterogeneous lists are not supported. Bad value in rule string at index = {characters.Index}.");

                    return false;
                }

                // The tokenizer has no comma token, as ',' falls to its default case and fails, so
                // the separator is checked directly on the raw characters.
                SkipWhiteSpaces();
                if (characters.Current != ',' && characters.Current != ')')
                {
                    Logger.TraceSource.Error($"Unsupported character. Bad value in rule string at index = {characters.Index}.");

                    return false;
                }

                // The comma is skipped by hand, while ')' is left for GetNextToken to turn into
                // the ClosingParenthesis that ends the loop.
                if (characters.Current == ',')
                {
                    characters.MoveNext();
                }

                if (!GetNextToken())
                {
                    return false;
                }
            }

            if (currentToken.Type == TokenAndNodeType.ClosingParenthesis)
            {
                return true;
            }

            Logger.TraceSource.Error("Closing parenthesis not found for List expression.");
            return false;
        }

        /// <summary>
        /// Gets a number
        /// </summary>
        /// <returns> The number built</returns>
        private ulong GetNumber()
        {
            // 123, 10
            ulong value = 0;
            while (Char.IsDigit(characters.Current))
            {
                // Builds the value in base ten, e.g. "123" gives 1, then 12, then 123.
                value = value * 10 + (ulong)(characters.Current - '0');
                characters.MoveNext();
            }

            return value;
        }

        /// <summary>
        /// Gets a symbol.
        /// </summary>
        /// <returns> The symbol.</returns>
        private string GetSymbol()
        {
            StringBuilder line = new StringBuilder();

            // Letters and digits only, so "Version2" is one symbol, while "A.B" yields A and then
            // fails on '.'.
            while (Char.IsLetterOrDigit(characters.Current))
            {
                line.Append(characters.Current);
                characters.MoveNext();
            }

            return line.ToString();
        }

        /// <summary>
        /// Gets a literal.
        /// </summary>
        /// <param name="literal">Literal value.</param>
        /// <returns> True if successful else false.</returns>
        private bool GetLiteral(out string literal)
        {
            literal = null;
            StringBuilder line = new StringBuilder();

            // Callers reach this only on a '"', so this check guards direct use.
            if (characters.Current != '\"')
            {
                Logger.TraceSource.Error($"Invalid char at index: {characters.Index}. Expected begin quote!");
                return false;
            }

            characters.MoveNext();

            // No escape sequences: the first '"' closes the literal, and reaching the end of the
            // rule leaves the closing check to fail.
            while (characters.Current != '\"' && !characters.IsEndOfString)
            {
                line.Append(characters.Current);
                characters.MoveNext();
            }

            if (characters.Current != '\"')
            {
                Logger.TraceSource.Error($"Invalid char at index: {characters.Index}. Expected end quote!");
                return false;
            }

            // move on
            characters.MoveNext();

            literal = line.ToString();
            return true;
        }

        /// <summary>
        /// Gets a get environment variable.
        /// </summary>
        /// <param name="variable">Environment variable.</param>
        /// <returns> True if successful else false.</returns>
        private bool GetEnvironmentVariable(out string variable)
        {
            variable = null;
            var line = new StringBuilder();

            if (characters.Current != '%')
            {
                Logger.TraceSource.Error($"Invalid char at index: {characters.Index}. Expected begin quote!");
                return false;
            }

            // collect chars including the begin percent sign.
            line.Append(characters.Current);
            characters.MoveNext();

            // Reaching the end of the rule without a second '%' leaves the following check to
            // fail.
            while (characters.Current != '%' && !characters.IsEndOfString)
            {
                line.Append(characters.Current);
                characters.MoveNext();
            }

            if (characters.Current != '%')
            {
                Logger.TraceSource.Error($"Invalid char at index: {characters.Index}. Expected end quote!");
                return false;
            }

            // collect chars including the end percent sign.
            line.Append(characters.Current);
            characters.MoveNext();

            var unprocessed = line.ToString();

            // On success the expanded text is returned, and GetNextToken turns it into a Literal
            // token.
            if (!sys.ExpandEnvVars(IntPtr.Zero, unprocessed, out variable))
            {
                Logger.TraceSource.Error($"Unable to expand {unprocessed}");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Expression := <ORPart> | <ORPart> OR <Expression>
        /// </summary>
        /// <param name="resultNode">Node structure which holds the comparing values.</param>
        /// <returns> True if successful else false.</returns>
        private bool Expression(out TreeNode resultNode)
        {
            resultNode = null;

            // OR is the loosest operator, so "A OR B AND C" becomes OR(A, AND(B, C)).
            if (!ORPart(out var leftNode))
            {
                return false;
            }

            if (currentToken.Type == TokenAndNodeType.OpOR)
            {
                if (!GetNextToken())
                {
                    return false;
                }

                if (!Expression(out var rightNode))
                {
                    return false;
                }

                if (!CreateNode(TokenAndNodeType.OpOR, leftNode, rightNode, out resultNode))
                {
                    return false;
                }
            }
            else
            {
                resultNode = leftNode;
            }

            return true;
        }

        /// <summary>
        /// Gets the next token from stream.
        /// </summary>
        /// <returns> True if successful else false.</returns>
#pragma warning disable CCN0004 // CCN6 (Higher than 10 may be too complex)
        private bool GetNextToken()
        {
            // Whitespace is skipped before each token.
            SkipWhiteSpaces();

            if (characters.IsEndOfString)
            {
                // Only Type changes at the end of the rule; Value keeps whatever the previous
                // token left.
                currentToken.Type = TokenAndNodeType.EndOfLine;
                return true;
            }

            // Digits are tested first, so a symbol cannot start with a digit; "2A" gives Integer 2
            // and then Symbol A.
            if (char.IsDigit(characters.Current))
            {
                currentToken.Value = GetNumber();
                currentToken.Type = TokenAndNodeType.Integer;
            }
            else if (char.IsLetter(characters.Current))
            {
                var symbol = GetSymbol();
                currentToken.Value = symbol;

                // Keywords match in any case, and Value keeps the text as written, so "true" is a
                // Literal whose Value is the string "true", not a bool.
                if (string.Equals(symbol, "AND", StringComparison.InvariantCultureIgnoreCase))
                {
                    currentToken.Type = TokenAndNodeType.OpAND;
                }
                else if (string.Equals(symbol, "OR", StringComparison.InvariantCultureIgnoreCase))
                {
                    currentToken.Type = TokenAndNodeType.OpOR;
                }
                else if (string.Equals(symbol, "NOT", StringComparison.InvariantCultureIgnoreCase))
                {
                    currentToken.Type = TokenAndNodeType.OpNOT;
                }
                else if (string.Equals(symbol, "CONTAINS", StringComparison.InvariantCultureIgnoreCase))
                {
                    currentToken.Type = TokenAndNodeType.OpContains;
                }
                else if (string.Equals(symbol, "TRUE", StringComparison.InvariantCultureIgnoreCase))
                {
                    currentToken.Type = TokenAndNodeType.Literal;
                }
                else if (string.Equals(symbol, "FALSE", StringComparison.InvariantCultureIgnoreCase))
                {
                    currentToken.Type = TokenAndNodeType.Literal;
                }
                else if (string.Equals(symbol, "LIST", StringComparison.InvariantCultureIgnoreCase))
                {
                    currentToken.Type = TokenAndNodeType.List;
                }
                else
                {
                    // Any other word is a property name for the evaluator to look up.
                    currentToken.Type = TokenAndNodeType.Symbol;
                }
            }
            else if (characters.Current == '\"')
            {
                // Type is set before GetLiteral runs; if the closing quote is missing, Value
                // becomes null and the failure shows up later in CreateLeafNode.
                currentToken.Type = TokenAndNodeType.Literal;
                GetLiteral(out var literal);
                currentToken.Value = literal;
            }
            else
            {
                switch (characters.Current)
                {
                    case '>':
                        // ">=" is tested before ">", so the two-character form wins.
                        if (characters.PeekNext() == '=')
                        {
                            currentToken.Value = characters.Take(2);
                            currentToken.Type = TokenAndNodeType.OpGreaterThanOrEqual;
                        }
                        else
                        {
                            currentToken.Type = TokenAndNodeType.OpGreaterThan;
                            currentToken.Value = characters.Take(1);
                        }

                        break;
                    case '<':
                        // "<>" and "!=" both yield OpNotEqual.
                        if (characters.PeekNext() == '=')
                        {
                            currentToken.Value = characters.Take(2);
                            currentToken.Type = TokenAndNodeType.OpLesserThanOrEqual;
                        }
                        else if (characters.PeekNext() == '>')
                        {
                            currentToken.Value = characters.Take(2);
                            currentToken.Type = TokenAndNodeType.OpNotEqual;
                        }
                        else
                        {
                            currentToken.Type = TokenAndNodeType.OpLesserThan;
                            currentToken.Value = characters.Take(1);
                        }

                        break;
                    case '=':
                        currentToken.Type = TokenAndNodeType.OpEqual;
                        currentToken.Value = characters.Take(1);
                        break;
                    case '(':
                        // Parentheses carry no Value; the cursor just moves past them.
                        currentToken.Type = TokenAndNodeType.OpeningParenthesis;
                        characters.MoveNext();
                        break;
                    case ')':
                        currentToken.Type = TokenAndNodeType.ClosingParenthesis;
                        characters.MoveNext();
                        break;
                    case '%':
                        // Expansion happens now, so the rule compares against the expanded text as
                        // a literal.
                        if (GetEnvironmentVariable(out var envVar))
                        {
                            currentToken.Value = envVar;
                            currentToken.Type = TokenAndNodeType.Literal;
                        }
                        else
                        {
                            Logger.TraceSource.Error("GetEnvironmentVariable failed.");
                            return false;
                        }

                        break;
                    // '$', '?' and '&' make the whole parse fail.
                    case '$':
                        Logger.TraceSource.Error("Component table key handling not implemented.");
                        return false;
                    case '?':
                        Logger.TraceSource.Error("Component table key handling not implemented.");
                        return false;
                    case '&':
                        Logger.TraceSource.Error("Feature table key handling not implemented.");
                        return false;
                    case '!':
                        // '!' is accepted only as the start of "!=".
                        if (characters.PeekNext() == '=')
                        {
                            currentToken.Value = characters.Take(2);
                            currentToken.Type = TokenAndNodeType.OpNotEqual;
                        }
                        else
                        {
                            Logger.TraceSource.Error("Feature table key handling not implemented.");
                            return false;
                        }

                        break;
                    default:
                        // Any other character, such as ',' outside a list or '.', fails the parse.
                        Logger.TraceSource.Error($"Invalid token {characters.Current} in the rule {characters}");
                        return false;
                }
            }

            return true;
        }
#pragma warning restore CCN0004 // CCN6 (Higher than 10 may be too complex)
    }
}
