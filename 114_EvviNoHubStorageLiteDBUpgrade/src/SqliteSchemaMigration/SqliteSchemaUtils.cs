/*
 * Holds the SQLite schema upgrade steps as one read-only table of SQL text, keyed by schema
 * version number. Each key's array is one step, and its statements must run in array order,
 * because later statements read from, drop or rename tables that earlier ones create or rename.
 * Keys run from 1 to 24 and then jump to six-digit values starting at 200700, which still sort
 * after 24 numerically. Nothing here executes the SQL; the table only supplies the statement text
 * for each version.
 */
using System.Collections.Generic;

namespace EvviNo.Hub.Storage.LiteDB.Upgrade.SqliteSchemaMigration
{
    /// <summary>
    /// Static holder with no behaviour of its own; its single member is the version-to-statements
    /// table, built once when the type is first used.
    /// </summary>
    public static class SqliteSchemaUtils
    {
        public static readonly IReadOnlyDictionary<int, string[]> UpgradeQueries =
            new Dictionary<int, string[]>()
            {
                {
                    1, new []
                    {
                        @"create table AWSourceVM (
                  [svmId] nvarchar NOT NULL,
                  [name] nvarchar,
                  eula nvarchar,
                  downloadurl nvarchar,
                  vmdescription nvarchar,
                  image_type nvarchar,
                  image_data nvarchar,
                  PRIMARY KEY (svmId)
);",
                        @"create table AWUserEntitlement (entitlementId nvarchar,
                 fullname nvarchar,
                 userId nvarchar,
                 username nvarchar,
                 AWSourceVMId int,
                 AWPolicy_policyId int,
                 PRIMARY KEY (entitlementId)
                 );",
                        @"create table AWPolicy (
                    policyId nvarchar,
                    adminOverrideKey nvarchar,
                    adminOverrideSalt nvarchar,
                    adminExpirationText nvarchar,
                    expirationValidFrom nvarchar,
                    expirationValidTill nvarchar,
                    expirationWarningText nvarchar,
                    forceEncryptionPasswordChangeOrMove BOOLEAN,
                    ghiAllowCopyPaste boolean,
                    ghiAllowDragDrop boolean,
                    ghiAllowSharedFolders boolean,
                    guestSetupJoinDomain boolean,
                    multipleVMsAllow boolean,
                    policyCacheExpireText nvarchar,
                    policyCacheLifetime bigint,
                    policyCacheWarningPeriod bigint,
                    policyCacheWarningText nvarchar,
                    policyServerIsPolicyServer boolean,
                    policyServerRootCertificate binary(8000),
                    policyServerServerAddress nvarchar,
                    policyServerUpdateFrequency bigint,
                    policyServerUseServer boolean,
                    policySetAuthenticationType nvarchar,
                    revoked boolean,
                    usbDevicesAllow boolean,
                    usbDevicesFamily bigint,
                    policyversion bigint,
                    vmSettingsAllowChangeMemory boolean,
                    vmSettingsAllowChangeCPU boolean,
                    wiped boolean,
                    PRIMARY KEY (policyId)
                    );",
                        @"create table AWInstanceVM (
                    instanceId nvarchar,
                    instanceStatus nvarchar,
                    keys nvarchar,
                    revoked boolean,
                    wiped boolean,
                    AWUserEntitlement_entitlementId int,
                    download_percentage int,
                    AWPolicy_policyId nvarchar,
                    instanceName nvarchar,
                    sampleCount int,
                    PRIMARY KEY (instanceId)
                    );",
                        @"create table AWUsbRestriction (
                    restrictionId nvarchar,
                    policyId nvarchar,
                    classId nvarchar,
                    productId nvarchar,
                    vendorId nvarchar,
                    PRIMARY KEY (restrictionId)
                    );",
                        @"alter table productProvisionJob add COLUMN PauseResume int NOT NULL default 0;",
                "alter table productProvisionJob add COLUMN RetryCount int NOT NULL default 0;"
                    }
                },
                {
                    2, new[]
                    {
                        @"ALTER TABLE ""main"".""productProvisionJob"" RENAME TO ""oXHFcGcd04oXHFcGcd04_productProvisionJob""",
                        @"CREATE TABLE ""main"".""productProvisionJob"" (""Id"" nvarchar(100) PRIMARY KEY  NOT NULL ,""Name"" nvarchar(100),""Status"" int NOT NULL ,""ResultCode"" int NOT NULL ,""Logs"" nvarchar,""ConditionsPayload"" nvarchar,""ProcessDateTime"" datetime,""Description"" nvarchar,""Frequency"" int NOT NULL ,""InterrrogaterSent"" boolean NOT NULL ,""PauseResume"" int NOT NULL  DEFAULT (0) ,""RetryCount"" int NOT NULL  DEFAULT (0) )",
                        @"INSERT INTO ""main"".""productProvisionJob"" SELECT ""Id"",""Name"",""Status"",""ResultCode"",""Logs"",""ConditionsPayload"",""ProcessDateTime"",""Description"",""Frequency"",""InterrrogaterSent"",""PauseResume"",""RetryCount"" FROM ""main"".""oXHFcGcd04oXHFcGcd04_productProvisionJob""",
                        @"DROP TABLE ""main"".""oXHFcGcd04oXHFcGcd04_productProvisionJob"""
                    }
                },
                {
                    3, new []
                    {
                        @"create table DeviceActionQueue (
        ActionID nvarchar,
        ActionType nvarchar,
        Payload nvarchar,
        MaxRetry int,
        Status nvarchar,
        AttemptCount int,
        UserID nvarchar,
        PRIMARY KEY (ActionID));",
                @"create table AWDeviceUserMap (DeviceUserID nvarchar, AWUserID nvarchar, Status nvarchar, PRIMARY KEY (DeviceUserID)) ;",
                @"ALTER TABLE profileGroup ADD UserID nvarchar default '-1'",
                @"ALTER TABLE profileGroup ADD ProfileGroupType int default 2",
                @"ALTER TABLE profilex ADD UserID nvarchar default '-1'"
                    }
                },
                {
                    4, new []
                    {
                        @"CREATE TABLE ""BitLockerProtectors"" (""ProtectorId"" nvarchar PRIMARY KEY  NOT NULL , ""GenerationTime"" nvarchar NOT NULL , ""RotationPeriod"" int NOT NULL , ""GracePeriod"" int NOT NULL , ""Status"" nvarchar NOT NULL , ""Type"" nvarchar NOT NULL )"
                    }
                },
                {
                    5, new []
                    {
                        $"ALTER TABLE [AgentSetting]\r\nALTER COLUMN [Value] nvarchar"
                    }
                },
                {
                    6,new []
                    {
                        @"ALTER TABLE ""main"".""FileAndAction"" RENAME TO ""oXHFcGcd04oXHFcGcd04_fileAndAction""",
                        @"CREATE TABLE ""main"".""FileAndAction"" (Id nvarchar(100) NOT NULL, Status int NOT NULL, Version int NOT NULL, Payload nvarchar DEFAULT(null), ProvisionJobId int NOT NULL, Name varchar(200), IsPersistant int NOT NULL, PRIMARY KEY(Id))",
                        @"INSERT INTO ""main"".""FileAndAction"" SELECT ""Id"",""Status"",""Version"",""Payload"",""ProvisionJobId"",""Name"",""IsPersistant"" FROM ""main"".""oXHFcGcd04oXHFcGcd04_fileAndAction""",
                        @"DROP TABLE ""main"".""oXHFcGcd04oXHFcGcd04_fileAndAction"""
                    }
                },
                {
                    7, new[]
                    {
                        @"CREATE TABLE ""main"".""CustomQueryDetails""  (CustomQueryId nvarchar PRIMARY KEY, QueryType nvarchar, AttributeGroup nvarchar, ValueDataType nvarchar, [IncludeInSmartGroups] BOOLEAN, [UseAsLookupValue] BOOLEAN, [MaxLength] int, CommandDefinition nvarchar, ExecutionContext nvarchar, [Timeout] int, SampleTrigger int, TriggerEvent nvarchar, TriggerSchedule nvarchar)",
                        @"CREATE TABLE ""main"".""CustomQueryLatestValue"" (Id int PRIMARY KEY, AttributeId nvarchar, [Value] nvarchar)",
                        @"CREATE TABLE ""main"".""CustomQuerySampleHashMapping"" (Id nvarchar PRIMARY KEY, SampleHash nvarchar, DeviceAttributes nvarchar)",
                        @"CREATE TABLE ""main"".""InterrogatorHash"" (SampleId nvarchar PRIMARY KEY, DeviceServicesSampleHash nvarchar, CloudServiceSampleHash nvarchar, [Timestamp] nvarchar)"
                    }
                },
                {
                    8, new[]
                    {
                        @"DROP TABLE ""main"".""CustomQueryDetails""",
                        @"CREATE TABLE ""main"".""CustomQueryDetails"" (Id int PRIMARY KEY, Uuid nvarchar, QueryType nvarchar, AttributeGroup nvarchar, ValueDataType nvarchar, [IncludeInSmartGroups] BOOLEAN, [UseAsLookupValue] BOOLEAN, [MaxLength] int, CommandDefinition nvarchar, ExecutionContext nvarchar, [Timeout] int, SampleTrigger int, TriggerEvent nvarchar, TriggerSchedule nvarchar)",
                        @"DROP TABLE ""main"".""CustomQuerySampleHashMapping""",
                        @"CREATE TABLE ""main"".""CustomQuerySampleHashMapping"" (SampleHash nvarchar PRIMARY KEY, DeviceAttributes nvarchar)",
                        @"DROP TABLE ""main"".""CustomQueryLatestValues""",
                        @"CREATE TABLE ""main"".""CustomQueryLatestValues"" (AttributeId int PRIMARY KEY, [Value] nvarchar)",
                        @"DROP TABLE ""main"".""InterrogatorHash""",
                        @"CREATE TABLE ""main"".""InterrogatorHash"" (TransactionIdentifier nvarchar PRIMARY KEY, SampleType nvarchar, [Timestamp] nvarchar)",
                        @"DROP TABLE IF EXISTS ""main"".""CustomQueryLatestValue"""
                    }
                },
                {
                    9,new []
                    {
                        $"DROP TABLE [main].[CustomQueryDetails]",
                        "CREATE TABLE [main].[CustomQueryDetails] (\r\n    [Id] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,\r\n    [Uuid] nvarchar NOT NULL,\r\n    [QueryType] nvarchar,\r\n    [AttributeGroup] nvarchar,\r\n    [ValueDataType] nvarchar,\r\n    [IncludeInSmartGroups] boolean,\r\n    [UseAsLookupValue] boolean,\r\n    [MaxLength] int,\r\n    [CommandDefinition] nvarchar,\r\n    [ExecutionContext] nvarchar,\r\n    [Timeout] int,\r\n    [SampleTrigger] int,\r\n    [TriggerEvent] nvarchar,\r\n    [TriggerSchedule] nvarchar,\r\n    [Name]                  VARCHAR,\r\n    [OrganizationGroupUuid] VARCHAR\r\n);",
                        "CREATE TABLE \"BaselineStatus\" (BaselineId Guid PRIMARY KEY,    [Name] nvarchar, [Status] integer, [ErrorCode] integer, [ErrorMessage] nvarchar, [RetryCount] integer, [ServerStatus] integer)",
                        "CREATE TABLE \"DeviceSensorValues\"(\r\n     attributeuuid VARCHAR PRIMARY KEY UNIQUE NOT NULL,\r\n     sensorValues  VARCHAR\r\n);",
                        "CREATE TABLE DeviceSensorChanges (\r\n    EvaluatedTime  DATETIME PRIMARY KEY\r\n                            NOT NULL,\r\n    ChangedSensors VARCHAR\r\n);",
                        "ALTER TABLE \"main\".\"DeviceActionQueue\" ADD LastExecutionTime DateTime null",
                        "ALTER TABLE \"main\".\"DeviceActionQueue\" ADD Interval int default 0"
                    }
                },
                {
                    10, new [] { "CREATE TABLE \"BaselineConcurrencyStatus\" (\r\n[Id] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,\r\n[ProcessName] VARCHAR,\r\n[ProcessStatus] INTEGER,\r\n[CreatedDate] DATETIME,\r\n[UpdatedDate] DATETIME\r\n);" }
                },
                {
                    11, new[]
                    {
                        "ALTER TABLE \"BaselineStatus\" ADD LastAppliedDate DATETIME null",
                        "ALTER TABLE \"BaselineStatus\" ADD BaselineHash TEXT null",
                        "ALTER TABLE \"BaselineStatus\" ADD BaselineType INTEGER default 1",
                        "ALTER TABLE \"BaselineStatus\" ADD HashAlgorithmType INTEGER default 0",
                        "ALTER TABLE \"BaselineConcurrencyStatus\" ADD ProcessType INTEGER default 0"
                    }
                },
                {
                    12, new[] { "ALTER TABLE \"BaselineStatus\" ADD BaselineVersion INTEGER default 1" }
                },
                {
                    13, new [] { "CREATE TABLE \"main\".\"SampleScheduler\" (Id nvarchar PRIMARY KEY NOT NULL, SampleType nvarchar NOT NULL, LastSentTime nvarchar NOT NULL)" }
                },
                {
                    14, new [] { "ALTER TABLE \"main\".\"CustomQueryDetails\" ADD ExecutionArchitecture nvarchar null" }
                },
                {
                    15, new []
                    {
                        $"CREATE TABLE \"TelemetrySettings\" (\r\n    [Key]         VARCHAR (255) NOT NULL,\r\n    [Value]       NVARCHAR      NOT NULL,\r\n    [UpdatedDate] DATETIME      NOT NULL\r\n);"
                    }
                },
                {
                    16, new [] { "ALTER TABLE \"main\".\"productProvisionJob\" ADD LogFileHash NVARCHAR NULL", "ALTER TABLE \"main\".\"SampleScheduler\" ADD SampleHash Text null" }
                },
                {
                    17, new[] {"ALTER TABLE \"BaselineStatus\" ADD Id Integer default 0", "ALTER TABLE \"BaselineStatus\" ADD ComplianceStatus INTEGER Default 0","ALTER TABLE \"BaselineStatus\" ADD LastReappliedDate DATETIME NULL"}
                },
                {
                    18,new []
                    {
                        @"CREATE TABLE Workflow (
    Uuid          TEXT NOT NULL PRIMARY KEY,
    Name          TEXT,
    Type          TEXT NOT NULL,
    Comment       TEXT,
    Version       TEXT NOT NULL,
    StartAt       TEXT NOT NULL,
    SchemaVersion TEXT NOT NULL
);",
                        @"CREATE TABLE WorkflowStep (
    Uuid         TEXT    PRIMARY KEY NOT NULL,
    Name         TEXT    NOT NULL,
    Type         TEXT    NOT NULL,
    WorkflowUuid TEXT    REFERENCES Workflow (Uuid) NOT NULL,
    Resource     TEXT,
    Children     TEXT,
    Parameters   TEXT,
    Next         TEXT,
    [End]        BOOLEAN NOT NULL,
    Scope        TEXT
);",
                        @"CREATE TABLE WorkflowStatus (
    WorkflowUuid      TEXT     REFERENCES Workflow (Uuid) NOT NULL,
    ContextIdentifier TEXT     NOT NULL,
    Status            TEXT     NOT NULL,
    LastModifiedOn    DATETIME NOT NULL,
    PRIMARY KEY (WorkflowUuid,ContextIdentifier)
);",
                        @"CREATE TABLE WorkflowStepStatus (
    StepUuid          TEXT     REFERENCES WorkflowStep (Uuid) NOT NULL,
    ContextIdentifier TEXT     NOT NULL,
    Status            TEXT     NOT NULL,
    Reason            TEXT,
    LastModifiedOn    DATETIME NOT NULL,
    PRIMARY KEY (StepUuid,ContextIdentifier)
);",
                        @"CREATE TABLE Scheduler (
    Id               INTEGER PRIMARY KEY AUTOINCREMENT,
    Uuid             TEXT    UNIQUE,
    StepName         TEXT    NOT NULL,
    ActionAndContext TEXT    NOT NULL,
    Interval         INTEGER NOT NULL,
    NextRunTime      TEXT    NOT NULL,
    LastRunTime      TEXT,
    State            TEXT    NOT NULL
);"
                    }
                },
                {
                    19, new []
                    {
@"CREATE TABLE IF NOT EXISTS Scheduler_new(
    Id               INTEGER PRIMARY KEY AUTOINCREMENT,
    Uuid             TEXT    NOT NULL,
    StepName         TEXT    NOT NULL,
    ActionAndContext TEXT    NOT NULL,
    Interval         INTEGER NOT NULL,
    NextRunTime      TEXT    NOT NULL,
    LastRunTime      TEXT,
    State            TEXT    NOT NULL,
    UNIQUE(Uuid,StepName)
);",
                        @"INSERT INTO Scheduler_new(
Id,
Uuid,
StepName,actionAndContext,
Interval,
NextRunTime,
LastRunTime,
State
)
SELECT Id,
Uuid,
StepName,actionAndContext,
Interval,
NextRunTime,
LastRunTime,
State
FROM
Scheduler;",
                        @"DROP TABLE Scheduler;",
                        @"ALTER TABLE Scheduler_new RENAME TO Scheduler;"
                    }
                },
                {
                    20,new []
                    {
                        "CREATE TABLE [profilex_new] (\r\n  [name] nvarchar(200) NULL COLLATE NOCASE\r\n, [uniqueId] nvarchar(200) NULL COLLATE NOCASE\r\n, [profileId] nvarchar(40) NOT NULL COLLATE NOCASE\r\n, [Status] nvarchar(255) NULL COLLATE NOCASE\r\n, [UserID] nvarchar(2147483647) NULL COLLATE NOCASE\r\n, [ProfileUuid] nvarchar(200) NULL COLLATE NOCASE\r\n, [Version] nvarchar(255) NULL COLLATE NOCASE\r\n, [DMPayloadInstalled] bit NULL\r\n, CONSTRAINT [sqlite_autoindex_profilex_1] PRIMARY KEY ([profileId])\r\n);",
                        @"INSERT INTO [profilex_new](
Name,
uniqueId,
profileId,
Status,
UserID,
ProfileUuid,
Version,
DMPayloadInstalled
)
SELECT Name,
uniqueId,
profileId,
Status,
UserID,
NULL,
NULL,
NULL
FROM
profilex;",
                    "DROP TABLE profilex;",
                    "ALTER TABLE profilex_new RENAME TO profilex;",
                    "CREATE TABLE [AccessToken] (\r\n  [ID] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL\r\n, [Token] nvarchar(2147483647) NOT NULL\r\n);"
                    }
                },
                {
                    21, new []
                    {
@"CREATE TABLE TimeWindow
(
      [Id]                  INTEGER         PRIMARY KEY AUTOINCREMENT
    , [Uuid]                GUID            NOT NULL UNIQUE
    , [Name]                NVARCHAR(100)   NOT NULL
    , [Type]                NVARCHAR(255)   NOT NULL
    , [TimeZone]            NVARCHAR(100)   NOT NULL
    , [ActiveStartDate]     DATETIME        NOT NULL
    , [ActiveEndDate]       DATETIME
    , [Version]             GUID            NOT NULL
    , [Schedules]           TEXT            NOT NULL
    , [LastUpdatedOn]       DATETIME        NOT NULL
);"
                    }
                },
                {
                    22,new []
                    {
                        "CREATE TABLE [AWDeviceUserMap_New] (\r\n  [DeviceUserID] nvarchar(2147483647) NOT NULL COLLATE NOCASE\r\n, [AWUserID] nvarchar(2147483647) NULL COLLATE NOCASE\r\n, [Status] nvarchar(2147483647) NULL COLLATE NOCASE\r\n, [AWUserUuid] nvarchar(50) NULL COLLATE NOCASE\r\n, CONSTRAINT [sqlite_autoindex_AWDeviceUserMap_1] PRIMARY KEY ([DeviceUserID])\r\n);",
                        @"INSERT INTO [AWDeviceUserMap_New](
[DeviceUserID],
[AWUserID],
[Status],
[AWUserUuid]
)
SELECT [DeviceUserID],
[AWUserID],
[Status],
NULL
FROM AWDeviceUserMap;",
                        "DROP TABLE AWDeviceUserMap;",
                        "ALTER TABLE AWDeviceUserMap_New RENAME TO AWDeviceUserMap;"
                    }
                },
                {
                    23, new []
                    {
                        "ALTER TABLE WorkflowStep add COLUMN Retries TEXT  NULL;"
                    }
                },
                {
                    24, new[]
                    {
                        "ALTER TABLE WorkflowStep ADD Catches TEXT null"
                    }
                },
                {
                    200700,
                    new[]
                    {
                        "ALTER TABLE WorkflowStepStatus ADD Input TEXT NULL","ALTER TABLE WorkflowStepStatus ADD Output TEXT NULL","CREATE TABLE AppMetadata (\r\n    Id              INTEGER        PRIMARY KEY AUTOINCREMENT,\r\n    ProductCode     NVARCHAR (510) NOT NULL COLLATE NOCASE,\r\n    PackageId       NVARCHAR (510) NOT NULL COLLATE NOCASE,\r\n    Version         NVARCHAR (255) NOT NULL,\r\n    ApplicationUuid NVARCHAR (50)\r\n);","ALTER TABLE WorkflowStepStatus ADD AttemptedRertyPlan TEXT  NULL;","ALTER TABLE WorkflowStepStatus ADD IsErrorCaught BOOLEAN NOT NULL DEFAULT False;","ALTER TABLE WorkflowStepStatus ADD ExecutionErrorCode TEXT  NULL;","CREATE TABLE DsmActionStore (\r\n    ActionUuid     TEXT     NOT NULL,\r\n    UserUuid       TEXT     NOT NULL,\r\n    DeviceUuid     TEXT     NOT NULL,\r\n    ResourceUuid   TEXT     NOT NULL,\r\n    ActionType     TEXT     NOT NULL,\r\n    Target         TEXT     NOT NULL,\r\n    CreatedOn      DATETIME NOT NULL,\r\n    LastModifiedOn DATETIME NOT NULL,\r\n    Status         TEXT     NOT NULL,\r\n    ActionId       INTEGER  PRIMARY KEY AUTOINCREMENT NOT NULL\r\n);","CREATE TABLE LookUpValue (\r\n    Id    VARCHAR (255) PRIMARY KEY\r\n                        NOT NULL,\r\n    Name  NVARCHAR,\r\n    Value NVARCHAR\r\n);","CREATE TABLE ScriptDetails (\r\n    ScriptUuid            VARCHAR (255) PRIMARY KEY\r\n                                        NOT NULL,\r\n    VersionUuid           VARCHAR (255),\r\n    Name                  NVARCHAR,\r\n    OgName                NVARCHAR,\r\n    OgUuid                VARCHAR (255),\r\n    Platform              NVARCHAR,\r\n    ExecutionContext      NVARCHAR,\r\n    ExecutionArchitecture NVARCHAR,\r\n    ScriptData            NVARCHAR,\r\n    TimeOut               INTEGER,\r\n    AllowedInCatalog      NVARCHAR,\r\n    ScriptType            NVARCHAR\r\n);","CREATE TABLE ScriptExecutionDetails (\r\n    ScriptUuid       VARCHAR (255) PRIMARY KEY\r\n                                    NOT NULL,\r\n    LastExecutionTime DATETIME,\r\n    ExecutionStatus   NVARCHAR,\r\n    ExecutionResult   NVARCHAR,\r\n    ExecutionLogs     NVARCHAR,\r\n    ExecutionErrors   NVARCHAR,\r\n    ExecutionTime     DOUBLE\r\n);","CREATE TABLE ScriptVariables (\r\n    Name          NVARCHAR,\r\n    Id            VARCHAR (255) NOT NULL\r\n                                PRIMARY KEY,\r\n    Value         NVARCHAR,\r\n    ScriptUuid    VARCHAR (255) NOT NULL,\r\n    IsLooKUpValue NVARCHAR\r\n);","DROP TABLE TimeWindow;","CREATE TABLE IF NOT EXISTS TimeWindow(\r\n    [Id]                  INTEGER         PRIMARY KEY AUTOINCREMENT\r\n    , [Uuid]                GUID            NOT NULL UNIQUE\r\n    , [Name]                NVARCHAR(100)   NOT NULL\r\n    , [Type]                NVARCHAR(255)   NOT NULL\r\n    , [TimeZone]            NVARCHAR(100)   NOT NULL\r\n    , [Version]             Int             NOT NULL\r\n    , [Schedules]           TEXT            NOT NULL\r\n    , [LastUpdatedOn]       DATETIME        NOT NULL\r\n    , [IsActive]            Boolean            NOT NULL Default True\r\n);"
                    }
                },
                {
                    200800,
                    new []
                    {
                        "DROP TABLE DsmActionStore;",
                      "CREATE TABLE DsmActionStore (\r\n    ActionUuid     TEXT     NOT NULL,\r\n    UserUuid       TEXT     NOT NULL,\r\n    DeviceUuid     TEXT     NOT NULL,\r\n    ResourceUuid   TEXT     NOT NULL,\r\n    ActionType     TEXT     NOT NULL,\r\n    Target         TEXT     NOT NULL,\r\n    CreatedOn      DATETIME NOT NULL,\r\n    LastModifiedOn DATETIME NOT NULL,\r\n    Status         TEXT     NOT NULL,\r\n    ActionId       INTEGER  PRIMARY KEY AUTOINCREMENT\r\n                            NOT NULL,\r\n    ResourceType   TEXT     NOT NULL,\r\n    Version        TEXT\r\n);",
                      "DROP TABLE TimeWindow;",
                      "CREATE TABLE TimeWindow (\r\n    Uuid          TEXT           NOT NULL\r\n                                 UNIQUE\r\n                                 PRIMARY KEY,\r\n    Name          NVARCHAR (100) NOT NULL,\r\n    Type          NVARCHAR (255) NOT NULL,\r\n    TimeZone      NVARCHAR (100) NOT NULL,\r\n    Version       INTEGER        NOT NULL,\r\n    Schedules     TEXT           NOT NULL,\r\n    LastUpdatedOn DATETIME       NOT NULL,\r\n    IsActive      BOOLEAN        NOT NULL\r\n                                 DEFAULT True\r\n);",
                      "ALTER TABLE DeviceSensorValues ADD  LastExecutedTime DATETIME NULL;",
                      "ALTER TABLE DeviceSensorValues ADD ExecutionLogs    NVARCHAR NULL;",
                      "ALTER TABLE DeviceSensorValues ADD ExitCode         INTEGER NULL;",
                      "ALTER TABLE WorkflowStep ADD TimeoutSeconds Integer NOT NULL default 0;",
                      "ALTER TABLE Scheduler ADD StepScheduleMessageTypeName  NVARCHAR NULL;"
                    }
                },
                {
                    201000,
                    new []
                    {
                        "CREATE TABLE WorkflowConfigMap (\r\n    ConfigMapId      INTEGER PRIMARY KEY AUTOINCREMENT\r\n                             NOT NULL,\r\n    WorkflowUuid     TEXT    UNIQUE\r\n                             NOT NULL,\r\n    ConfigBundleUuid TEXT\r\n);",
                        "CREATE TABLE WorkflowTrigger (\r\n    WorkflowTriggerId     INTEGER NOT NULL\r\n                                  PRIMARY KEY AUTOINCREMENT,\r\n    ConfigBundleId        TEXT    NOT NULL,\r\n    TriggerType           TEXT    NOT NULL,\r\n    EventTriggerValue     TEXT,\r\n    SchedulerTriggerValue TEXT\r\n);",
                        "CREATE TABLE WorkflowTriggerScheduler (\r\n    Id                INTEGER PRIMARY KEY AUTOINCREMENT\r\n                              NOT NULL,\r\n    WorkflowTriggerId INTEGER NOT NULL,\r\n    LastTriggerTime   TEXT    NOT NULL\r\n);",
                        "CREATE TABLE profilex_temp AS SELECT * FROM profilex;",
                        "DROP TABLE profilex;",
                        "CREATE TABLE profilex (\r\n    name           NVARCHAR (200)        COLLATE NOCASE,\r\n    uniqueId       NVARCHAR (200)        COLLATE NOCASE,\r\n    profileId      NVARCHAR (40)         NOT NULL\r\n                                         COLLATE NOCASE,\r\n    Status         NVARCHAR (255)        COLLATE NOCASE,\r\n    UserID         NVARCHAR (2147483647) COLLATE NOCASE,\r\n    ProfileUuid    NVARCHAR (200)        COLLATE NOCASE,\r\n    Version        NVARCHAR (255)        COLLATE NOCASE,\r\n    ProfileTarget  INTEGER               DEFAULT (1),\r\n    ProfileContext NVARCHAR (255)        COLLATE NOCASE,\r\n    CONSTRAINT sqlite_autoindex_profilex_1 PRIMARY KEY (\r\n        profileId\r\n    )\r\n);",
                        "INSERT INTO profilex (\r\n    name,\r\n    uniqueId,\r\n    profileId,\r\n    Status,\r\n    UserID,\r\n    ProfileUuid,\r\n    Version,\r\n    ProfileTarget,\r\n    ProfileContext\r\n)\r\nSELECT name,\r\n    uniqueId,\r\n    profileId,\r\n    Status,\r\n    UserID,\r\n    ProfileUuid,\r\n    Version,\r\n    1, --Setting default as Agent\r\n    NULL\r\nFROM profilex_temp;",
                        "DROP TABLE profilex_temp;",
                        "PRAGMA foreign_keys = OFF;\r\nCREATE TABLE IF NOT EXISTS Scheduler_newest(\r\n    Id                          INTEGER  PRIMARY KEY AUTOINCREMENT,\r\n    Uuid                        TEXT     NOT NULL,\r\n    StepName                    TEXT     NOT NULL,\r\n    ActionAndContext            TEXT     NOT NULL,\r\n    Interval                    INTEGER  NOT NULL,\r\n    NextRunTime                 TEXT     NOT NULL,\r\n    LastRunTime                 TEXT,\r\n    State                       TEXT     NOT NULL,\r\n    StepScheduleMessageTypeName NVARCHAR,\r\n    UNIQUE (\r\n        Uuid,\r\n        StepName,\r\n        StepScheduleMessageTypeName\r\n    )\r\n);",
                        "INSERT INTO Scheduler_newest(\r\nId,\r\nUuid,\r\nStepName,actionAndContext,\r\nInterval,\r\nNextRunTime,\r\nLastRunTime,\r\nState,\r\nStepScheduleMessageTypeName\r\n)\r\nSELECT Id,\r\nUuid,\r\nStepName,actionAndContext,\r\nInterval,\r\nNextRunTime,\r\nLastRunTime,\r\nState,\r\nStepScheduleMessageTypeName\r\nFROM\r\nScheduler;",
                        "DROP TABLE Scheduler;",
                        "ALTER TABLE Scheduler_newest RENAME TO Scheduler;",
                        "PRAGMA foreign_keys = OFF;\r\nALTER TABLE WorkflowStepStatus RENAME TO WorkflowStepStatus_orig;\r\nCREATE TABLE WorkflowStepStatus (\r\n    StepUuid           TEXT     REFERENCES WorkflowStep (Uuid)\r\n                                NOT NULL,\r\n    ContextIdentifier  TEXT     NOT NULL,\r\n    Status             TEXT     NOT NULL,\r\n    Reason             TEXT,\r\n    LastModifiedOn     DATETIME NOT NULL,\r\n    Input              TEXT,\r\n    Output             TEXT,\r\n    ExecutionErrorCode TEXT,\r\n    IsErrorCaught      BOOLEAN  NOT NULL\r\n                                DEFAULT False,\r\n    AttemptedRetryPlan TEXT     NULL,\r\n    PRIMARY KEY (\r\n        StepUuid,\r\n        ContextIdentifier\r\n    )\r\n);\r\nINSERT INTO WorkflowStepStatus(StepUuid, ContextIdentifier, Status, Reason, LastModifiedOn, Input, Output, ExecutionErrorCode, IsErrorCaught, AttemptedRetryPlan) SELECT StepUuid, ContextIdentifier, Status, Reason, LastModifiedOn, Input, Output, ExecutionErrorCode, IsErrorCaught, AttemptedRertyPlan FROM WorkflowStepStatus_orig;\r\nDROP TABLE WorkflowStepStatus_orig;\r\nPRAGMA foreign_keys = ON;",
                        "CREATE TABLE AccessToken_New (\r\n    ID             INTEGER  PRIMARY KEY AUTOINCREMENT\r\n                            NOT NULL,\r\n    Token          NVARCHAR NOT NULL,\r\n    LastModifiedOn DATETIME\r\n);",
                        "INSERT INTO AccessToken_New (\r\nID,\r\nToken,\r\nLastModifiedOn\r\n)\r\nSELECT ID,\r\nToken,\r\nNULL\r\nFROM AccessToken;",
                        "DROP TABLE AccessToken;",
                        "ALTER TABLE AccessToken_New RENAME TO AccessToken;",
                        "ALTER TABLE CustomQueryDetails ADD  ScriptUuid VARCHAR (255) NULL"
                    }
                },
                {
                    201100,
                        new []
                        {
                            "CREATE TABLE ResourceResolution (\r\n    ConflictResolutionId   INTEGER PRIMARY KEY AUTOINCREMENT\r\n                                   NOT NULL,\r\n    ResourceType           TEXT    NOT NULL,\r\n    ResourceIdentification TEXT    NOT NULL,\r\n    DeviceUuid             TEXT    NOT NULL,\r\n    UserUuid               TEXT    NOT NULL,\r\n    ResoultionHierarchy    TEXT    NOT NULL\r\n);",
                            "CREATE TABLE ResourceExecutionState (\r\n    StateId                INTEGER PRIMARY KEY AUTOINCREMENT\r\n                                   NOT NULL,\r\n    ResourceType           TEXT    NOT NULL,\r\n    ResourceIdentification TEXT    NOT NULL,\r\n    DeviceUuid             TEXT    NOT NULL,\r\n    UserUuid               TEXT    NOT NULL,\r\n    CurrentState           TEXT    NOT NULL,\r\n    SourceInformation      TEXT    NOT NULL,\r\n    PropertyBag            TEXT    NOT NULL\r\n);"
                        }
                },
                {
                    210100,
                        new []{
                            "ALTER TABLE AppMetadata ADD Target TEXT  NOT NULL DEFAULT \"\";",
                            "PRAGMA foreign_keys = OFF;\r\nCREATE TABLE sqlitestudio_temp_table AS SELECT *\r\n                                          FROM AppMetadata;\r\nDROP TABLE AppMetadata;\r\nCREATE TABLE AppMetadata (\r\n    Id                    INTEGER        PRIMARY KEY AUTOINCREMENT,\r\n    ProductCode           NVARCHAR (510) COLLATE NOCASE,\r\n    PackageId             NVARCHAR (510) NOT NULL\r\n                                         COLLATE NOCASE,\r\n    Version               NVARCHAR (255),\r\n    ApplicationUuid       NVARCHAR (50),\r\n    Target                TEXT           NOT NULL\r\n                                         DEFAULT \"\",\r\n    ApplicationSourceType NVARCHAR (50) \r\n);\r\nINSERT INTO AppMetadata (\r\n                            Id,\r\n                            ProductCode,\r\n                            PackageId,\r\n                            Version,\r\n                            ApplicationUuid,\r\n                            Target,\r\n                            ApplicationSourceType\r\n                        )\r\n                        SELECT Id,\r\n                               ProductCode,\r\n                               PackageId,\r\n                               Version,\r\n                               ApplicationUuid,\r\n                               Target,\r\n                               NULL\r\n                          FROM sqlitestudio_temp_table;\r\nDROP TABLE sqlitestudio_temp_table;\r\nPRAGMA foreign_keys = ON;",
                            "CREATE TABLE AppDependency(\r\n    Id            INTEGER PRIMARY KEY AUTOINCREMENT,\r\n    ApplicationId TEXT    NOT NULL,\r\n    DependencyId  TEXT    NOT NULL,\r\n    UNIQUE(\r\n        ApplicationId,\r\n        DependencyId\r\n    )\r\n);",
                            "ALTER TABLE WorkflowStep ADD COLUMN TimeWindowPolicy TEXT;",
                            "CREATE TABLE WorkflowResourceAction (\r\n     Id           INTEGER  PRIMARY KEY AUTOINCREMENT,\r\n     WorkflowUuid TEXT     NOT NULL,\r\n     ResourceUuid TEXT     NOT NULL,\r\n     Action       TEXT     NOT NULL,\r\n     UNIQUE (\r\n        WorkflowUuid,\r\n        ResourceUuid\r\n    )\r\n);"
                        }
                },
                {
                    210400,
                        new []{
                            "CREATE TABLE Override (\r\n    Id               INTEGER  PRIMARY KEY AUTOINCREMENT,\r\n    UserUuid         TEXT     NOT NULL,\r\n    DeviceUuid       TEXT     NOT NULL,\r\n    ResourceUuid     TEXT     NOT NULL,\r\n    ResourceType     TEXT     NOT NULL,\r\n    ActionType       TEXT     NOT NULL,\r\n    Target           TEXT     NOT NULL,\r\n    Source           TEXT     NOT NULL,\r\n    SourceInfo       TEXT     NOT NULL,\r\n    Policy           TEXT     NOT NULL,\r\n    Status           TEXT     ,\r\n    Metadata         TEXT     NOT NULL,\r\n    OverrideType     TEXT     NOT NULL,\r\n    Version          TEXT     NOT NULL,\r\n    CreatedTime      DATETIME,\r\n    LastModifiedTime DATETIME\r\n);",
                            "ALTER TABLE DsmActionStore ADD COLUMN Sources TEXT;",
                            "ALTER TABLE DsmActionStore ADD COLUMN Policy TEXT;",
                            "ALTER TABLE DsmActionStore ADD COLUMN Metadata TEXT;",
                            "ALTER TABLE DsmActionStore ADD COLUMN Source TEXT;",
                            "CREATE TABLE BitlockerRemovableDrive (\r\n                    id                  INTEGER PRIMARY KEY AUTOINCREMENT\r\n                                                NOT NULL,\r\n                    friendlyName        TEXT    NOT NULL,\r\n                    volumeIdentifier    TEXT    NOT NULL,\r\n                    keyProtectorId      TEXT    NOT NULL,\r\n                    lockStatus          BOOLEAN NOT NULL,\r\n                    protectionStatus    BOOLEAN NOT NULL,\r\n                    percentageEncrypted INTEGER NOT NULL,\r\n                    encryptionMethod    TEXT    NOT NULL,\r\n                    conversionStatus    TEXT    NOT NULL,\r\n                    bitlockerVersion    TEXT    NOT NULL,\r\n                    sizeInBytes         INTEGER NOT NULL,\r\n                    identificationField TEXT    NOT NULL,\r\n                    recoveryKey         TEXT    NOT NULL\r\n);",
                            "CREATE TABLE DSMConflictState (\r\n    Id                     INTEGER  PRIMARY KEY AUTOINCREMENT,\r\n    UserUuid               TEXT     NOT NULL,\r\n    DeviceUuid             TEXT     NOT NULL,\r\n    ResourceType           TEXT     NOT NULL,\r\n    ResourceIdentifier     TEXT     NOT NULL,\r\n    ResourceHierarchyNode  TEXT     NOT NULL,\r\n    ConflictExecutionTrail TEXT     NOT NULL\r\n);"
                        }
                },
                {
                    210600,
                        new []{
                            "CREATE TABLE IF NOT EXISTS DSMConflictState (\r\n    Id                     INTEGER  PRIMARY KEY AUTOINCREMENT,\r\n    UserUuid               TEXT     NOT NULL,\r\n    DeviceUuid             TEXT     NOT NULL,\r\n    ResourceType           TEXT     NOT NULL,\r\n    ResourceIdentifier     TEXT     NOT NULL,\r\n    ResourceHierarchyNode  TEXT     NOT NULL,\r\n    ConflictExecutionTrail TEXT     NOT NULL\r\n);"
                        }
                },
                {
                    210700,
                        new []{
                            "CREATE TABLE DsmScheduler (\r\n    Id                      INTEGER PRIMARY KEY AUTOINCREMENT,\r\n    Uuid                    TEXT    UNIQUE,\r\n    ActionAndContext        TEXT    NOT NULL,\r\n    Interval                INTEGER NOT NULL,\r\n    NextRunTime             TEXT    NOT NULL,\r\n    LastRunTime             TEXT,\r\n    State                   TEXT    NOT NULL,\r\n    ScheduleMessageTypeName TEXT NOT NULL\r\n);",
                            "ALTER TABLE AWDeviceUserMap ADD COLUMN UserHmac TEXT;"
                        }
                },
                {
                    210707,
                    new[] 
                    { 
                    "CREATE TABLE scriptdetails_temp AS SELECT * FROM ScriptDetails;\r\nDROP TABLE ScriptDetails;\r\nCREATE TABLE ScriptDetails (\r\n    ScriptUuid            VARCHAR (255) PRIMARY KEY\r\n                                        NOT NULL,\r\n    VersionUuid           VARCHAR (255),\r\n    Name                  NVARCHAR,\r\n    OgName                NVARCHAR,\r\n    OgUuid                VARCHAR (255),\r\n    Platform              NVARCHAR,\r\n    ExecutionContext      NVARCHAR,\r\n    ExecutionArchitecture NVARCHAR,\r\n    ScriptData            NVARCHAR,\r\n    TimeOut               INTEGER,\r\n    AllowedInCatalog      NVARCHAR,\r\n    ScriptType            NVARCHAR,\r\n    UserInteraction       BOOLEAN NOT NULL DEFAULT False\r\n);\r\nINSERT INTO ScriptDetails (\r\n                            ScriptUuid,\r\n                            VersionUuid,\r\n                            Name,\r\n                            OgName,\r\n                            OgUuid,\r\n                            Platform,\r\n                            ExecutionContext,\r\n                            ExecutionArchitecture,\r\n                            ScriptData,\r\n                            TimeOut,\r\n                            AllowedInCatalog,\r\n                            ScriptType,\r\n                            UserInteraction)\r\n                        SELECT\r\n                            ScriptUuid,\r\n                            VersionUuid,\r\n                            Name,\r\n                            OgName,\r\n                            OgUuid,\r\n                            Platform,\r\n                            ExecutionContext,\r\n                            ExecutionArchitecture,\r\n                            ScriptData,\r\n                            TimeOut,\r\n                            AllowedInCatalog,\r\n                            ScriptType,\r\n                        CASE\r\n                              WHEN (SELECT COUNT(*) FROM pragma_table_info('scriptdetails_temp') WHERE name='UserInteraction') = 0 \r\n                              THEN\r\n                                0\r\n                              ELSE \r\n                                (Select \"UserInteraction\" from scriptdetails_temp where ScriptUuid = temp.ScriptUuid)\r\n                           END UserInteraction\r\n                           FROM scriptdetails_temp As temp;\r\nDROP TABLE scriptdetails_temp;",
                    }
                }
            };
    }
}
