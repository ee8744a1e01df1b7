namespace EvviNo.Hub.Win32Agent.Common.Util
{
    public static class EnforceExtensions
    {
        /// <summary>Enforces that the value is not null (see <see cref="Enforce.NotNull{T}(T, string)"/>).</summary>
        public static void NotNull<T>(this T value, string paramName)
        {
            Enforce.NotNull(value, paramName);
        }
    }
}
