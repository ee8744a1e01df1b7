/*
 * Turns a native execution result, reached through a SafeExecutionResultHandle, into a managed
 * object that holds status, failure details, one scalar result of each kind and one array of each
 * kind. Deserialize first reads the fixed native structure at the handle's address. It then sets
 * the handle's byte length from that structure's element counts, copies the scalars, and walks
 * each native array by its count. The indexed getters give bounds-checked access to three of the
 * arrays, logging and returning a default instead of throwing when the index is past the end.
 */
using System;
using System.Runtime.InteropServices;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Interop.Windows;

namespace EvviNo.Hub.SfdAgent.Downloader.Adaptiva
{
    public class ExecutionResult
    {
        public string SessionId { get; set; }
        public int ExecutionStatus { get; set; }
        public int FailureCode { get; set; }
        public string FailureReason { get; set; }

        public bool ResultBoolean { get; set; }
        public string ResultText { get; set; }
        public long ResultWholeNumber { get; set; }
        public double ResultFractionalNumber { get; set; }
        public DateTime ResultDateTime { get; set; }
        /// <summary>
        /// Deserialize never leaves these array properties null; a zero count yields an empty
        /// array.
        /// </summary>
        public bool[] ResultArrayOfBoolean { get; set; }
        public string[] ResultArrayOfText { get; set; }
        public long[] ResultArrayOfWholeNumbers { get; set; }
        public double[] ResultArrayOfFractionalNumbers { get; set; }
        public DateTime[] ResultArrayOfDateTime { get; set; }

        /// <summary>
        /// For non-arrays result, use <see cref="ResultText"/>
        /// </summary>
        public string GetResultTextAt(int index)
        {
            // A null array makes the lifted comparison false, so null and short arrays both fall
            // through; for a 3-element array, index 2 returns the element while index 3 logs
            // "Length: 3, index: 3" and returns null.
            if (ResultArrayOfText?.Length > index)
            {
                return ResultArrayOfText[index];
            }

            Logger.TraceSource.Error($"Length: {ResultArrayOfText?.Length}, index: {index}");
            return null;
        }

        /// <summary>
        /// For non-arrays result, use <see cref="ResultWholeNumber"/>
        /// </summary>
        public long GetResultWholeNumbersAt(int index)
        {
            // Same check as the text getter; a miss returns 0, which callers cannot tell apart
            // from a stored 0.
            if (ResultArrayOfWholeNumbers?.Length > index)
            {
                return ResultArrayOfWholeNumbers[index];
            }

            Logger.TraceSource.Error($"Length: {ResultArrayOfWholeNumbers?.Length}, index: {index}");
            return default;
        }

        /// <summary>
        /// For non-arrays result, use <see cref="ResultBoolean"/>
        /// </summary>
        public bool GetResultBooleanAt(int index)
        {
            // A miss returns false, which cannot be told apart from a stored false.
            if (ResultArrayOfBoolean?.Length > index)
            {
                return ResultArrayOfBoolean[index];
            }

            Logger.TraceSource.Error($"Length: {ResultArrayOfBoolean?.Length}, index: {index}");
            return default;
        }

