/*
 * Sorts an HTTP status code into one of four classes by its hundreds digit.
 */
using System.Diagnostics.CodeAnalysis;
using System.Net;

namespace LanvaRen.UEM.DesiredStateManagement.Client
{
    public enum HttpStatusCodeCategory
    {
        Success,
        Redirection,
        ClientErrors,
        ServerErrors
    }

    [ExcludeFromCodeCoverage]
    public static class HttpStatusCodeExtensions
    {
        /// <summary>
        /// Integer division keeps the hundreds digit: 404 / 100 = 4 gives ClientErrors. Codes below
        /// 200 or from 600 up, such as 101, throw InvalidOperationException.
        /// </summary>
        public static HttpStatusCodeCategory Category(this HttpStatusCode code)
        {
            int hundreds = (int)code / 100;
            switch (hundreds)
            {
                case 2:
                    return HttpStatusCodeCategory.Success;
                case 3:
                    return HttpStatusCodeCategory.Redirection;
                case 4:
                    return HttpStatusCodeCategory.ClientErrors;
                case 5:
                    return HttpStatusCodeCategory.ServerErrors;
                default:
                    throw new System.InvalidOperationException($"unknown httpstatuscode {code}");
            }
        }
    }
}
