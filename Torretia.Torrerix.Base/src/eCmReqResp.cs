namespace Torretia.Torrerix.Base
{
	using System;

	/// Enum defines all available response types. Used by devices to set their response type.
	/// <seealso cref="CM_cmdQueue"/>

    public enum eCmReqResp 
    {
        /// <summary>
        /// The implicit members follow from 10000: Value is 10001, GLP 10002, DevicesInfo 10003,
        /// DCMethod 10004 and MethodInfo 10005. VersionInfo is pinned at 10007, so 10006 is unused,
        /// and the next two are 10008 and 10009.
        /// </summary>
        eCmReqResp_Base = 10000,         
        /// Instructs the device to respond with one double (HOST.ResultValue1); the value of
        /// the current parameter used to update the cache in the kernel.
        eCmReqResp_Value,                
        eCmReqResp_GLP,          
        /// Response to the Devices Info request used to build the DevicesInfo block in the BL database.
        eCmReqResp_DevicesInfo,   
        /// Instructs device to respond with the Data Collection Method Info,
        eCmReqResp_DCMethod,
        /// Instructs device to respond with the Method Info.
        eCmReqResp_MethodInfo,   
        eCmReqResp_VersionInfo = 10007,
        eCmReqResp_EZAutoPressure,
        eCmReqResp_DevicesInfoEx,

        eCmReqResp_User=11000,          

        /// <summary>
        /// The device bases are the eCmCommands bases offset by 10000. For example, the AS base is
        /// 10200 here and 200 there.
        /// </summary>
        eCmReqResp_Base_AS = eCmReqResp_Base + 200,
        eCmReqResp_Base_Pump = eCmReqResp_Base + 300,
        eCmReqResp_Base_Oven = eCmReqResp_Base + 400,
        eCmReqResp_Base_Valve = eCmReqResp_Base + 500,
        eCmReqResp_Base_InjModule = eCmReqResp_Base + 600,
        eCmReqResp_Base_ASM = eCmReqResp_Base + 700, 
        eCmReqResp_Base_FRC = eCmReqResp_Base + 800, 
        eCmReqResp_Base_Det10D = eCmReqResp_Base + 900,
        eCmReqResp_Base_Det40D = eCmReqResp_Base + 1000,
        eCmReqResp_Base_Det50D = eCmReqResp_Base + 1100,
        eCmReqResp_Base_Det60D = eCmReqResp_Base + 1200
    }
}
