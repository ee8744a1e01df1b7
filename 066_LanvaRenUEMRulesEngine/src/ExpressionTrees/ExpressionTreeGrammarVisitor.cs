/*
 * Turns an ANTLR parse tree from the V2 rules grammar into an ExpressionTree by overriding one
 * visit method per grammar rule. Identifier and literal rules return short-lived nodes that fill
 * in a single field: LeftIdentifier, RightEquatableLiteral, RightComparableLiteral,
 * RightStringLiteral or RightArrayLiteral. Operator rules visit their children, copy that one
 * field into a fresh node, and set the node's Type and Op. Logical rules instead keep whole child
 * subtrees. Subclasses only supply the node factory. A static helper class below holds generic
 * equality-based membership tests over arrays, plus a case-insensitive string variant.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

using Antlr4.Runtime;
using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Tree;

using LanvaRen.UEM.Primitives;
using LanvaRen.UEM.RulesEngine.Grammar.V2;

namespace LanvaRen.UEM.RulesEngine.ExpressionTrees
{
    /// <summary>
    /// Generic over the element type T and its sequence type TArray. Every node, including the
    /// short-lived ones built for leaf rules, comes from NewExpressionTreeNode, so a subclass
    /// decides the concrete node type for the whole tree.
    /// </summary>
    public abstract class ExpressionTreeGrammarVisitor<T, TArray> : RulesEngineGrammarV2BaseVisitor<ExpressionTree<T, TArray>>
        where TArray : System.Collections.Generic.IEnumerable<T>
    {
        /// <summary>
        /// Called once per visited rule, literals and identifiers included. A subclass must return
        /// a new node each time, because callers mutate the result straight away.
        /// </summary>
        protected abstract ExpressionTree<T, TArray> NewExpressionTreeNode();

        #region Comparison Rules
        /// <summary>
        /// Equality accepts any literal kind and stores it in RightEquatableLiteral, checking the
        /// equatable, comparable and string fields in that order. If the right side sets none of
        /// them, as VisitNullRule does, the node becomes a unary IsNull test. For example, `x =
        /// null` becomes UnaryIndent/IsNull on identifier x, and `x = 5` becomes
        /// BinaryIdentLiteral/Equals with 5.0.
        /// </summary>
        public override ExpressionTree<T, TArray> VisitEqualRule([NotNull] RulesEngineGrammarV2Parser.EqualRuleContext context)
        {
            ExpressionTree<T, TArray> node = NewExpressionTreeNode();
            node.Type = OperationType.BinaryIdentLiteral;
            node.Op = Operation.Equals;
            ExpressionTree<T, TArray> identifier = Visit(context.left);
            ExpressionTree<T, TArray> literal = Visit(context.right);
            node.LeftIdentifier = identifier.LeftIdentifier;
            if (literal.RightEquatableLiteral != null)
            {
                node.RightEquatableLiteral = literal.RightEquatableLiteral;
            }
            else if (literal.RightComparableLiteral != null)
            {
                node.RightEquatableLiteral = literal.RightComparableLiteral;
            }
            else if (literal.RightStringLiteral != null)
            {
                node.RightEquatableLiteral = literal.RightStringLiteral;
            }
            else
            {
                // Type and Op are overwritten here, but LeftIdentifier was already copied above,
                // so the unary node still knows which value to test.
                node.Type = OperationType.UnaryIndent;
                node.Op = Operation.IsNull;
                return node;
            }
            return node;
        }

        /// <summary>
        /// Mirrors VisitEqualRule, so `x != null` collapses to a unary NotNull test, while any
        /// other literal keeps the binary NotEquals form.
        /// </summary>
        public override ExpressionTree<T, TArray> VisitNotEqualRule([NotNull] RulesEngineGrammarV2Parser.NotEqualRuleContext context)
        {
            ExpressionTree<T, TArray> node = NewExpressionTreeNode();
            node.Type = OperationType.BinaryIdentLiteral;
            node.Op = Operation.NotEquals;
            ExpressionTree<T, TArray> identifier = Visit(context.left);
            ExpressionTree<T, TArray> literal = Visit(context.right);
            node.LeftIdentifier = identifier.LeftIdentifier;
            if (literal.RightEquatableLiteral != null)
            {
                node.RightEquatableLiteral = literal.RightEquatableLiteral;
            }
            else if (literal.RightComparableLiteral != null)
            {
                node.RightEquatableLiteral = literal.RightComparableLiteral;
            }
            else if (literal.RightStringLiteral != null)
            {
                node.RightEquatableLiteral = literal.RightStringLiteral;
            }
            else
            {
                node.Type = OperationType.UnaryIndent;
                node.Op = Operation.NotNull;
                return node;
            }
            return node;
        }

        /// <summary>
        /// Unlike equality, ordering rules carry over only RightComparableLiteral. Only number,
        /// timestamp, version and IPv4 literals fill that field, so any other right side leaves it
        /// null. The three rules below have the same shape.
        /// </summary>
        public override ExpressionTree<T, TArray> VisitLessThanRule([NotNull] RulesEngineGrammarV2Parser.LessThanRuleContext context)
        {
            ExpressionTree<T, TArray> node = NewExpressionTreeNode();
            node.Type = OperationType.BinaryIdentLiteral;
            node.Op = Operation.LessThan;
            ExpressionTree<T, TArray> identifier = Visit(context.left);
            ExpressionTree<T, TArray> literal = Visit(context.right);
            node.LeftIdentifier = identifier.LeftIdentifier;
            node.RightComparableLiteral = literal.RightComparableLiteral;
            return node;
        }

        public override ExpressionTree<T, TArray> VisitLessThanOrEqualRule([NotNull] RulesEngineGrammarV2Parser.LessThanOrEqualRuleContext context)
        {
            ExpressionTree<T, TArray> node = NewExpressionTreeNode();
            node.Type = OperationType.BinaryIdentLiteral;
            node.Op = Operation.LessThanOrEquals;
            ExpressionTree<T, TArray> identifier = Visit(context.left);
            ExpressionTree<T, TArray> literal = Visit(context.right);
            node.LeftIdentifier = identifier.LeftIdentifier;
            node.RightComparableLiteral = literal.RightComparableLiteral;
            return node;
        }

        public override ExpressionTree<T, TArray> VisitGreaterThanRule([NotNull] RulesEngineGrammarV2Parser.GreaterThanRuleContext context)
        {
            ExpressionTree<T, TArray> node = NewExpressionTreeNode();
            node.Type = OperationType.BinaryIdentLiteral;
            node.Op = Operation.GreaterThan;
            ExpressionTree<T, TArray> identifier = Visit(context.left);
            ExpressionTree<T, TArray> literal = Visit(context.right);
            node.LeftIdentifier = identifier.LeftIdentifier;
            node.RightComparableLiteral = literal.RightComparableLiteral;
            return node;
        }

        public override ExpressionTree<T, TArray> VisitGreaterThanOrEqual([NotNull] RulesEngineGrammarV2Parser.GreaterThanOrEqualContext context)
        {
            ExpressionTree<T, TArray> node = NewExpressionTreeNode();
            node.Type = OperationType.BinaryIdentLiteral;
            node.Op = Operation.GreaterThanOrEquals;
            ExpressionTree<T, TArray> identifier = Visit(context.left);
            ExpressionTree<T, TArray> literal = Visit(context.right);
            node.LeftIdentifier = identifier.LeftIdentifier;
            node.RightComparableLiteral = literal.RightComparableLiteral;
            return node;
        }
        #endregion

        #region Logical Rules
        /// <summary>
        /// The left and right sub-expressions are visited recursively and kept as complete
        /// subtrees, not flattened. Nesting therefore follows the parse tree's grouping.
        /// </summary>
        public override ExpressionTree<T, TArray> VisitAndAlsoRule([NotNull] RulesEngineGrammarV2Parser.AndAlsoRuleContext context)
        {
            ExpressionTree<T, TArray> node = NewExpressionTreeNode();
            node.Type = OperationType.BinaryExpressionExpression;
            node.Op = Operation.And;
            node.LeftExpr = Visit(context.left);
            node.RightExpr = Visit(context.right);
            return node;
        }

        /// <summary>
        /// Same shape as VisitAndAlsoRule; only Op differs.
        /// </summary>
        public override ExpressionTree<T, TArray> VisitOrElseRule([NotNull] RulesEngineGrammarV2Parser.OrElseRuleContext context)
        {
            ExpressionTree<T, TArray> node = NewExpressionTreeNode();
            node.Type = OperationType.BinaryExpressionExpression;
            node.Op = Operation.Or;
            node.LeftExpr = Visit(context.left);
            node.RightExpr = Visit(context.right);
            return node;
        }

        /// <summary>
        /// The left child contributes only its identifier text. The nested expression is stored
        /// whole in RightExpr, so its own identifiers stay unresolved within this node.
        /// </summary>
        public override ExpressionTree<T, TArray> VisitAnyRule([NotNull] RulesEngineGrammarV2Parser.AnyRuleContext context)
        {
            ExpressionTree<T, TArray> node = NewExpressionTreeNode();
            node.Type = OperationType.BinaryIdentExpression;
            node.Op = Operation.Any;
            ExpressionTree<T, TArray> identifier = Visit(context.left);
            ExpressionTree<T, TArray> exprtree = Visit(context.expression());
            node.LeftIdentifier = identifier.LeftIdentifier;
            node.RightExpr = exprtree;
            return node;
        }

        /// <summary>
        /// Same layout as VisitAnyRule, with Op set to All.
        /// </summary>
        public override ExpressionTree<T, TArray> VisitAllRule([NotNull] RulesEngineGrammarV2Parser.AllRuleContext context)
        {
            ExpressionTree<T, TArray> node = NewExpressionTreeNode();
            node.Type = OperationType.BinaryIdentExpression;
            node.Op = Operation.All;
            ExpressionTree<T, TArray> identifier = Visit(context.left);
            ExpressionTree<T, TArray> exprtree = Visit(context.expression());
            node.LeftIdentifier = identifier.LeftIdentifier;
            node.RightExpr = exprtree;
            return node;
        }
        #endregion

        #region String Rules
        /// <summary>
        /// The right side must yield RightStringLiteral, which is turned into an anchored Regex
        /// here once, when the tree is built. Evaluation then reuses the compiled pattern.
        /// </summary>
        public override ExpressionTree<T, TArray> VisitLikeRule([NotNull] RulesEngineGrammarV2Parser.LikeRuleContext context)
        {
            ExpressionTree<T, TArray> node = NewExpressionTreeNode();
            node.Type = OperationType.BinaryIdentLiteral;
            node.Op = Operation.Like;
            ExpressionTree<T, TArray> identifier = Visit(context.left);
            ExpressionTree<T, TArray> literal = Visit(context.right);
            node.LeftIdentifier = identifier.LeftIdentifier;
            node.RightLikeLiteral = CompileRegex(literal.RightStringLiteral);
            return node;
        }

        /// <summary>
        /// Same construction as VisitLikeRule; only Op differs.
        /// </summary>
        public override ExpressionTree<T, TArray> VisitNotLikeRule([NotNull] RulesEngineGrammarV2Parser.NotLikeRuleContext context)
        {
            ExpressionTree<T, TArray> node = NewExpressionTreeNode();
            node.Type = OperationType.BinaryIdentLiteral;
            node.Op = Operation.NotLike;
            ExpressionTree<T, TArray> identifier = Visit(context.left);
            ExpressionTree<T, TArray> literal = Visit(context.right);
            node.LeftIdentifier = identifier.LeftIdentifier;
            node.RightLikeLiteral = CompileRegex(literal.RightStringLiteral);
            return node;
        }
        #endregion

        #region Array Rules
        /// <summary>
        /// The right side is expected to be an array literal built by VisitArrayRule. Its typed
        /// array or sentinel is copied over unchanged. The three rules below differ only in Op.
        /// </summary>
        public override ExpressionTree<T, TArray> VisitIntersectsRule([NotNull] RulesEngineGrammarV2Parser.IntersectsRuleContext context)
        {
            ExpressionTree<T, TArray> node = NewExpressionTreeNode();
            node.Type = OperationType.BinaryIdentLiteral;
            node.Op = Operation.Intersects;
            ExpressionTree<T, TArray> identifier = Visit(context.left);
            ExpressionTree<T, TArray> literal = Visit(context.right);
            node.LeftIdentifier = identifier.LeftIdentifier;
            node.RightArrayLiteral = literal.RightArrayLiteral;
            return node;
        }

        public override ExpressionTree<T, TArray> VisitNotIntersectsRule([NotNull] RulesEngineGrammarV2Parser.NotIntersectsRuleContext context)
        {
            ExpressionTree<T, TArray> node = NewExpressionTreeNode();
            node.Type = OperationType.BinaryIdentLiteral;
            node.Op = Operation.NotIntersects;
            ExpressionTree<T, TArray> identifier = Visit(context.left);
            ExpressionTree<T, TArray> literal = Visit(context.right);
            node.LeftIdentifier = identifier.LeftIdentifier;
            node.RightArrayLiteral = literal.RightArrayLiteral;
            return node;
        }

        public override ExpressionTree<T, TArray> VisitInRule([NotNull] RulesEngineGrammarV2Parser.InRuleContext context)
        {
            ExpressionTree<T, TArray> node = NewExpressionTreeNode();
            node.Type = OperationType.BinaryIdentLiteral;
            node.Op = Operation.In;
            ExpressionTree<T, TArray> identifier = Visit(context.left);
            ExpressionTree<T, TArray> literal = Visit(context.right);
            node.LeftIdentifier = identifier.LeftIdentifier;
            node.RightArrayLiteral = literal.RightArrayLiteral;
            return node;
        }

        public override ExpressionTree<T, TArray> VisitNotInRule([NotNull] RulesEngineGrammarV2Parser.NotInRuleContext context)
        {
            ExpressionTree<T, TArray> node = NewExpressionTreeNode();
            node.Type = OperationType.BinaryIdentLiteral;
            node.Op = Operation.NotIn;
            ExpressionTree<T, TArray> identifier = Visit(context.left);
            ExpressionTree<T, TArray> literal = Visit(context.right);
            node.LeftIdentifier = identifier.LeftIdentifier;
            node.RightArrayLiteral = literal.RightArrayLiteral;
            return node;
        }

        public override ExpressionTree<T, TArray> VisitContainsRule([NotNull] RulesEngineGrammarV2Parser.ContainsRuleContext context)
        {
            ExpressionTree<T, TArray> node = NewExpressionTreeNode();
            node.Type = OperationType.BinaryIdentLiteral;
            node.Op = Operation.Contains;
            ExpressionTree<T, TArray> identifier = Visit(context.left);
            ExpressionTree<T, TArray> literal = Visit(context.right);
            node.LeftIdentifier = identifier.LeftIdentifier;
            node.RightArrayLiteral = literal.RightArrayLiteral;
            return node;
        }

        public override ExpressionTree<T, TArray> VisitNotContainsRule([NotNull] RulesEngineGrammarV2Parser.NotContainsRuleContext context)
        {
            ExpressionTree<T, TArray> node = NewExpressionTreeNode();
            node.Type = OperationType.BinaryIdentLiteral;
            node.Op = Operation.NotContains;
            ExpressionTree<T, TArray> identifier = Visit(context.left);
            ExpressionTree<T, TArray> literal = Visit(context.right);
            node.LeftIdentifier = identifier.LeftIdentifier;
            node.RightArrayLiteral = literal.RightArrayLiteral;
            return node;
        }
        #endregion

        #region Primary Expression Rules
        /// <summary>
        /// Top-level entry rule; it adds no node of its own and returns the tree of its single
        /// expression.
        /// </summary>
        public override ExpressionTree<T, TArray> VisitParseRules([NotNull] RulesEngineGrammarV2Parser.ParseRulesContext context)
        {
            return Visit(context.expression());
        }

        /// <summary>
        /// Unary negation stores its operand in LeftExpr, not RightExpr, matching the
        /// Not/UnaryExpression pairing.
        /// </summary>
        public override ExpressionTree<T, TArray> VisitNegationRule([NotNull] RulesEngineGrammarV2Parser.NegationRuleContext context)
        {
            ExpressionTree<T, TArray> node = NewExpressionTreeNode();
            node.Type = OperationType.UnaryExpression;
            node.Op = Operation.Not;
            node.LeftExpr = Visit(context.right);
            return node;
        }

        public override ExpressionTree<T, TArray> VisitNotNullRule([NotNull] RulesEngineGrammarV2Parser.NotNullRuleContext context)
        {
            // A single UnaryIndent Node can represent the IsNull rule
            ExpressionTree<T, TArray> node = NewExpressionTreeNode();
            node.Type = OperationType.UnaryIndent;
            node.Op = Operation.NotNull;
            // The identifier child is visited only to read its text. The result has the same shape
            // that VisitNotEqualRule builds for `x != null`.
            node.LeftIdentifier = Visit(context.identifier()).LeftIdentifier;
            return node;

        }

        /// <summary>
        /// Parentheses only steer the parser's grouping. No node is added and the inner tree is
        /// returned as-is.
        /// </summary>
        public override ExpressionTree<T, TArray> VisitParenthesisRule([NotNull] RulesEngineGrammarV2Parser.ParenthesisRuleContext context)
        {
            return Visit(context.expression());
        }

        public override ExpressionTree<T, TArray> VisitIdentifierRule([NotNull] RulesEngineGrammarV2Parser.IdentifierRuleContext context)
        {
            ExpressionTree<T, TArray> node = NewExpressionTreeNode();
            // The full token text is kept unsplit. Any path separators inside it are handled
            // later, for example by JsonElementAccessor.Access splitting on
            // ExpressionTree.AccessorSplitter.
            node.LeftIdentifier = context.GetText();
            return node;
        }

        /// <summary>
        /// Every element is visited as a literal, and the first element alone picks the array's
        /// element type. Later elements are cast to that type. One that set a different field
        /// becomes a null entry, while one with a different runtime type in the same field throws
        /// InvalidCastException.
        /// </summary>
        public override ExpressionTree<T, TArray> VisitArrayRule([NotNull] RulesEngineGrammarV2Parser.ArrayRuleContext context)
        {
            ExpressionTree<T, TArray> node = NewExpressionTreeNode();
            System.Collections.Generic.List<ExpressionTree<T, TArray>> exprTrees = context.literal()
                .Select(item => Visit(item))
                .ToList();

            // Empty brackets return the shared ArrayWithNothing sentinel before exprTrees[0] is
            // read.
            if (exprTrees.Count == 0)
            {
                node.RightArrayLiteral = ExpressionTree.ArrayWithNothing;
                return node;
            }
            #region Compile Typed Array
            // Look at first node to see which type of literal we're using
            ExpressionTree<T, TArray> firstNode = exprTrees[0];
            if(firstNode.RightEquatableLiteral != null)
            {
                System.Type type = firstNode.RightEquatableLiteral.GetType();
                if (type == typeof(bool))
                {
                    // Nullable element types let null entries sit in the typed array. For example,
                    // [true, null] gives a bool?[] holding true and null.
                    bool?[] boolArray = exprTrees.Select(item => (bool?)item.RightEquatableLiteral).ToArray<bool?>();
                    node.RightArrayLiteral = boolArray;

                    return node;
                } else if (type == typeof(System.Guid))
                {
                    System.Guid?[] guidArray = exprTrees.Select(item => (System.Guid?)item.RightEquatableLiteral).ToArray();
                    node.RightArrayLiteral = guidArray;

                    return node;
                } else
                {
                    // An equatable literal type other than bool or Guid has no typed array here
                    // and raises NotImplementedException naming the type.
                    throw new System.NotImplementedException(type.ToString());
                }
            } else if (firstNode.RightComparableLiteral != null)
            {
                System.Type type = firstNode.RightComparableLiteral.GetType();
                if (type == typeof(double))
                {
                    double?[] doubleArray = exprTrees.Select(item => (double?)item.RightComparableLiteral).ToArray();
                    node.RightArrayLiteral = doubleArray;

                    return node;
                } else if (type == typeof(UemVersion))
                {
                    UemVersion[] versionArray = exprTrees.Select(item => (UemVersion)item.RightComparableLiteral).ToArray();
                    node.RightArrayLiteral = versionArray;

                    return node;
                } else if (type == typeof(System.DateTimeOffset))
                {
                    System.DateTimeOffset?[] dateArray = exprTrees.Select(item => (System.DateTimeOffset?)item.RightComparableLiteral).ToArray();
                    node.RightArrayLiteral = dateArray;

                    return node;
                } else if (type == typeof(IpV4))
                {
                    IpV4[] ipArray = exprTrees.Select(item => (IpV4)item.RightComparableLiteral).ToArray();
                    node.RightArrayLiteral = ipArray;

                    return node;
                } else
                {
                    // A comparable type outside double, UemVersion, DateTimeOffset and IpV4 fails
                    // the same way.
                    throw new System.NotImplementedException(type.ToString());
                }
            } else if (firstNode.RightStringLiteral != null)
            {
                string[] stringArray = exprTrees.Select(item => item.RightStringLiteral).ToArray();
                node.RightArrayLiteral = stringArray;

                return node;
            }

            #endregion
            // Reached when the first element sets none of the three fields, as in [null, 1]. The
            // whole array is replaced by the ArrayWithNull sentinel and the remaining elements are
            // ignored.
            node.RightArrayLiteral = ExpressionTree.ArrayWithNull;
            return node;
        }

        public override ExpressionTree<T, TArray> VisitStringRule([NotNull] RulesEngineGrammarV2Parser.StringRuleContext context)
        {
            ExpressionTree<T, TArray> node = NewExpressionTreeNode();
            // The token's own quotes are removed, one at each end, so "'a'" becomes 'a'.
            var text = context.GetText();
            // No escape sequences inside the quotes are processed; the inner text is kept exactly
            // as written.
            node.RightStringLiteral = text.Substring(1, text.Length - 2);
            return node;
        }

        public override ExpressionTree<T, TArray> VisitIntegerRule([NotNull] RulesEngineGrammarV2Parser.IntegerRuleContext context)
        {
            ExpressionTree<T, TArray> node = NewExpressionTreeNode();
            // Integers are stored as double like decimals, so `5` becomes 5.0 and numeric arrays
            // built by VisitArrayRule are always double?[].
            node.RightComparableLiteral = double.Parse(context.GetText());
            return node;
        }

        public override ExpressionTree<T, TArray> VisitDecimalRule([NotNull] RulesEngineGrammarV2Parser.DecimalRuleContext context)
        {
            ExpressionTree<T, TArray> node = NewExpressionTreeNode();
            // Invariant culture makes '.' the decimal separator whatever the machine locale is, so
            // `2.5` always parses to 2.5.
            node.RightComparableLiteral = double.Parse(context.GetText(), System.Globalization.CultureInfo.InvariantCulture);
            return node;
        }

        public override ExpressionTree<T, TArray> VisitTimestampRule([NotNull] RulesEngineGrammarV2Parser.TimestampRuleContext context)
        {
            ExpressionTree<T, TArray> node = NewExpressionTreeNode();
            // Parsed with DateTimeOffset.Parse under the current culture. Text without an explicit
            // offset takes the local time zone's offset.
            node.RightComparableLiteral = System.DateTimeOffset.Parse(context.GetText());
            return node;
        }

        public override ExpressionTree<T, TArray> VisitUuidRule([NotNull] RulesEngineGrammarV2Parser.UuidRuleContext context)
        {
            ExpressionTree<T, TArray> node = NewExpressionTreeNode();
            // A Guid goes in the equatable field, so it works with equality and array rules but
            // yields nothing for ordering comparisons.
            node.RightEquatableLiteral = System.Guid.Parse(context.GetText());
            return node;
        }

        public override ExpressionTree<T, TArray> VisitVersionRule([NotNull] RulesEngineGrammarV2Parser.VersionRuleContext context)
        {
            ExpressionTree<T, TArray> node = NewExpressionTreeNode();
            // Versions are comparable, so they work with ordering rules and become UemVersion[]
            // arrays.
            node.RightComparableLiteral = UemVersion.Parse(context.GetText());
            return node;
        }

        public override ExpressionTree<T, TArray> VisitIpAddressV4Rule([NotNull] RulesEngineGrammarV2Parser.IpAddressV4RuleContext context)
        {
            ExpressionTree<T, TArray> node = NewExpressionTreeNode();
            // Backticks anywhere in the token are removed and surrounding whitespace trimmed
            // before IpV4 receives the text.
            node.RightComparableLiteral = new IpV4(context.GetText().Replace("`", string.Empty).Trim());
            return node;
        }

        public override ExpressionTree<T, TArray> VisitBooleanTrueRule([NotNull] RulesEngineGrammarV2Parser.BooleanTrueRuleContext context)
        {
            ExpressionTree<T, TArray> node = NewExpressionTreeNode();
            // Booleans use the equatable field, so they suit equality and array rules, not
            // ordering.
            node.RightEquatableLiteral = true;
            return node;
        }

        public override ExpressionTree<T, TArray> VisitBooleanFalseRule([NotNull] RulesEngineGrammarV2Parser.BooleanFalseRuleContext context)
        {
            ExpressionTree<T, TArray> node = NewExpressionTreeNode();
            node.RightEquatableLiteral = false;
            return node;
        }

        public override ExpressionTree<T, TArray> VisitNullRule([NotNull] RulesEngineGrammarV2Parser.NullRuleContext context)
        {
            ExpressionTree<T, TArray> node = NewExpressionTreeNode();
            // Leaving every literal field null is what routes `= null` into the IsNull form and
            // makes [null, …] produce ArrayWithNull.
            node.RightEquatableLiteral = null;
            return node;
        }
        #endregion

        /// <summary>
        /// Translates a LIKE pattern into a regex. Regex metacharacters are escaped first, then '_'
        /// becomes '.' and '%' becomes '.*', and the result is anchored with \A and \z so the whole
        /// value must match. For example, "v1.2%" becomes \Av1\.2.*\z. Matching is case-sensitive,
        /// Singleline lets '.' cross newlines, and both regexes use
        /// RulesEngineFactory.RegexMatchTimeout.
        /// </summary>
        private Regex CompileRegex(string literal)
        {
            return new Regex(
                "\\A" + new Regex(@"\.|\$|\^|\{|\[|\(|\||\)|\*|\+|\?|\\", RegexOptions.None, RulesEngineFactory.RegexMatchTimeout).Replace(literal, ch => "\\" + ch.ToString())
                .Replace('_', '.')
                .Replace("%", ".*") + "\\z",
                RegexOptions.Compiled | RegexOptions.Singleline, RulesEngineFactory.RegexMatchTimeout);
        }
    }

    /// <summary>
    /// Equality here is EqualityComparer&lt;T&gt;.Default, so it follows each type's own Equals.
    /// Only StringIn ignores case.
    /// </summary>
    internal static class ExpressionTypedOperations
    {
        /// <summary>
        /// Returns true on the first element the two arrays share, scanning every pair. It returns
        /// false if either array is empty.
        /// </summary>
        public static bool Intersects<T>(T[] param, T[] literal)
        {
            foreach (T literalItem in literal)
            {
                foreach (T paramItem in param)
                {
                    if (System.Collections.Generic.EqualityComparer<T>.Default.Equals(literalItem, paramItem))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// True only when every literal item appears somewhere in param. Duplicates in literal each
        /// need just one match, and an empty literal gives true. For example, param [1, 2] with
        /// literal [2, 2] gives true.
        /// </summary>
        public static bool Contains<T>(T[] param, T[] literal)
        {
            foreach (T literalItem in literal)
            {
                bool isPresent = false;
                foreach(T paramItem in param)
                {
                    if (System.Collections.Generic.EqualityComparer<T>.Default.Equals(literalItem, paramItem))
                    {
                        isPresent = true;
                        break;
                    }
                }
                if(isPresent == false)
                {
                    // if one of the items in literal
                    // isn't present in param, then
                    // return false early.
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Membership of one value in the literal array; an empty literal gives false.
        /// </summary>
        public static bool In<T>(T param, T[] literal)
        {
            foreach (T literalItem in literal)
            {
                if(System.Collections.Generic.EqualityComparer<T>.Default.Equals(literalItem, param))
                {
                    return true;
                }
            }
            return false;
        }

        public static bool StringIn(string param, string[] literal)
        {
            foreach (string literalItem in literal)
            {
                // Ordinal and case-insensitive, so "ABC" matches "abc", and a null param matches a
                // null entry.
                if (string.Equals(literalItem, param, System.StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
