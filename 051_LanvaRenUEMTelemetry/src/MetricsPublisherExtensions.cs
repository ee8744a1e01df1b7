/*
 * Wraps a synchronous or asynchronous call in an operation metric. Each overload first creates the
 * operation, which starts its latency timer, then runs the delegate and completes the operation as
 * successful or failed before returning or rethrowing. Success comes either from whether the
 * delegate throws or, in the later overloads, from a caller-supplied check of the result or from
 * tags derived from a chosen exception type. Exceptions are rethrown after the failure is
 * recorded, never swallowed.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace LanvaRen.UEM.Telemetry
{
	public static class MetricsPublisherExtensions
	{
		public static void Measure(this IMetricsPublisher metricsPublisher, Action action, string name, double sampleRate = 1, string tags = null)
		{
			// The operation is created outside the try, so if CreateNewOperationMetric fails, that
			// exception propagates and the action never runs.
			var operation = metricsPublisher.CreateNewOperationMetric(name, sampleRate, tags);
			try
			{
				action.Invoke();
				// If Complete(true) itself throws, the catch calls Complete(false). That call
				// returns at once because the operation is already marked completed, and the
				// exception is then rethrown.
				operation.Complete(true);
			}
			catch
			{
				operation.Complete(false);
				// A bare throw keeps the original stack trace.
				throw;
			}
		}

		public static void Measure<TInput>(this IMetricsPublisher metricsPublisher, Action<TInput> action, TInput input, string name, double sampleRate = 1, string tags = null)
		{
			var operation = metricsPublisher.CreateNewOperationMetric(name, sampleRate, tags);
			try
			{
				action.Invoke(input);
				operation.Complete(true);
			}
			catch
			{
				operation.Complete(false);
				throw;
			}
		}

		public static TOutput Measure<TOutput>(this IMetricsPublisher metricsPublisher, Func<TOutput> func, string name, double sampleRate = 1, string tags = null)
		{
			var operation = metricsPublisher.CreateNewOperationMetric(name, sampleRate, tags);
			try
			{
				var result = func.Invoke();
				operation.Complete(true);
				return result;
			}
			catch
			{
				operation.Complete(false);
				throw;
			}
		}

		public static TOutput Measure<TInput, TOutput>(this IMetricsPublisher metricsPublisher, Func<TInput, TOutput> func, TInput input, string name, double sampleRate = 1, string tags = null)
		{
			var operation = metricsPublisher.CreateNewOperationMetric(name, sampleRate, tags);
			try
			{
				var result = func.Invoke(input);
				operation.Complete(true);
				return result;
			}
			catch
			{
				operation.Complete(false);
				throw;
			}
		}

		public static async Task MeasureAsync(this IMetricsPublisher metricsPublisher, Func<Task> action, string name, double sampleRate = 1, string tags = null)
		{
			var operation = metricsPublisher.CreateNewOperationMetric(name, sampleRate, tags);
			try
			{
				// The timer spans the whole awaited task, not just the synchronous start of the
				// delegate.
				await action.Invoke();
				operation.Complete(true);
			}
			catch
			{
				operation.Complete(false);
				throw;
			}
		}

		public static async Task MeasureAsync<TInput>(this IMetricsPublisher metricsPublisher, Func<TInput, Task> action, TInput input, string name, double sampleRate = 1, string tags = null)
		{
			var operation = metricsPublisher.CreateNewOperationMetric(name, sampleRate, tags);
			try
			{
				await action.Invoke(input);
				operation.Complete(true);
			}
			catch
			{
				operation.Complete(false);
				throw;
			}
		}

		public static async Task<TOutput> MeasureAsync<TOutput>(this IMetricsPublisher metricsPublisher, Func<Task<TOutput>> func, string name, double sampleRate = 1, string tags = null)
		{
			var operation = metricsPublisher.CreateNewOperationMetric(name, sampleRate, tags);
			try
			{
				var result = await func.Invoke();
				operation.Complete(true);
				return result;
			}
			catch
			{
				operation.Complete(false);
				throw;
			}
		}

		public static async Task<TOutput> MeasureAsync<TInput, TOutput>(this IMetricsPublisher metricsPublisher, Func<TInput, Task<TOutput>> func, TInput input, string name, double sampleRate = 1, string tags = null)
		{
			var operation = metricsPublisher.CreateNewOperationMetric(name, sampleRate, tags);
			try
			{
				var result = await func.Invoke(input);
				operation.Complete(true);
				return result;
			}
			catch
			{
				operation.Complete(false);
				throw;
			}
		}

		public static async Task<TResult> MeasureAsync<TResult>(
			this IMetricsPublisher metricsPublisher,
			Func<CancellationToken, Task<TResult>> func,
			Func<TResult, bool> isFailureFunc,
			string name,
			double sampleRate = 1,
			string tags = null,
			CancellationToken cancellationToken = default)
		{
			var operation = metricsPublisher.CreateNewOperationMetric(name, sampleRate, tags);
			try
			{
				// ConfigureAwait(false) lets the continuation, and so Complete, run without going
				// back to a captured synchronization context.
				var result = await func.Invoke(cancellationToken).ConfigureAwait(false);
				// isFailureFunc runs before Complete, so if it throws, the catch records a
				// failure. A result that the check flags as failed is still returned to the
				// caller; only the metric is marked failed.
				operation.Complete(!isFailureFunc(result));
				return result;
			}
			catch
			{
				operation.Complete(false);
				throw;
			}
		}

		public static async Task<TResult> MeasureAsync<TResult>(
			this IMetricsPublisher metricsPublisher,
			Func<CancellationToken, Task<TResult>> func,
			Func<TResult, (bool isFailure, string additionalTags)> failureFunc,
			string name,
			double sampleRate = 1,
			string tags = null,
			CancellationToken cancellationToken = default)
		{
			var operation = metricsPublisher.CreateNewOperationMetric(name, sampleRate, tags);
			try
			{
				var result = await func.Invoke(cancellationToken).ConfigureAwait(false);
				// additionalTags are attached only when isFailure is true and are ignored on
				// success.
				var (isFailure, additionalTags) = failureFunc(result);
				if (isFailure)
				{
					operation.Complete(false, additionalTags);
				}
				else
				{
					operation.Complete(true);
				}

				return result;
			}
			catch
			{
				operation.Complete(false);
				throw;
			}
		}

		public static async Task MeasureAsync<TException>(
			this IMetricsPublisher metricsPublisher,
			Func<CancellationToken, Task> func,
			Func<TException, string> exTagsFunc,
			string name,
			double sampleRate = 1,
			string tags = null,
			CancellationToken cancellationToken = default) where TException : Exception
		{
			var operation = metricsPublisher.CreateNewOperationMetric(name, sampleRate, tags);
			try
			{
				await func.Invoke(cancellationToken).ConfigureAwait(false);
				operation.Complete(true);
			}
			catch (TException ex)
			{
				// Exceptions of type TException, or derived from it, land here, and exTagsFunc
				// picks extra failure tags such as "reason:timeout". This clause must stay ahead
				// of the bare catch, which handles every other exception.
				operation.Complete(false, exTagsFunc(ex));
				throw;
			}
			catch
			{
				operation.Complete(false);
				throw;
			}
		}

		public static async Task<TResult> MeasureAsync<TResult, TException>(
			this IMetricsPublisher metricsPublisher,
			Func<CancellationToken, Task<TResult>> func,
			Func<TException, string> exTagsFunc,
			string name,
			double sampleRate = 1,
			string tags = null,
			CancellationToken cancellationToken = default) where TException : Exception
		{
			var operation = metricsPublisher.CreateNewOperationMetric(name, sampleRate, tags);
			try
			{
				var result = await func.Invoke(cancellationToken).ConfigureAwait(false);
				operation.Complete(true);
				return result;
			}
			catch (TException ex)
			{
				// Same rule as above: a TException gets the tags from exTagsFunc, and anything
				// else falls to the bare catch with no extra tags.
				operation.Complete(false, exTagsFunc(ex));
				throw;
			}
			catch
			{
				operation.Complete(false);
				throw;
			}
		}
	}
}
