namespace Torretia.Torrerix.Base
{
    /// <summary>
    /// The category of one particular instrument.
    /// </summary>
    public enum eInstrCategory
    {
        /// <summary>
        /// Unknown instrument.
        /// </summary>
        eUnknown = 0,
        
        /// <summary>
        /// A pump / a device pumping mobile phase.
        /// </summary>
        ePump = 1,
        
        /// <summary>
        /// A detector / a device measuring a signal.
        /// </summary>
        eDetector = 2,
        
        /// <summary>
        /// A PDA detector.
        /// </summary>
        ePDADetector = 3,
        
        /// <summary>
        /// A sampler / a device dosing analysis solution.
        /// </summary>
        eSampler = 4,
        
        /// <summary>
        /// A system controller.
        /// </summary>
        eSystemController = 5,
        
        /// <summary>
        /// An oven device.
        /// </summary>
        eOven = 6,
        
        /// <summary>
        /// A switching valve device.
        /// </summary>
        eValve = 7,

        /// <summary>
        /// A fraction collector device.
        /// </summary>
        eFC = 8,
        
        /// <summary>
        /// An instrument of an unspecific category.
        /// </summary>
        eOther = 11,

        /// <summary>
        /// A Mass Spectrometer driver.
        /// </summary>
        eMc = 99
    }
}
