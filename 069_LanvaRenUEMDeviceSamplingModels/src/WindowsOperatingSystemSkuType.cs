/*
 * Maps numeric operating system SKU codes to named members so a code can be carried as an
 * upper-case string instead of a bare number. Every member gets an explicit hexadecimal value, so
 * the numbering has gaps that no name covers. The uint base type holds all of them, including one
 * far above int range. Newtonsoft.Json writes the EnumMember text through StringEnumConverter, and
 * System.Text.Json is pointed at the shared JsonStringEnumMemberConverter<T>. A code of 0, or a
 * field left unset, comes out as Unknown.
 */
using System.Runtime.Serialization;

using LanvaRen.UEM.Extensions.Json;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using JsonStringEnumMemberAttribute = System.Text.Json.Serialization.JsonConverterAttribute;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    /// <summary>
    /// Both attributes sit on the type itself: StringEnumConverter makes Newtonsoft.Json emit and
    /// read the EnumMember Value strings, and the second is System.Text.Json's
    /// JsonConverterAttribute under the JsonStringEnumMember alias, so neither serializer needs a
    /// converter registered at the call site.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    [JsonStringEnumMember(typeof(JsonStringEnumMemberConverter<WindowsOperatingSystemSkuType>))]
    public enum WindowsOperatingSystemSkuType : uint
    {
        /// <summary>
        /// Zero is default(WindowsOperatingSystemSkuType), so a model whose SKU was never assigned
        /// serializes as "UNKNOWN"; removing this member would leave the default value with no
        /// name.
        /// </summary>
        [EnumMember(Value = "UNKNOWN")]
        Unknown = 0x00000000,

        [EnumMember(Value = "ULTIMATE")]
        Ultimate = 0x00000001,

        [EnumMember(Value = "HOME_BASIC")]
        HomeBasic = 0x00000002,

        [EnumMember(Value = "HOME_PREMIUM")]
        HomePremium = 0x00000003,

        [EnumMember(Value = "ENTERPRISE")]
        Enterprise = 0x00000004,

        /// <summary>
        /// The values are plain sequential codes, not bit flags: there is no [Flags] attribute, and
        /// combining HomeBasic 0x02 with HomeBasicN 0x05 by OR gives 0x07, which is StandardServer.
        /// </summary>
        [EnumMember(Value = "HOME_BASIC_N")]
        HomeBasicN = 0x00000005,

        [EnumMember(Value = "BUSINESS")]
        Business = 0x00000006,

        [EnumMember(Value = "STANDARD_SERVER")]
        StandardServer = 0x00000007,

        [EnumMember(Value = "DATACENTER_SERVER")]
        DatacenterServer = 0x00000008,

        [EnumMember(Value = "SMALLBUSINESS_SERVER")]
        SmallbusinessServer = 0x00000009,

        /// <summary>
        /// Values are written in hexadecimal, so 0x0A is 10 and 0x0F below is 15; a decimal code
        /// from a payload must be converted before looking for its member here.
        /// </summary>
        [EnumMember(Value = "ENTERPRISE_SERVER")]
        EnterpriseServer = 0x0000000A,

        [EnumMember(Value = "STARTER")]
        Starter = 0x0000000B,

        [EnumMember(Value = "DATACENTER_SERVER_CORE")]
        DatacenterServerCore = 0x0000000C,

        [EnumMember(Value = "STANDARD_SERVER_CORE")]
        StandardServerCore = 0x0000000D,

        [EnumMember(Value = "ENTERPRISE_SERVER_CORE")]
        EnterpriseServerCore = 0x0000000E,

        /// <summary>
        /// The wire text "ENTERPRISE_SERVER_IA64" is not derived from the member name
        /// EnterpriseServerIa; Newtonsoft uses only the EnumMember Value, so renaming the member
        /// leaves the JSON unchanged, while editing the Value changes what is written and what is
        /// matched on read.
        /// </summary>
        [EnumMember(Value = "ENTERPRISE_SERVER_IA64")]
        EnterpriseServerIa = 0x0000000F,

        [EnumMember(Value = "BUSINESS_N")]
        BusinessN = 0x00000010,

        [EnumMember(Value = "WEB_SERVER")]
        WebServer = 0x00000011,

        [EnumMember(Value = "CLUSTER_SERVER")]
        ClusterServer = 0x00000012,

        [EnumMember(Value = "HOME_SERVER")]
        HomeServer = 0x00000013,

        [EnumMember(Value = "STORAGE_EXPRESS_SERVER")]
        StorageExpressServer = 0x00000014,

        [EnumMember(Value = "STORAGE_STANDARD_SERVER")]
        StorageStandardServer = 0x00000015,

        [EnumMember(Value = "STORAGE_WORKGROUP_SERVER")]
        StorageWorkgroupServer = 0x00000016,

        [EnumMember(Value = "STORAGE_ENTERPRISE_SERVER")]
        StorageEnterpriseServer = 0x00000017,

        [EnumMember(Value = "SERVER_FOR_SMALLBUSINESS")]
        ServerForSmallbusiness = 0x00000018,

        [EnumMember(Value = "SMALLBUSINESS_SERVER_PREMIUM")]
        SmallbusinessServerPremium = 0x00000019,

        [EnumMember(Value = "HOME_PREMIUM_N")]
        HomePremiumN = 0x0000001A,

        [EnumMember(Value = "ENTERPRISE_N")]
        EnterpriseN = 0x0000001B,

        [EnumMember(Value = "ULTIMATE_N")]
        UltimateN = 0x0000001C,

        [EnumMember(Value = "WEB_SERVER_CORE")]
        WebServerCore = 0x0000001D,

        [EnumMember(Value = "MEDIUMBUSINESS_SERVER_MANAGEMENT")]
        MediumbusinessServerManagement = 0x0000001E,

        [EnumMember(Value = "MEDIUMBUSINESS_SERVER_SECURITY")]
        MediumbusinessServerSecurity = 0x0000001F,

        [EnumMember(Value = "MEDIUMBUSINESS_SERVER_MESSAGING")]
        MediumbusinessServerMessaging = 0x00000020,

        [EnumMember(Value = "SERVER_FOUNDATION")]
        ServerFoundation = 0x00000021,

        [EnumMember(Value = "HOME_PREMIUM_SERVER")]
        HomePremiumServer = 0x00000022,

        [EnumMember(Value = "SERVER_FOR_SMALLBUSINESS_V")]
        ServerForSmallbusinessV = 0x00000023,

        [EnumMember(Value = "STANDARD_SERVER_V")]
        StandardServerV = 0x00000024,

        [EnumMember(Value = "DATACENTER_SERVER_V")]
        DatacenterServerV = 0x00000025,

        [EnumMember(Value = "ENTERPRISE_SERVER_V")]
        EnterpriseServerV = 0x00000026,

        [EnumMember(Value = "DATACENTER_SERVER_CORE_V")]
        DatacenterServerCoreV = 0x00000027,

        [EnumMember(Value = "STANDARD_SERVER_CORE_V")]
        StandardServerCoreV = 0x00000028,

        [EnumMember(Value = "ENTERPRISE_SERVER_CORE_V")]
        EnterpriseServerCoreV = 0x00000029,

        /// <summary>
        /// The wire strings are not always a snake_case split of the member name: Hyperv writes as
        /// "HYPERV", and Thinpc further down as "THINPC", because the text comes from the Value.
        /// </summary>
        [EnumMember(Value = "HYPERV")]
        Hyperv = 0x0000002A,

        [EnumMember(Value = "STORAGE_EXPRESS_SERVER_CORE")]
        StorageExpressServerCore = 0x0000002B,

        [EnumMember(Value = "STORAGE_STANDARD_SERVER_CORE")]
        StorageStandardServerCore = 0x0000002C,

        [EnumMember(Value = "STORAGE_WORKGROUP_SERVER_CORE")]
        StorageWorkgroupServerCore = 0x0000002D,

        [EnumMember(Value = "STORAGE_ENTERPRISE_SERVER_CORE")]
        StorageEnterpriseServerCore = 0x0000002E,

        [EnumMember(Value = "STARTER_N")]
        StarterN = 0x0000002F,

        /// <summary>
        /// Worked trace: a code of 48 is 0x30, casts to Professional, and Newtonsoft writes it as
        /// "PROFESSIONAL"; reading "PROFESSIONAL" back yields 48 again.
        /// </summary>
        [EnumMember(Value = "PROFESSIONAL")]
        Professional = 0x00000030,

        [EnumMember(Value = "PROFESSIONAL_N")]
        ProfessionalN = 0x00000031,

        [EnumMember(Value = "SB_SOLUTION_SERVER")]
        SbSolutionServer = 0x00000032,

        [EnumMember(Value = "SERVER_FOR_SB_SOLUTIONS")]
        ServerForSbSolutions = 0x00000033,

        [EnumMember(Value = "STANDARD_SERVER_SOLUTIONS")]
        StandardServerSolutions = 0x00000034,

        [EnumMember(Value = "STANDARD_SERVER_SOLUTIONS_CORE")]
        StandardServerSolutionsCore = 0x00000035,

        [EnumMember(Value = "SB_SOLUTION_SERVER_EM")]
        SbSolutionServerEm = 0x00000036,

        [EnumMember(Value = "SERVER_FOR_SB_SOLUTIONS_EM")]
        ServerForSbSolutionsEm = 0x00000037,

        [EnumMember(Value = "SOLUTION_EMBEDDEDSERVER")]
        SolutionEmbeddedserver = 0x00000038,

        [EnumMember(Value = "SOLUTION_EMBEDDEDSERVER_CORE")]
        SolutionEmbeddedserverCore = 0x00000039,

        [EnumMember(Value = "PROFESSIONAL_EMBEDDED")]
        ProfessionalEmbedded = 0x0000003A,

        [EnumMember(Value = "ESSENTIALBUSINESS_SERVER_MGMT")]
        EssentialbusinessServerMgmt = 0x0000003B,

        [EnumMember(Value = "ESSENTIALBUSINESS_SERVER_ADDL")]
        EssentialbusinessServerAddl = 0x0000003C,

        [EnumMember(Value = "ESSENTIALBUSINESS_SERVER_MGMTSVC")]
        EssentialbusinessServerMgmtsvc = 0x0000003D,

        [EnumMember(Value = "ESSENTIALBUSINESS_SERVER_ADDLSVC")]
        EssentialbusinessServerAddlsvc = 0x0000003E,

        [EnumMember(Value = "SMALLBUSINESS_SERVER_PREMIUM_CORE")]
        SmallbusinessServerPremiumCore = 0x0000003F,

        [EnumMember(Value = "CLUSTER_SERVER_V")]
        ClusterServerV = 0x00000040,

        [EnumMember(Value = "EMBEDDED")]
        Embedded = 0x00000041,

        [EnumMember(Value = "STARTER_E")]
        StarterE = 0x00000042,

        [EnumMember(Value = "HOME_BASIC_E")]
        HomeBasicE = 0x00000043,

        [EnumMember(Value = "HOME_PREMIUM_E")]
        HomePremiumE = 0x00000044,

        [EnumMember(Value = "PROFESSIONAL_E")]
        ProfessionalE = 0x00000045,

        [EnumMember(Value = "ENTERPRISE_E")]
        EnterpriseE = 0x00000046,

        [EnumMember(Value = "ULTIMATE_E")]
        UltimateE = 0x00000047,

        [EnumMember(Value = "ENTERPRISE_EVALUATION")]
        EnterpriseEvaluation = 0x00000048,

        /// <summary>
        /// The numbering jumps from 0x48 (72) to 0x4C (76), so codes 73 to 75 have no member;
        /// casting one gives a value that Enum.IsDefined rejects and whose ToString is just the
        /// digits, such as "73" for 0x49.
        /// </summary>
        [EnumMember(Value = "MULTIPOINT_STANDARD_SERVER")]
        MultipointStandardServer = 0x0000004C,

        [EnumMember(Value = "MULTIPOINT_PREMIUM_SERVER")]
        MultipointPremiumServer = 0x0000004D,

        /// <summary>
        /// 0x4E (78) is skipped before this member, and 0x51 to 0x53 (81 to 83) are skipped before
        /// EnterpriseNEvaluation; those codes stay unnamed like the earlier gap.
        /// </summary>
        [EnumMember(Value = "STANDARD_EVALUATION_SERVER")]
        StandardEvaluationServer = 0x0000004F,

        [EnumMember(Value = "DATACENTER_EVALUATION_SERVER")]
        DatacenterEvaluationServer = 0x00000050,

        [EnumMember(Value = "ENTERPRISE_N_EVALUATION")]
        EnterpriseNEvaluation = 0x00000054,

        [EnumMember(Value = "EMBEDDED_AUTOMOTIVE")]
        EmbeddedAutomotive = 0x00000055,

        [EnumMember(Value = "EMBEDDED_INDUSTRY_A")]
        EmbeddedIndustryA = 0x00000056,

        [EnumMember(Value = "THINPC")]
        Thinpc = 0x00000057,

        [EnumMember(Value = "EMBEDDED_A")]
        EmbeddedA = 0x00000058,

        [EnumMember(Value = "EMBEDDED_INDUSTRY")]
        EmbeddedIndustry = 0x00000059,

        [EnumMember(Value = "EMBEDDED_E")]
        EmbeddedE = 0x0000005A,

        [EnumMember(Value = "EMBEDDED_INDUSTRY_E")]
        EmbeddedIndustryE = 0x0000005B,

        [EnumMember(Value = "EMBEDDED_INDUSTRY_A_E")]
        EmbeddedIndustryAE = 0x0000005C,

        /// <summary>
        /// 0x5D and 0x5E (93 and 94) are unnamed; further down, 0x66 (102) is also skipped between
        /// Core and ProfessionalWmc.
        /// </summary>
        [EnumMember(Value = "STORAGE_WORKGROUP_EVALUATION_SERVER")]
        StorageWorkgroupEvaluationServer = 0x0000005F,

        [EnumMember(Value = "STORAGE_STANDARD_EVALUATION_SERVER")]
        StorageStandardEvaluationServer = 0x00000060,

        [EnumMember(Value = "CORE_ARM")]
        CoreArm = 0x00000061,

        [EnumMember(Value = "CORE_N")]
        CoreN = 0x00000062,

        [EnumMember(Value = "CORE_COUNTRYSPECIFIC")]
        CoreCountryspecific = 0x00000063,

        [EnumMember(Value = "CORE_SINGLELANGUAGE")]
        CoreSinglelanguage = 0x00000064,

        [EnumMember(Value = "CORE")]
        Core = 0x00000065,

        [EnumMember(Value = "PROFESSIONAL_WMC")]
        ProfessionalWmc = 0x00000067,

        [EnumMember(Value = "MOBILE_CORE")]
        MobileCore = 0x00000068,

        [EnumMember(Value = "EMBEDDED_INDUSTRY_EVAL")]
        EmbeddedIndustryEval = 0x00000069,

        [EnumMember(Value = "EMBEDDED_INDUSTRY_E_EVAL")]
        EmbeddedIndustryEEval = 0x0000006A,

        [EnumMember(Value = "EMBEDDED_EVAL")]
        EmbeddedEval = 0x0000006B,

        [EnumMember(Value = "EMBEDDED_E_EVAL")]
        EmbeddedEEval = 0x0000006C,

        [EnumMember(Value = "NANO_SERVER")]
        NanoServer = 0x0000006D,

        [EnumMember(Value = "CLOUD_STORAGE_SERVER")]
        CloudStorageServer = 0x0000006E,

        [EnumMember(Value = "CORE_CONNECTED")]
        CoreConnected = 0x0000006F,

        [EnumMember(Value = "PROFESSIONAL_STUDENT")]
        ProfessionalStudent = 0x00000070,

        [EnumMember(Value = "CORE_CONNECTED_N")]
        CoreConnectedN = 0x00000071,

        [EnumMember(Value = "PROFESSIONAL_STUDENT_N")]
        ProfessionalStudentN = 0x00000072,

        [EnumMember(Value = "CORE_CONNECTED_SINGLELANGUAGE")]
        CoreConnectedSinglelanguage = 0x00000073,

        [EnumMember(Value = "CORE_CONNECTED_COUNTRYSPECIFIC")]
        CoreConnectedCountryspecific = 0x00000074,

        [EnumMember(Value = "CONNECTED_CAR")]
        ConnectedCar = 0x00000075,

        [EnumMember(Value = "INDUSTRY_HANDHELD")]
        IndustryHandheld = 0x00000076,

        [EnumMember(Value = "PPI_PRO")]
        PpiPro = 0x00000077,

        /// <summary>
        /// Like the IA64 case, the wire text "ARM64_SERVER" keeps a digit pair that the member name
        /// ArmServer drops; code 0x78 (120) maps here.
        /// </summary>
        [EnumMember(Value = "ARM64_SERVER")]
        ArmServer = 0x00000078,

        [EnumMember(Value = "EDUCATION")]
        Education = 0x00000079,

        [EnumMember(Value = "EDUCATION_N")]
        EducationN = 0x0000007A,

        [EnumMember(Value = "IOTUAP")]
        Iotuap = 0x0000007B,

        [EnumMember(Value = "CLOUD_HOST_INFRASTRUCTURE_SERVER")]
        CloudHostInfrastructureServer = 0x0000007C,

        [EnumMember(Value = "ENTERPRISE_S")]
        EnterpriseS = 0x0000007D,

        [EnumMember(Value = "ENTERPRISE_S_N")]
        EnterpriseSN = 0x0000007E,

        [EnumMember(Value = "PROFESSIONAL_S")]
        ProfessionalS = 0x0000007F,

        [EnumMember(Value = "PROFESSIONAL_S_N")]
        ProfessionalSN = 0x00000080,

        [EnumMember(Value = "ENTERPRISE_S_EVALUATION")]
        EnterpriseSEvaluation = 0x00000081,

        [EnumMember(Value = "ENTERPRISE_S_N_EVALUATION")]
        EnterpriseSNEvaluation = 0x00000082,

        [EnumMember(Value = "IOTUAPCOMMERCIAL")]
        Iotuapcommercial = 0x00000083,

        /// <summary>
        /// 0x84 (132) and, right after this member, 0x86 (134) have no name; the same holds for
        /// 0x89 before ProSingleLanguage and for 0x8E before DatacenterNanoServer.
        /// </summary>
        [EnumMember(Value = "MOBILE_ENTERPRISE")]
        MobileEnterprise = 0x00000085,

        [EnumMember(Value = "HOLOGRAPHIC")]
        Holographic = 0x00000087,

        [EnumMember(Value = "HOLOGRAPHIC_BUSINESS")]
        HolographicBusiness = 0x00000088,

        [EnumMember(Value = "PRO_SINGLE_LANGUAGE")]
        ProSingleLanguage = 0x0000008A,

        [EnumMember(Value = "PRO_CHINA")]
        ProChina = 0x0000008B,

        [EnumMember(Value = "ENTERPRISE_SUBSCRIPTION")]
        EnterpriseSubscription = 0x0000008C,

        [EnumMember(Value = "ENTERPRISE_SUBSCRIPTION_N")]
        EnterpriseSubscriptionN = 0x0000008D,

        [EnumMember(Value = "DATACENTER_NANO_SERVER")]
        DatacenterNanoServer = 0x0000008F,

        [EnumMember(Value = "STANDARD_NANO_SERVER")]
        StandardNanoServer = 0x00000090,

        [EnumMember(Value = "DATACENTER_A_SERVER_CORE")]
        DatacenterAServerCore = 0x00000091,

        [EnumMember(Value = "STANDARD_A_SERVER_CORE")]
        StandardAServerCore = 0x00000092,

        [EnumMember(Value = "DATACENTER_WS_SERVER_CORE")]
        DatacenterWsServerCore = 0x00000093,

        [EnumMember(Value = "STANDARD_WS_SERVER_CORE")]
        StandardWsServerCore = 0x00000094,

        [EnumMember(Value = "UTILITY_VM")]
        UtilityVm = 0x00000095,

        /// <summary>
        /// A run of nine codes, 0x96 to 0x9E (150 to 158), is unnamed, and this member resumes at
        /// 0x9F (159).
        /// </summary>
        [EnumMember(Value = "DATACENTER_EVALUATION_SERVER_CORE")]
        DatacenterEvaluationServerCore = 0x0000009F,

        [EnumMember(Value = "STANDARD_EVALUATION_SERVER_CORE")]
        StandardEvaluationServerCore = 0x000000A0,

        [EnumMember(Value = "PRO_WORKSTATION")]
        ProWorkstation = 0x000000A1,

        [EnumMember(Value = "PRO_WORKSTATION_N")]
        ProWorkstationN = 0x000000A2,

        /// <summary>
        /// Single gaps continue through this range: 0xA3, 0xA6, 0xA7, 0xAA, 0xAD, 0xAE, 0xB0, 0xB1,
        /// 0xB5, 0xB8, 0xBE, 0xC1 and 0xC9 all lack a member.
        /// </summary>
        [EnumMember(Value = "PRO_FOR_EDUCATION")]
        ProForEducation = 0x000000A4,

        [EnumMember(Value = "PRO_FOR_EDUCATION_N")]
        ProForEducationN = 0x000000A5,

        [EnumMember(Value = "AZURE_SERVER_CORE")]
        AzureServerCore = 0x000000A8,

        [EnumMember(Value = "AZURE_NANO_SERVER")]
        AzureNanoServer = 0x000000A9,

        [EnumMember(Value = "ENTERPRISEG")]
        Enterpriseg = 0x000000AB,

        [EnumMember(Value = "ENTERPRISEGN")]
        Enterprisegn = 0x000000AC,

        [EnumMember(Value = "SERVERRDSH")]
        Serverrdsh = 0x000000AF,

        [EnumMember(Value = "CLOUD")]
        Cloud = 0x000000B2,

        [EnumMember(Value = "CLOUDN")]
        Cloudn = 0x000000B3,

        [EnumMember(Value = "HUBOS")]
        Hubos = 0x000000B4,

        [EnumMember(Value = "ONECOREUPDATEOS")]
        Onecoreupdateos = 0x000000B6,

        [EnumMember(Value = "CLOUDE")]
        Cloude = 0x000000B7,

        [EnumMember(Value = "IOTOS")]
        Iotos = 0x000000B9,

        [EnumMember(Value = "CLOUDEN")]
        Clouden = 0x000000BA,

        [EnumMember(Value = "IOTEDGEOS")]
        Iotedgeos = 0x000000BB,

        [EnumMember(Value = "IOTENTERPRISE")]
        Iotenterprise = 0x000000BC,

        [EnumMember(Value = "LITE")]
        Lite = 0x000000BD,

        [EnumMember(Value = "IOTENTERPRISE_S")]
        IotenterpriseS = 0x000000BF,

        [EnumMember(Value = "XBOX_SYSTEMOS")]
        XboxSystemos = 0x000000C0,

        [EnumMember(Value = "XBOX_GAMEOS")]
        XboxGameos = 0x000000C2,

        [EnumMember(Value = "XBOX_ERAOS")]
        XboxEraos = 0x000000C3,

        [EnumMember(Value = "XBOX_DURANGOHOSTOS")]
        XboxDurangohostos = 0x000000C4,

        [EnumMember(Value = "XBOX_SCARLETTHOSTOS")]
        XboxScarletthostos = 0x000000C5,

        [EnumMember(Value = "XBOX_KEYSTONE")]
        XboxKeystone = 0x000000C6,

        [EnumMember(Value = "AZURE_SERVER_CLOUDHOST")]
        AzureServerCloudhost = 0x000000C7,

        [EnumMember(Value = "AZURE_SERVER_CLOUDMOS")]
        AzureServerCloudmos = 0x000000C8,

        /// <summary>
        /// Cloudeditionn (0xCA, 202) is listed before Cloudedition (0xCB, 203) because the listing
        /// follows numeric order, not name order; since every member has an explicit value, moving
        /// lines changes no number.
        /// </summary>
        [EnumMember(Value = "CLOUDEDITIONN")]
        Cloudeditionn = 0x000000CA,

        [EnumMember(Value = "CLOUDEDITION")]
        Cloudedition = 0x000000CB,

        /// <summary>
        /// The values leap from 0xCB (203) to 0x196 (406), leaving 0xCC to 0x195 unnamed. A member
        /// added after Cloudedition without an initializer would take the previous value plus one,
        /// 0xCC, so a new member should state its value explicitly as all of these do.
        /// </summary>
        [EnumMember(Value = "AZURESTACKHCI_SERVER_CORE")]
        AzurestackhciServerCore = 0x00000196,

        [EnumMember(Value = "DATACENTER_SERVER_AZURE_EDITION")]
        DatacenterServerAzureEdition = 0x00000197,

        /// <summary>
        /// This member and DatacenterServerAzureEdition sit at 0x198 and 0x197 (408 and 407); a new
        /// member reusing any existing number would share it with that member, and a number cast
        /// back could then not tell the two apart.
        /// </summary>
        [EnumMember(Value = "DATACENTER_SERVER_CORE_AZURE_EDITION")]
        DatacenterServerCoreAzureEdition = 0x00000198,

        /// <summary>
        /// 0xABCDABCD is 2,882,382,797, above int.MaxValue (2,147,483,647), so this literal
        /// compiles only because the base type is uint; read as a signed 32-bit int the same bits
        /// are -1,412,584,499, so a code handled as int must be converted through uint to match
        /// this member.
        /// </summary>
        [EnumMember(Value = "UNLICENSED")]
        Unlicensed = 0xABCDABCD
    }
}
