/*
 * Receives execution-plan events and forwards them to the notification center, except for wait
 * requests. A DeploymentManagerWait event goes through CanWait instead. CanWait refuses the wait,
 * records the requested time and signals the stopped handle, which wakes a thread blocked on the
 * handle from GetStoppedWaitHandle.
 */
namespace EvviNo.Hub.SfdAgent.Deployment
{
  using System;
  using System.Threading;
  using System.Threading.Tasks;

  using EvviNo.Hub.SfdAgent.Common;
  using EvviNo.Hub.SfdAgent.Diagnostics;
  using EvviNo.Hub.SfdAgent.LORDADEX;

  public class DeploymentEventSink : IDeploymentManagerEvents, IDisposable
  {
    private readonly EventWaitHandle stoppedWaitHandle;

    private readonly WS1NotificationCenter wS1NotificationCenter;

    public DeploymentEventSink( WS1NotificationCenter wS1NotificationCenter )
    {
      this.wS1NotificationCenter = wS1NotificationCenter;
      // Stays -1 until CanWait stores a requested wait; the wait-event path in OnEventAsync itself
      // passes -1.
      this.WaitTime              = -1;
      // Auto-reset, so each Set releases one waiter and the handle then returns to unsignalled.
      this.stoppedWaitHandle     = new AutoResetEvent( false );
    }

    ~DeploymentEventSink()
    {
      this.Dispose( false );
    }

    public bool IsDisposed { get; private set; }

    public int WaitTime { get; set; }

    public async Task OnEventAsync( OperationContext context, ExecutionPlanEventId eventId, Guid dmId, uint stateCode )
    {
      if( eventId == ExecutionPlanEventId.DeploymentManagerWait )
      {
        Logger.TraceSource.Warning( $"ExecutionPlanEventId: {eventId}" );
        this.CanWait( context, eventId, -1 );
        return;
      }

      // The bool returned by the notification is discarded.
      await this.NotifyWs1EventAsync( context, eventId, dmId, stateCode ).SuppressContextFlow();
    }

    public bool CanWait( OperationContext context, ExecutionPlanEventId eventId, int waitMs )
    {
      Logger.TraceSource.Information(
        $"DM asking if it can sleep for {waitMs}ms on event {eventId}, telling it no!" );
      this.WaitTime = waitMs;
      this.stoppedWaitHandle.Set();
      // Always declines; the request shows only through WaitTime and the signalled handle.
      return false;
    }

    public EventWaitHandle GetStoppedWaitHandle()
    {
      return this.stoppedWaitHandle;
    }

    public void Dispose()
    {
      this.Dispose( true );
      GC.SuppressFinalize( this );
    }

    protected virtual Task<bool> NotifyWs1EventAsync(
      OperationContext context,
      ExecutionPlanEventId eventId,
      Guid dmId,
      uint stateCode )
    {
      return this.wS1NotificationCenter.NotifyWs1EventAsync( context, eventId, dmId, stateCode );
    }

    protected virtual void Dispose( bool disposing )
    {
      if( !this.IsDisposed )
      {
        // Only an explicit Dispose releases the handle; the finalizer path just marks the sink
        // disposed, and IsDisposed makes repeat calls do nothing.
        if( disposing )
        {
          this.stoppedWaitHandle?.Dispose( );
        }

        this.IsDisposed = true;
      }
    }
  }
}
