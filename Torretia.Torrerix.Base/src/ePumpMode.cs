namespace Torretia.Torrerix.Base
{
	/// <summary>
	/// Pump modes enum.
	/// </summary>
    /// <remarks>
    /// For the future: the pump modes of the type ePumpMode_HPG_X will be
    /// translated into ePumpMode_HPG_A .. eHPG_D for the UI wherever
    /// the pump modes are displayed.
    /// </remarks>
	public enum ePumpMode
	{
		/// <summary>
		/// Pump is not initialized yet.
		/// </summary>
		ePumpMode_None = 0,
		
		/// <summary>
		/// LPG pump (low pressure gradient).
		/// </summary>
		ePumpMode_LPG = 1, // An LPG Quat pump.

		/// <summary>
		/// A quaternary HPG pump.
		/// </summary>
        ePumpMode_HPG = 2,
		
		/// <summary>
		/// A quaternary HPG pump.
		/// </summary>
        ePumpMode_HPG_A = 2, // An HPG Quat Pump
		
		/// <summary>
		/// Identical to ePumpMode_HPG - HPG mode, pump B.
		/// </summary>
        ePumpMode_HPG_B = 3, // An HPG Binary Pump
		
		/// <summary>
		/// Identical to ePumpMode_HPG - HPG mode, pump C.
		/// </summary>
		ePumpMode_HPG_C = 4, // An HPG Binary Pump
		
		/// <summary>
		/// Identical to ePumpMode_HPG - HPG mode, pump D.
		/// </summary>
		ePumpMode_HPG_D = 5, // An HPG Binary Pump
		
		/// <summary>
		/// Low pressure gradient pump. Low pressure gradient pump. The legacy of Chromeleon 6.2.
		/// </summary>
		ePumpMode_LPGbin = 6,
		
		/// <summary>
		/// Isocratic pump. No mobile phase is mixed in the valve.
		/// </summary>
		ePumpMode_Isobar = 7
	}
}
