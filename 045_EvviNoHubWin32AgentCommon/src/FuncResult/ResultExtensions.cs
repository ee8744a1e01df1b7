using System;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Common.FuncResult
{
    public static class ResultExtensions
    {
        /// <summary>Runs the action when the result is a success; hands the result on.</summary>
        public static Result OnSuccess(this Result result, Action action)
        {
            if (result.IsSuccess)
            {
                action();
            }

            return result;
        }

        /// <summary>Runs the action when the result is a failure; hands the result on.</summary>
        public static async Task<Result> OnFailureAsync(this Result result, Func<Task> action)
        {
            if (result.IsFailure)
            {
                await action().ConfigureAwait(false);
            }

            return result;
        }
    }
}
