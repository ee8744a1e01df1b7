/*
 * Custom query sample marked Serializable, carrying ids, value, operation, data type, category and
 * organisation; the smart group and lookup flags are nullable so unset stays distinct from false.
 */
using System;

namespace VELVEREN.Win32.Agent.Entity.Interrogator.CustomQuery
{
    [Serializable]
    public class CustomQuerySampleInfo
    {
        public int Id { get; set; }

        public string Uuid { get; set; }

        public string Value { get; set; }

        public string Operation { get; set; }

        public string DataType { get; set; }

        public bool? AllowInSmartGroup { get; set; }

        public bool? AllowInLookUp { get; set; }

        public string Category { get; set; }

        public string Name { get; set; }

        public string OrganisationUuid { get; set; }

        public DateTime ExecutedAt { get; set; }
    }

    /// <summary>
    /// Holds the id of the previous sample transaction.
    /// </summary>
    public class CustomQuerySampleResponse
    {
        public Guid PreviousTransactionId { get; set; }
    }
}
