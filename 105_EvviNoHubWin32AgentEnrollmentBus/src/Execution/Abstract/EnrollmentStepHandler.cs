/*
 * Base for enrollment step handlers that form a chain, where each handler builds its successor.
 * The handlers here send the server's reply to PrepareNextStepAsync. That method deserializes the
 * reply, records the next step type, session id and response in the shared ServerStepData, gets
 * the matching handler from the step factory, gives it the same ServerStepData, EnrollmentContext
 * and input handler, and stores it in NextStepHandler. PublishStepStatus reports outcomes to the
 * enrollment status manager. Both base methods catch exceptions instead of letting them escape.
 */
using System;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Utilities.EnrollmentStatusManager;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Common.Enums;
using EvviNo.Hub.Win32Agent.Common.Const;
using EvviNo.Hub.Win32Agent.Common.Error;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.Win32Agent.Common.Serializer;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.Enrollment.Business.DataFeeder.Abstract;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.ServerData;
using EvviNo.Hub.Win32Agent.Enrollment.Business.ResponseModels;
using EnrollmentResponse = EvviNo.Hub.Win32Agent.Enrollment.Business.ResponseModels.EnrollmentResponse;

namespace EvviNo.Hub.Win32Agent.Enrollment.Business.Execution.Abstract
{
	public abstract class EnrollmentStepHandler : IHandleEnrollmentStep
	{
		private readonly ILogger<EnrollmentStepHandler> logger;

		protected EnrollmentStepHandler(ILogger<EnrollmentStepHandler> logger,
			ISerializer serializer,
			IEnrollmentStepFactory enrollmentStepFactory, IEnrollmentStatusManager enrollmentStatusManager)
		{
			Enforce.NotNull(serializer, nameof(serializer));
			Enforce.NotNull(enrollmentStepFactory, nameof(enrollmentStepFactory));
			Enforce.NotNull(enrollmentStatusManager, nameof(enrollmentStatusManager));
			Enforce.NotNull(logger, nameof(logger));

			this.logger = logger;
			Serializer = serializer;
			EnrollmentStepFactory = enrollmentStepFactory;
			EnrollmentStatusManager = enrollmentStatusManager;
		}

		/// <summary>
		/// The constructor does not assign these public properties, so they must be set before
		/// Execute or PrepareNextStepAsync reads them. PrepareNextStepAsync fills them in on the
		/// successor.
		/// </summary>
		public EnrollmentContext EnrollmentContext { get; set; }
		public IHandleEnrollmentInput EnrollmentInputHandler { get; set; }
		public bool IsLastStep { get; set; }
		public IHandleEnrollmentStep NextStepHandler { get; set; }
		public ServerStepData ServerStepData { get; set; }
		protected IEnrollmentStatusManager EnrollmentStatusManager { get; private set; }
		protected IEnrollmentStepFactory EnrollmentStepFactory { get; private set; }
		protected ISerializer Serializer { get; private set; }

		public abstract Task<Result> Execute();

		/// <summary>
		/// Processes step response and prepares next step
		/// </summary>
		/// <param name="stepResponse">server step response</param>
		/// <returns>result of the step execution</returns>
		public virtual Task<Result> PrepareNextStepAsync(string stepResponse)
		{
			var stepName = "PrepareNextStep";
			try
			{
				//Get the response object types
				var enrollmentResponse = this.Serializer.Deserialize<EnrollmentResponse>(stepResponse);
				// A null deserialization result throws here, and the catch below turns it into a
				// failed Result.
				Enforce.NotNull(enrollmentResponse, nameof(EnrollmentResponse));

				// A non-success status stops the chain only for LocalPersistentProvisioning. Every
				// other enrollment type goes on to read the next step whatever the status is.
				if (enrollmentResponse.Status.Code != EnrollmentStepStatus.Success
				    && EnrollmentContext.EnrollmentType == WindowsDeviceEnrollmentType.LocalPersistentProvisioning)
				{
					HubErrorResponse errorResponse =
						HubErrorResponse.Create(ErrorCode.ErrorResponseInStagedFlow.GetVal(),
							string.Format(ErrorCode.ErrorResponseInStagedFlow.GetFriendlyErrMsg(),
								enrollmentResponse?.Status.Code, enrollmentResponse?.Status.Notification), stepName);
					this.logger.LogError("Enrollment Step Handler: {Error}", errorResponse.ToString());
					return Task.FromResult<Result>(Result.Fail(errorResponse));
				}

				var stepType = enrollmentResponse.NextStep.Type;
				var sessionId = enrollmentResponse.Header.SessionId;

				// ServerStepData is updated in place and the same object goes to the next handler,
				// so the server URL, group id and other values set earlier carry forward.
				ServerStepData.StepName = stepType.GetName();
				ServerStepData.SessionId = sessionId;
				ServerStepData.ServerResponse = enrollmentResponse;

				var enrollmentStepHandler = EnrollmentStepFactory.GetEnrollmentStepHandler(stepType);
				enrollmentStepHandler.ServerStepData = ServerStepData;
				enrollmentStepHandler.EnrollmentContext = EnrollmentContext;
				enrollmentStepHandler.EnrollmentInputHandler = EnrollmentInputHandler;

				this.NextStepHandler = enrollmentStepHandler;
				return Task.FromResult(Result.Ok());
			}
			catch (Exception ex)
			{
				// Any exception, including one caused by a response that lacks a next step or
				// header, is returned as a failed Result instead of propagating.
				return Task.FromResult<Result>(LogErrorInformation(stepName, ex));
			}
		}

		/// <summary>
		/// Publishes the provisioning status of the step
		/// </summary>
		/// <param name="result">result of the step execution</param>
		public virtual void PublishStepStatus(Result result)
		{
			try
			{
				// When a next step is known, success marks that step type, cast to an integer, as
				// in progress. Without one, success publishes nothing.
				if (ServerStepData?.ServerResponse?.NextStep != null)
				{
					int processStep = (int)ServerStepData.ServerResponse.NextStep.Type;
					if (result.IsSuccess)
					{
						EnrollmentStatusManager.UpdateEnrollmentStatus(processStep, string.Empty,
							EnrollmentState.InProgress);
						return;
					}
				}

				if (result.IsSuccess)
				{
					return;
				}

				// A failure publishes its error message in the Error state, with no step number.
				var errorResponse = result.Error as HubErrorResponse;
				EnrollmentStatusManager.UpdateEnrollmentStatus(null, errorResponse.ErrorMessage,
					EnrollmentState.Error);
			}
			catch (Exception ex)
			{
				// Publishing is best effort: exceptions are logged and not rethrown, so status
				// reporting cannot fail a step.
				this.logger.LogError(ex, "Failed to publish step status");
			}
		}

		protected Result<HubErrorResponse> LogErrorInformation(string stepName, Exception ex)
		{
			var errorResponse = HubErrorResponse.Wrap(ex, stepName);
			this.logger.LogError(ex, "Error: {Error}", errorResponse.ToString());
			return Result.Fail(errorResponse);
		}
	}
}
