/*
 * Navigates a context value of type T by path, and tests it for array or null.
 */
using System.Collections.Generic;

namespace LanvaRen.UEM.RulesEngine.ExpressionTrees
{
    public interface IAccessor<T, TArray> where TArray : IEnumerable<T>
    {
        T Access(T ctx, string path);
        TArray AsArray(T ctx);
        bool IsArray(T ctx);
        bool IsNull(T ctx);
    }
}
