namespace Torretia.LanBrowseWindow
{
    /// <summary>
    /// The device category of one slot of an ASM2.2L unit, as its identify answer lists them.
    /// </summary>
    public enum Asm2DeviceCategory
    {
        /// <summary>
        /// Empty slot.
        /// </summary>
        None = 0,
        /// <summary>
        /// Isocratic pump.
        /// </summary>
        A11 = 1,
        /// <summary>
        /// Gradient pump.
        /// </summary>
        A21 = 2,
        /// <summary>
        /// UV detector line.
        /// </summary>
        Aline = 3,
        /// <summary>
        /// Valve line.
        /// </summary>
        Vline = 4
    }
}
