using System;

// This class will contain the Guids used to create exection items.;
// Putting them here will allow the runtime to create the objects and the Exectuion Item that is about
// to be created to have access

namespace EvviNo.Hub.SfdAgent.Deployment
{
    public static class ExecutionGuids
    {
        public const string ConditionEvalExecutionAsString = @"FA5BBDDB-72E3-4668-ACCB-C83D7409EC75";
        public const string DownloadExecutionAsString = @"B3404BDA-E5C2-40AA-980D-DEADAE6DCD06";
        public const string SanitizeCacheExecutionAsString = @"9E3FC939-1517-45DD-9EEB-C09D943C183B";
        public const string TransformCacheExecutionAsString = @"CA57AFFB-4512-49C2-A048-C7D76826364F";
        public const string CacheConsistencyExecutionAsString = @"86F015B1-7076-4125-89BC-A7EB552F3C34";
        public const string DeployExecutionAsString = @"7FFD4465-8D86-4EB3-8C15-D2BA59CF2AB7";
        public const string RefCountEvalExecutionAsString = @"07089917-3758-4250-9E0E-C13EF38F0385";
        public const string DetectionExecutionAsString = @"CAE94EF9-6FD5-40CD-8A94-1578E42D77B1";

        public static readonly Guid ConditionEvalExecution = new Guid(ConditionEvalExecutionAsString);
        public static readonly Guid DownloadExecution = new Guid(DownloadExecutionAsString);
        public static readonly Guid SanitizeCacheExecution = new Guid(SanitizeCacheExecutionAsString);
        public static readonly Guid TransformCacheExecution = new Guid(TransformCacheExecutionAsString);
        public static readonly Guid CacheConsistencyExecution = new Guid(CacheConsistencyExecutionAsString);
        public static readonly Guid DeployExecution = new Guid(DeployExecutionAsString);
        public static readonly Guid RefCountEvalExecution = new Guid(RefCountEvalExecutionAsString);
        public static readonly Guid DetectionExecution = new Guid(DetectionExecutionAsString);
    }
}
