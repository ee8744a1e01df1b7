/*
 * Lists workflow step states. Values are implicit, so Unknown is 0 and the default, and inserting
 * or reordering members renumbers every later one.
 */
namespace EvviNo.IntelligentHub.Storage.Contract.Enums
{
	public enum WorkflowEngineStepStatus
	{
		Unknown,
		ConditionNotMet,
		NotEvaluated,
		InProgress,
		Completed,
		Failed,
		Blocked,
		WaitingForEvent,
		WaitingForSchedule,
		WaitingToBeRetried,
		WaitingForTimeWindow,
		VersionConflictResolved,
		CompletedWithException,
		ConditionEvaluationFailed,
		ConditionEvaluationBlocked,
		RemovalFailed,
		BlockRemovalFailed
	}
}
