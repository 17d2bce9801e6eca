namespace Torretia.LanBrowseWindow
{
    /// <summary>
    /// The instrument category a device reports as the first field of its identify answer.
    /// The numbers are those of eInstrCategory in Torretia.Torrerix.Base.
    /// </summary>
    public enum InstCategory
    {
        /// <summary>
        /// No category: a filter with it takes every category.
        /// </summary>
        NotDefined = 0,
        /// <summary>
        /// Pump (eInstrCategory.ePump).
        /// </summary>
        PumpI = 1,
        /// <summary>
        /// UV or electrochemical detector (eInstrCategory.eDetector).
        /// </summary>
        UV = 2,
        /// <summary>
        /// Autosampler (eInstrCategory.eSampler).
        /// </summary>
        As = 4,
        /// <summary>
        /// Device found with the oven request (eInstrCategory.eOven).
        /// </summary>
        Detect = 6,
        /// <summary>
        /// Switching valve (eInstrCategory.eValve).
        /// </summary>
        KValve = 7
    }
}
