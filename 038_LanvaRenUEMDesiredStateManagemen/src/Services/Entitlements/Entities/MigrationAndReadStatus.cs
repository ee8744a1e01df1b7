namespace LanvaRen.UEM.DesiredStateManagement.Services.Entitlements.Entities
{
    public struct MigrationAndReadStatus
    {
        /// <summary>
        /// If migration has happened or not
        /// </summary>
        public bool MigrationStatus { get; set; }

        /// <summary>
        /// From which table resource is to be read. False for old Table, True for new Table
        /// </summary>
        public bool ReadStatus { get; set; }

    }
}
