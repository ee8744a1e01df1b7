/*
 * Defines workflow reporting models: StatusInfo for step details, plus one sample for a workflow's
 * status and one for a single step's status. Each sample builds its hash text from its sample
 * type, its identifier and its status time only, and each has a singleton validator for its
 * required identifiers and text fields. The workflow sample keeps status details as a plain
 * dictionary, while the step sample uses StatusInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json.Serialization;
using LanvaRen.UEM.Extensions.Json;
using FluentValidation;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.Workflow
{
	[Serializable]
	public sealed class StatusInfo
	{
		/// <summary>
		/// Code is read and written with System.Text.Json through the custom
		/// NumberConverter&lt;int&gt;.
		/// </summary>
		[JsonConverter(typeof(NumberConverter<int>))]
		public int Code { get; set; }

		public string ExecutionId { get; set; }

		public string Message { get; set; }

		public Dictionary<string, string> Data { get; set; }
	}

	[Serializable]
	public class WorkflowStatusMessageSample : InterrogatorTypedSample
	{
        public override SampleTypes SampleType => SampleTypes.WorkflowStatus;

		public Guid WorkflowUuid { get; set; }

		public string Version { get; set; }

		public string Status { get; set; }

		public DateTime StatusUpdatedOn { get; set; }

		public string Operation { get; set; }

		public Dictionary<string, string> StatusInfo { get; set; }
		
		public DateTime ReportedAt { get; set; }
		
		public string Name { get; set; }
		
		public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
		{
			// Only the type, WorkflowUuid and StatusUpdatedOn go into the text, so two messages
			// that differ only in Status or Message give the same result. The Guid and DateTime
			// are appended through ToString, so the date text follows the current culture.
			stringBuilder.Append(SampleType);
			stringBuilder.Append(WorkflowUuid);
			stringBuilder.Append(StatusUpdatedOn);
			return stringBuilder.ToString();
		}
		
		internal sealed class Validator : AbstractValidator<WorkflowStatusMessageSample>
		{
			/// <summary>
			/// Singleton instance of the validator for initial use.
			/// </summary>
			internal static Validator Instance { get; } = new Validator();

			/// <summary>
			/// Initializes a new instance of the <see cref="Validator"/> class.
			/// </summary>
			private Validator()
			{
				// NotEmpty on a Guid rejects Guid.Empty; Name and Operation have no rules.
				RuleFor(s => s.WorkflowUuid)
					.NotEmpty()
					.WithName(nameof(WorkflowUuid));

				RuleFor(s => s.Version)
					.NotNull()
					.NotEmpty()
					.WithName(nameof(Version));

				RuleFor(s => s.Status)
					.NotNull()
					.NotEmpty()
					.WithName(nameof(Status));
			}
		}
	}

	[Serializable]
	public class WorkflowStepStatusMessageSample : InterrogatorTypedSample
	{
		public override SampleTypes SampleType => SampleTypes.WorkflowStepStatus;

		public Guid Uuid { get; set; }

		public Guid WorkflowUuid { get; set; }

		public string WorkflowVersion { get; set; }

		public string StepName { get; set; }

		public string Status { get; set; }

		public string Reason { get; set; }

		public DateTime StatusUpdatedOn { get; set; }

		public StatusInfo StatusInfo { get; set; }

		public string NextStep { get; set; }
		
		public DateTime ReportedAt { get; set; }
		
		public string Operation { get; set; }
		
		public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
		{
			// Uses the step's own Uuid rather than WorkflowUuid, so different steps of one
			// workflow give different text.
			stringBuilder.Append(SampleType);
			stringBuilder.Append(Uuid);
			stringBuilder.Append(StatusUpdatedOn);
			return stringBuilder.ToString();
		}
		
		internal sealed class Validator : AbstractValidator<WorkflowStepStatusMessageSample>
		{
			/// <summary>
			/// Singleton instance of the validator for initial use.
			/// </summary>
			internal static Validator Instance { get; } = new Validator();

			/// <summary>
			/// Initializes a new instance of the <see cref="Validator"/> class.
			/// </summary>
			private Validator()
			{
				RuleFor(s => s.Uuid)
					.NotEmpty()
					.WithName(nameof(Uuid));

				RuleFor(s => s.WorkflowUuid)
					.NotEmpty()
					.WithName(nameof(WorkflowUuid));

				RuleFor(s => s.StepName)
					.NotNull()
					.NotEmpty()
					.WithName(nameof(StepName));

				RuleFor(s => s.Status)
					.NotNull()
					.NotEmpty()
					.WithName(nameof(Status));
			}
		}
	}
}
