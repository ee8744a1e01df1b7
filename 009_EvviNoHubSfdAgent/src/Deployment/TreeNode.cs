/*
 * A node of a binary rule tree. Type tells the evaluator how to read the node, Value holds a
 * leaf's payload, and Left and Right hold operands. GetValues exposes Value as an enumerable.
 * GetValue<T> converts it with CastTo and turns conversion exceptions into a logged false, and
 * GetValue() returns it as a string through SafeCast.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Diagnostics;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    public class TreeNode
    {
        #region Instance

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>The type.</value>
        public TokenAndNodeType Type { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        public object Value { get; set; }

        /// <summary>
        /// Gets or sets the node.
        /// </summary>
        /// <value>The node.</value>
        public TreeNode Left { get; set; }

        /// <summary>
        /// Gets or sets the node.
        /// </summary>
        /// <value>The node.</value>
        public TreeNode Right { get; set; }

        public bool GetValues<T>(out IEnumerable<T> values)
        {
            // A string Value is itself IEnumerable, so it also passes this check.
            if (this.Value is IEnumerable enumerableValues)
            {
                // Cast is deferred, so an item of the wrong type throws later during enumeration,
                // not here.
                values = enumerableValues.Cast<T>();
                return true;
            }

            values = null;
            return false;
        }

        public bool GetValues(out IEnumerable values)
        {
            if (this.Value is IEnumerable enumerableValues)
            {
                values = enumerableValues;
                return true;
            }

            values = null;
            return false;
        }

        public bool GetValue<T>(out T value)
        {
            try
            {
                // On any exception, value is reset to default(T) and the method returns false.
                value = this.Value.CastTo<T>();
                return true;
            }
            catch (Exception ex)
            {
                value = default(T);
                Logger.TraceSource.Error(ex);
                return false;
            }
        }

        public string GetValue()
        {
            return this.Value.SafeCast<string>();
        }

        #endregion
    }
}
