namespace Torretia.Torrerix.Base
{
	using System;

	/// Enum defines all available commands. Used by clients in the CM_cmdQueue.
	/// <seealso cref="CM_cmdQueue"/>

    public enum eCmCommands 
    {
        eCmCmd_Unknown = -1,

        eCmCmd_Base = 0,
        ///         INPUT   sArgArray[1]    = Dev. Address
        ///                 sArgArray[2]    = Param. Number
        ///                 
        ///                 dParam          = value
   
        eCmCmd_SetValue,         

        eCmCmd_Autozero,

        eCmCmd_GetGLP,

        /// Command to send the method info and sequence info to parameter-connected devices.
        eCmCmd_SetMethodInfo,

        /// Command to send the data collection settings to parameter-connected devices.
        eCmCmd_SetDCSettings,

        /// Command to send the data collection user flag to parameter-connected devices.
        eCmCmd_SetDCFlag,

        eCmCmd_Standby,

        eCmCmd_PowerUp,


        // Device Configure vs System Determination
        /// Command set settings.
        eCmCmd_GetConfigSettings,

        /// Command used for a SR2390 Emergency Shutdown Event.
        eCmCmd_Emergency,

        /// <summary>
        /// The implicit members above count from eCmCmd_Base = 0 up to eCmCmd_Emergency = 10. That
        /// leaves 11 unused and ResetError pinned at 12. Adding members above this line shifts
        /// their codes, and a twelfth addition would reach 12 and duplicate ResetError.
        /// </summary>
        eCmCmd_ResetError = 12,

        eCmCmd_DCUser = 100,
        eCmCmd_DCStartScan,

        /// <summary>
        /// Each device family starts on a multiple of 100, so its own commands should stay below
        /// the next base. For example, AS commands run from 200 to 299. eCmCmd_DCStartScan is
        /// implicitly 101.
        /// </summary>
        eCmCmd_Base_AS = 200, 
        eCmCmd_Base_Pump = 300, 
        eCmCmd_Base_Oven = 400,
        eCmCmd_Base_Valve = 500, 
        eCmCmd_Base_InjModule = 600,
        eCmCmd_Base_ASM = 700,  

        eCmCmd_Base_FRC = 800,  
        eCmCmd_Base_Det10D = 900,
        eCmCmd_Base_Det40D = 1000,
        eCmCmd_Base_Det50D = 1100,
        eCmCmd_Base_Det60D = 1200,
    }
}
