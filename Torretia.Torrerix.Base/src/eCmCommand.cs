namespace Torretia.Torrerix.Base
{
    /// LC module commands. Used in many methods to specify the action to perform.

    public enum eCmCommand
    {
        /// <summary>
        /// eInvalid is pinned to -1 so the implicit values start at zero. eHold is 0, eContinue 1,
        /// and so on up to eSetValvePos at 12. Inserting or reordering members renumbers every
        /// later command, so add new ones only at the end.
        /// </summary>
        eInvalid = -1,
		/// Instructs the LC to pause operation; it will hold a gradient and pause a signal. 
		/// It can be resumed again with eContinue.
		eHold,
		/// Instructs the LC to continue operation; this releases eHold.

		eContinue,
		/// Injects the samples.
		eInject,
		/// Perform an autozero action for a UV or RI detector.
		eAutoZero, 
		/// Change the wavelength of a UV detector.
		eSetWL,
		/// Takes enum eDOut as an index, and enum eEventState (DO_OFF or DO_ON) as a value.
		eSetEvent,
		/// Turn the lamp in a UV detector on or off, depending on the value. Possible values are eDOut.DO_ON, eDOut.DO_OFF.
		eLampOn, 
		/// Turn the lamp in a UV detector off. Same as eSetLamp with eDOut.DO_OFF. Added for symmetry.
		eLampOff,
		/// Signals the pump to begin the flow-off retetntion time.
		eRetentionZeroCrossed,
		/// Set the chromatography fluid selection of an FRC-100.
		eSetComponent,
		/// Change the flow-rate.
		eSetFlow,
		/// Change the set temperature.
		eSetTemperature, 
        /// SetValvePos, CmConstants.cASModule_D_ActiveNeedleSide = 0,
        /// CmConstants.cASModule_D_LowerPosition = 3,
        /// CmConstants.cASModule_D_UpperPosition = 4,
        /// CmConstants.cASModule_D_NeedleOutsideVial = 5,
        /// CmConstants.cASModule_D_NeedleInVial =6,
        eSetValvePos
    }
}
