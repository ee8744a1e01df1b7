/*
 * Native layout of a client API call result, marshalled with no padding (Pack = 1), so field order
 * and sizes must match the native struct exactly. Text fields are inline fixed-size character
 * buffers of 64 and 1024, ResultBoolean occupies one byte, and the array results arrive as native
 * pointers, each paired with an element count.
 */
using System.Runtime.InteropServices;
using EvviNo.Hub.SfdAgent.Interop.Windows;

namespace EvviNo.Hub.SfdAgent.Downloader.Adaptiva
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct UnsafeExecutionResult
    {
        // SessionId[64] not used by API
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string SessionId;

        public int ExecutionStatus;
        public int FailureCode;

        //*********************************************************
        // "modern" API data as of API Version 1.2.0.3+
        //*********************************************************

        //Failure reason if execution status say the execution has failed
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string FailureReason;

        //scalar result types
        [MarshalAs(UnmanagedType.I1)]
        public bool ResultBoolean;

        /// <summary>
        /// Pointer to the result text, with its length in ResultTextLength.
        /// </summary>
        public nint ResultText;
        public int ResultTextLength;
        public long ResultWholeNumber;
        public double ResultFractionalNumber;
        public long ResultDateTime;
        public SystemTime ResultSystemDateTime;

        //vectored result types
        public nint ResultArrayOfBoolean;
        public int ResultArrayOfBooleanCount;
        public nint ResultArrayOfText;
        public int ResultArrayOfTextCount;
        public nint ResultArrayOfWholeNumbers;
        public int ResultArrayOfWholeNumbersCount;
        public nint ResultArrayOfFractionalNumbers;
        public int ResultArrayOfFractionalNumbersCount;
        public nint ResultArrayOfDateTime;
        public nint ResultArrayOfSystemDateTime;
        /// <summary>
        /// This is the only count field after the two date-time array pointers.
        /// </summary>
        public int ResultArrayOfDateTimeCount;
    }
}
