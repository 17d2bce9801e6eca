namespace Torretia.Torrerix.Base
{
	using System;

    /// <summary>
    /// Enum defines all available events. Not to be confused with DataOut events in DatOutIndex.
    /// </summary>
    public enum eCmEvents
    {
        /// <summary>
        /// Values are explicit and have gaps, so each new event needs a number that is not in use.
        /// </summary>
        eHold = 0,
        eUnHold = 1,
        /// Event used for a SR2390 Emergency Shutdown Event.
        eEmergency = 5,
        eAZDone = 11,
        eTemperatureReady = 12,
        eReady = 13
    }
}
