/*
 * Contract with one method that subscribes to workflow feedback from DSM.
 */
namespace EvviNo.Hub.Win32Agent.Workflow.StepExecutors
{
    public interface IWorkflowFeedbackFromDsmAsyncObserver
    {
        void Subscribe();
    }
}
