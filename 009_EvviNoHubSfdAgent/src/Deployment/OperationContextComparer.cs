using System;
using System.Collections.Generic;
using EvviNo.Hub.SfdAgent.Extensions;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    internal class OperationContextComparer : IComparer<OperationContext>
    {
        public int Compare(OperationContext x, OperationContext y)
        {
            if (x == y)
            {
                return 0;
            }

            if (x == null)
            {
                return 1;
            }

            if (y == null)
            {
                return -1;
            }

            if (CompareSchedule(x, y, out var result))
            {
                return result;
            }

            if (x.ExecutionState > y.ExecutionState)
            {
                return -1;
            }

            if (x.ExecutionState < y.ExecutionState)
            {
                return 1;
            }

            if (x.CreationTime < y.CreationTime)
            {
                return -1;
            }

            if (x.CreationTime > y.CreationTime)
            {
                return 1;
            }

            if (x.SuspendedTime < y.SuspendedTime)
            {
                return -1;
            }

            if (x.SuspendedTime > y.SuspendedTime)
            {
                return 1;
            }

            return 0;
        }

        private bool CompareSchedule(OperationContext op1, OperationContext op2, out int result)
        {
            result = 0;

            //detect operations that have schedule (startTime)
            bool hasOp1Schedule = !op1.ExecutionStartTime.IsDefault();
            bool hasOp2Schedule = !op2.ExecutionStartTime.IsDefault();

            if (!hasOp1Schedule && !hasOp2Schedule)
            {
                return false;
            }

            //determine whether op is in or out of execution time window
            DateTime now = DateTime.Now;
            bool isWithinTimeWindowOp1 = (op1.ExecutionStartTime <= now) && (now < op1.ExecutionEndTime);
            bool isWithinTimeWindowOp2 = (op2.ExecutionStartTime <= now) && (now < op2.ExecutionEndTime);

            if (hasOp1Schedule && hasOp2Schedule)
            {
                //If both ops are outside of the time window, the op with the smaller starttime gets the higher priority.
                //If both ops are within the time window, the op with the smaller endTime gets the higher priority.
                if (!isWithinTimeWindowOp1 && !isWithinTimeWindowOp2)
                {
                    if (op1.ExecutionStartTime < op2.ExecutionStartTime)
                    {
                        result = -1;
                        return true;
                    }
                    else if (op1.ExecutionStartTime > op2.ExecutionStartTime)
                    {
                        result = 1;
                        return true;
                    }

                    return false;
                }

                if (isWithinTimeWindowOp1 && isWithinTimeWindowOp2)
                {
                    if (op1.ExecutionEndTime < op2.ExecutionEndTime)
                    {
                        result = -1;
                        return true;
                    }
                    else if (op1.ExecutionEndTime > op2.ExecutionEndTime)
                    {
                        result = 1;
                        return true;
                    }

                    return false;
                }

                //If Package Op1 is within window and Package Op2 isnt Op1 should have higher priority
                if (isWithinTimeWindowOp1)
                {
                    result = -1;
                    return true;
                }

                //If Package Op1 is outside window and Package Op2 is Op2 should have higher priority
                if (isWithinTimeWindowOp2)
                {
                    result = 1;
                    return true;
                }
            }

            //If only one op has a startTime, it gets the higher priority while within its time window, otherwise the lower.
            if (hasOp1Schedule)
            {
                result = isWithinTimeWindowOp1 ? -1 : 1;
                return true;
            }

            result = isWithinTimeWindowOp2 ? 1 : -1;
            return true;

        }
    }
}
