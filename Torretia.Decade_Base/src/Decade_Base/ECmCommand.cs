namespace Torretia.Decade_Base
{
    /// <summary>
    /// Cell commands the driver sends with SendDCCommand. The value word packs the channel and
    /// the new value (MAKEDWORD(channel, value)); double-valued commands carry the value apart.
    /// They follow eCmCmd_Base_Decade, below the requests 11055 to 11057, so they never meet the
    /// common detector commands (2 to 250).
    /// </summary>
    public enum ECmCommand
    {
        eCmCmd_Base_Decade = 11000,
        eCmCmd_SetCellOn,
        eCmCmd_SetCellMode,
        eCmCmd_SetCellPulseExMode,
        eCmCmd_SetDCPot,
        eCmCmd_SetDCCurrentRange,
        eCmCmd_SetPulseCurrentRange,
        eCmCmd_SetDCOutputFilterFrq,
        eCmCmd_SetPulseOutputFilterFrq,
        eCmCmd_SetOutputCompen,
        eCmCmd_SetDCOutputOffset,
        eCmCmd_SetDCOutputPolarity,
        eCmCmd_SetPulseOutputOffset,
        eCmCmd_SetPulseOutputPolarity,
        eCmcmd_SetDCDataRate,
        eCmCmd_SetTTOperation,
        eCmCmd_CellAZ
    }
}
