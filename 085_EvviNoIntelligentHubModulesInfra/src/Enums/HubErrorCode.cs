namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Enums
{
    /// <summary>
    /// Enumeration for hub config error code.
    /// </summary>
    public enum HubErrorCode
    {
        /// <summary>
        /// ERR_Server_Enrollment_Failed
        /// </summary>
        ERR_Server_Enrollment_Failed = 1011,

        /// <summary>
        /// ERR_Server_Invalid_Response
        /// </summary>
        ERR_Server_Invalid_Response = 1012,

        /// <summary>
        /// ERR_Http_Unknown - HTTP connection failed unexpectedly
        /// </summary>
        ERR_Http_Unknown = 1999,

        /// <summary>
        /// ERR_NotSupported_In_Silent_Enrollment - API flow is for UI Mode only, but command line parameter is for silent mode.
        /// </summary>
        ERR_NotSupported_In_Silent_Enrollment = 2001,

        /// <summary>
        /// ERR_DM_Enrollment_Failed - Most likely due to failure in GUEMAgent launch
        /// </summary>
        ERR_DM_Enrollment_Failed = 2002,

        /// <summary>
        /// ERR_Enrollment_Blocked - Enrollment is not allowed at the given time.
        /// </summary>
        ERR_Enrollment_Blocked = 2003,

        /// <summary>
        /// ERR_Save_Agent_Settings_Failed - GUEMAgent failed to save the agent configuration.
        /// </summary>
        ERR_Save_Agent_Settings_Failed = 2004,

        /// <summary>
        /// ERR_Agent_Initialization_Failed - GUEMAgent failed to initialize.
        /// </summary>
        ERR_Agent_Initialization_Failed = 2005,

        /// <summary>
        /// ERR_Set_Discovery_Reg_Key_Create_Failed
        /// </summary>
        ERR_Set_Discovery_Reg_Key_Create_Failed = 2006,

        /// <summary>
        /// ERR_Eula_Declined_By_User
        /// </summary>
        ERR_Eula_Declined_By_User = 2007,

        /// <summary>
        /// ERR_Get_Enrollment_Cert_Subject_Failed
        /// </summary>
        ERR_Get_Enrollment_Cert_Subject_Failed = 2008,

        /// <summary>
        /// ERR_Enrollment_Cert_Not_Found
        /// </summary>
        ERR_Enrollment_Cert_Not_Found = 2009,

        /// <summary>
        /// ERR_User_Canceled_Enrollment
        /// </summary>
        ERR_User_Canceled_Enrollment = 2010,

        /// <summary>
        /// ERR_Request_Unhandled
        /// </summary>
        ERR_Request_Unhandled = 2011,

        /// <summary>
        /// ERR_Hmac_Retrieval_Failed - Most likely due to the enrollment window not being open.
        /// </summary>
        ERR_Hmac_Retrieval_Failed = 2012,

        /// <summary>
        /// ERR_Silent_Enrollment_Parameter_Absent - -gs parameter is not passed while invoking silent enrollment
        /// </summary>
        ERR_Silent_Enrollment_Parameter_Absent = 2013,

        /// <summary>
        /// ERR_UI_Error
        /// </summary>
        ERR_UI_Error = 2014,

        /// <summary>
        /// ERR_SAML_Failed
        /// </summary>
        ERR_SAML_Failed = 2015,

        /// <summary>
        /// ERR_Enrollment_In_Progress
        /// </summary>
        ERR_Enrollment_In_Progress = 2016,

        /// <summary>
        /// ERR_Request_ImageMode
        /// </summary>
        ERR_Request_ImageMode = 2017,


        /// <summary>
        /// ERR_No_HMAC_In_Response
        /// </summary>
        ERR_No_HMAC_In_Response = 2018,

        /// <summary>
        /// ERR_Multi_User_Device_Staging_Not_Supported
        /// </summary>
        ERR_Multi_User_Device_Staging_Not_Supported = 2019,

        /// <summary>
        /// ERR_Server_Error
        /// </summary>
        ERR_Server_Error = 2020,

        /// <summary>
        /// ERR_Enrollment_Information_NotFound
        /// </summary>
        ERR_Enrollment_Information_NotFound = 2021,

        /// <summary>
        /// Error when enrollment fallback occurs but MDM has not applied the correct public certificate.
        /// </summary>
        ERR_HMAC_Authentication_Fallback = 2022,

        /// <summary>
        /// Error when device is enrolled with another MDM.
        /// </summary>
        ERR_Device_Enrolled_With_Another_Mdm = 2023,
    }
}
