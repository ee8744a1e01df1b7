/*
 * Carries the exception passed to TelemetryBuilder.OnError subscribers.
 */
using System;

namespace LanvaRen.UEM.Telemetry
{
	public class ErrorEventArgs : EventArgs
	{
		public ErrorEventArgs(Exception exception)
		{
			this.Exception = exception;
		}

		public Exception Exception { get; }
	}
}
