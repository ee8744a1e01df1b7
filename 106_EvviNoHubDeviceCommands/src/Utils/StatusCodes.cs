/*
 * Defines the fixed catalogue of command status codes as static readonly fields grouped into
 * nested classes by area. Each entry is built from an identifier of the form DCMD-nnnn, a dotted
 * lowercase key and a human-readable message. Being static readonly, each code is created once
 * when its nested class is first used, and every reference shares that instance. Groups take
 * separate number blocks: general codes at 0001 and 1000 to 1003, dispatcher codes at 11xx,
 * execution codes at 12xx and command-specific codes at 13xx.
 */
namespace EvviNo.Hub.DeviceCommands.Utils
{
    /// <summary>
    /// Centralized status codes for device command execution.
    /// </summary>
    public static class StatusCodes
    {
        /// <summary>
        /// Codes not tied to one stage; Unknown sits alone at 0001, apart from the 1000-and-up
        /// numbers used by every other entry.
        /// </summary>
        public static class GeneralStatusCodes
        {
            /// <summary>
            /// Identifiers and keys are hand-written literals and nothing in this class stops two
            /// fields from sharing one, so a new entry must pick an unused number and key.
            /// </summary>
            public static readonly StatusCodesUtils.CommandStatusCode Unknown = StatusCodesUtils.CommandStatusCode.Create("DCMD-0001", "cmd.unknown", "Unknown error.");
            public static readonly StatusCodesUtils.CommandStatusCode NoResultEmitted = StatusCodesUtils.CommandStatusCode.Create("DCMD-1000", "cmd.no.result", "No command result emitted.");
            /// <summary>
            /// Base validation (1001) and general validation (1002) have separate codes, so a
            /// result shows which stage rejected the command.
            /// </summary>
            public static readonly StatusCodesUtils.CommandStatusCode BaseValidationFailed = StatusCodesUtils.CommandStatusCode.Create("DCMD-1001", "cmd.validation.base.failed", "Base validation failed.");
            public static readonly StatusCodesUtils.CommandStatusCode ValidationFailed = StatusCodesUtils.CommandStatusCode.Create("DCMD-1002", "cmd.validation.failed", "Validation failed.");
            /// <summary>
            /// A success outcome kept in the same table as the failures, so holding a status code
            /// alone does not mean an error occurred.
            /// </summary>
            public static readonly StatusCodesUtils.CommandStatusCode ValidationSucceeded = StatusCodesUtils.CommandStatusCode.Create("DCMD-1003", "cmd.validation.succeeded", "Validation succeeded.");
        }

        /// <summary>
        /// Codes for failures before any handler runs: a null command context, or a handler that
        /// could not be obtained through DI or its factory.
        /// </summary>
        public static class DispatcherStatusCodes
        {
            public static readonly StatusCodesUtils.CommandStatusCode CommandContextNull = StatusCodesUtils.CommandStatusCode.Create("DCMD-1100", "cmd.ctx.null", "Command context null.");
            public static readonly StatusCodesUtils.CommandStatusCode HandlerResolutionFailed = StatusCodesUtils.CommandStatusCode.Create("DCMD-1101", "cmd.handler.resolution.failed", "Handler resolution failed (DI/factory).");
        }

        /// <summary>
        /// Received, Completed, Failed and PartiallyCompleted mirror the CommandState values of the
        /// same names, while Timedout and ExecutionException have no CommandState counterpart.
        /// </summary>
        public static class ExecutionStatusCodes
        {
            public static readonly StatusCodesUtils.CommandStatusCode ExecutionException = StatusCodesUtils.CommandStatusCode.Create("DCMD-1200", "cmd.execution.exception", "Unhandled command execution exception.");
            public static readonly StatusCodesUtils.CommandStatusCode CommandActionReceived = StatusCodesUtils.CommandStatusCode.Create("DCMD-1201", "cmd.action.received", "Command action received.");
            public static readonly StatusCodesUtils.CommandStatusCode CommandActionCompleted = StatusCodesUtils.CommandStatusCode.Create("DCMD-1202", "cmd.action.completed", "Command action completed successfully.");
            public static readonly StatusCodesUtils.CommandStatusCode CommandActionFailed = StatusCodesUtils.CommandStatusCode.Create("DCMD-1203", "cmd.action.failed", "Command action failed.");
            public static readonly StatusCodesUtils.CommandStatusCode CommandActionTimedout = StatusCodesUtils.CommandStatusCode.Create("DCMD-1204", "cmd.action.timedout", "Command action timed out.");
            public static readonly StatusCodesUtils.CommandStatusCode CommandActionPartiallyCompleted = StatusCodesUtils.CommandStatusCode.Create("DCMD-1205", "cmd.action.partially.completed", "Command action partially completed.");
        }

        #region Command Specific Status Code

        /// <summary>
        /// Command-specific blocks are spaced 20 apart within 13xx, with reboot at 1300, services
        /// at 1320 and notification at 1340, and a new code keeps this scheme only if it stays
        /// inside its command's block.
        /// </summary>
        public static class RebootStatusCodes
        {
            /// <summary>
            /// Separates a reboot that was not acted on (1300) from one that was accepted and
            /// scheduled (1301).
            /// </summary>
            public static readonly StatusCodesUtils.CommandStatusCode RebootIgnored = StatusCodesUtils.CommandStatusCode.Create("DCMD-1300", "cmd.reboot.ignored", "Reboot ignored.");
            public static readonly StatusCodesUtils.CommandStatusCode RebootScheduled = StatusCodesUtils.CommandStatusCode.Create("DCMD-1301", "cmd.reboot.scheduled", "Reboot scheduled successfully.");
        }

        /// <summary>
        /// Validation codes for ServicesCommand: 1320 for an invalid entry in ServiceNames and 1321
        /// for an Action that is not a defined ServiceActions value.
        /// </summary>
        public static class ServicesStatusCodes
        {
            public static readonly StatusCodesUtils.CommandStatusCode ServiceNameValidationFailed = StatusCodesUtils.CommandStatusCode.Create("DCMD-1320", "cmd.service.name.validation.failed", "Service Name is invalid.");
            public static readonly StatusCodesUtils.CommandStatusCode ServiceActionValidationFailed = StatusCodesUtils.CommandStatusCode.Create("DCMD-1321", "cmd.service.action.validation.failed", "Action is not defined.");
        }

        /// <summary>
        /// Validation codes for the Toast carried by NotificationCommand, with one code each for
        /// its header, text and buttons.
        /// </summary>
        public static class NotificationStatusCodes
        {
            public static readonly StatusCodesUtils.CommandStatusCode ToastHeaderValidationFailed = StatusCodesUtils.CommandStatusCode.Create("DCMD-1340", "cmd.toast.header.validation.failed", "Toast header is invalid.");
            public static readonly StatusCodesUtils.CommandStatusCode ToastTextValidationFailed = StatusCodesUtils.CommandStatusCode.Create("DCMD-1341", "cmd.toast.text.validation.failed", "Toast text validation failed.");
            public static readonly StatusCodesUtils.CommandStatusCode ToastButtonValidationFailed = StatusCodesUtils.CommandStatusCode.Create("DCMD-1342", "cmd.toast.button.validation.failed", "Toast has too many buttons.");

        }

        #endregion
    }
}