        /// <summary>
        /// Expects the handle to point at a native UnsafeExecutionResult whose array pointers are
        /// valid for their counts; it returns true once every field is copied.
        /// </summary>
        internal static bool Deserialize(SafeExecutionResultHandle handle, out ExecutionResult result)
        {
            var executionResult = Marshal.PtrToStructure<UnsafeExecutionResult>(handle.DangerousGetHandle());
            // Sets the SafeBuffer's byte length to the structure plus its arrays: one byte per
            // boolean, one pointer per text entry, eight bytes per whole or fractional number, and
            // a SystemTime plus a long per date; for example, 2 texts on 64-bit add 16 bytes.
            handle.Initialize((ulong)(Marshal.SizeOf<UnsafeExecutionResult>() 
                + executionResult.ResultArrayOfBooleanCount
                + executionResult.ResultArrayOfTextCount * IntPtr.Size
                + executionResult.ResultArrayOfWholeNumbersCount * Marshal.SizeOf<long>()
                + executionResult.ResultArrayOfFractionalNumbersCount * Marshal.SizeOf<double>()
                + executionResult.ResultArrayOfDateTimeCount * (Marshal.SizeOf<SystemTime>() + Marshal.SizeOf<long>())));
            result = new ExecutionResult();
            result.SessionId = executionResult.SessionId;
            result.ExecutionStatus = executionResult.ExecutionStatus;
            result.FailureCode = executionResult.FailureCode;
            result.FailureReason = executionResult.FailureReason;
            result.ResultBoolean = executionResult.ResultBoolean;
            result.ResultText = Marshal.PtrToStringAnsi(executionResult.ResultText);
            result.ResultWholeNumber = executionResult.ResultWholeNumber;
            result.ResultFractionalNumber = executionResult.ResultFractionalNumber;
            // The native date is a 64-bit FILETIME count, converted as UTC.
            result.ResultDateTime = DateTime.FromFileTimeUtc(executionResult.ResultDateTime);

            // A zero or negative count falls to the else branch and gives an empty array.
            if (executionResult.ResultArrayOfBooleanCount > 0)
            {
                var array = new bool[executionResult.ResultArrayOfBooleanCount];
                for (var i = 0; i < array.Length; i++)
                {
                    // Each native boolean is one byte at offset i; any non-zero byte is true.
                    array[i] = (Marshal.ReadByte(executionResult.ResultArrayOfBoolean, i)) != 0;
                }
                result.ResultArrayOfBoolean = array;
            }
            else
            {
                result.ResultArrayOfBoolean = Array.Empty<bool>();
            }
            
            if (executionResult.ResultArrayOfTextCount > 0)
            {
                var array = new string[executionResult.ResultArrayOfTextCount];
                for (var i = 0; i < array.Length; i++)
                {
                    // The text array holds pointers, read at IntPtr.Size strides, each leading to
                    // its own ANSI string.
                    array[i] = Marshal.PtrToStringAnsi(Marshal.ReadIntPtr(executionResult.ResultArrayOfText, IntPtr.Size*i));
                }
                result.ResultArrayOfText = array;
            }
            else
            {
                result.ResultArrayOfText = Array.Empty<string>();
            }

            if (executionResult.ResultArrayOfWholeNumbersCount > 0)
            {
                var array = new long[executionResult.ResultArrayOfWholeNumbersCount];
                for (var i = 0; i < array.Length; i++)
                {
                    array[i] = Marshal.ReadInt64(executionResult.ResultArrayOfWholeNumbers, 8 * i);
                }
                result.ResultArrayOfWholeNumbers = array;
            }
            else
            {
                result.ResultArrayOfWholeNumbers = Array.Empty<long>();
            }

            if (executionResult.ResultArrayOfFractionalNumbersCount > 0)
            {
                var array = new double[executionResult.ResultArrayOfFractionalNumbersCount];
                for (var i = 0; i < array.Length; i++)
                {
                    // Each double is read as a raw 64-bit pattern and reinterpreted, not
                    // numerically converted.
                    array[i] = BitConverter.Int64BitsToDouble(Marshal.ReadInt64(executionResult.ResultArrayOfFractionalNumbers, 8 * i));
                }
                result.ResultArrayOfFractionalNumbers = array;
            }
            else
            {
                result.ResultArrayOfFractionalNumbers = Array.Empty<double>();
            }

            if (executionResult.ResultArrayOfDateTimeCount > 0)
            {
                var array = new DateTime[executionResult.ResultArrayOfDateTimeCount];
                for (var i = 0; i < array.Length; i++)
                {
                    // Dates are read as consecutive 8-byte FILETIME values.
                    array[i] = DateTime.FromFileTimeUtc(Marshal.ReadInt64(executionResult.ResultArrayOfDateTime, 8 * i));
                }
                result.ResultArrayOfDateTime = array;
            }
            else
            {
                result.ResultArrayOfDateTime = Array.Empty<DateTime>();
            }
            
            return true;
        }
    }
}
