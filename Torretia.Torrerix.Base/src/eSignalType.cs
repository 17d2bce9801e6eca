namespace Torretia.Torrerix.Base
{
	/// <summary>
	/// Available signal types.
	/// </summary>
	/// <remarks>To be used with eCmd GetSignalValue, for example.</remarks>
	public enum eSignalType
	{
		/// <summary>
		/// Undefined.
		/// </summary>
		eUndefined = 0,
		
		/// <summary>
		/// Usually a UV or Fluorimeter detector.
		/// </summary>
		eUV = 1,
		
		/// <summary>
		/// Usually a PDA detector.
		/// </summary>
		ePDA = 2,
		
		/// <summary>
		/// Usually an RI detector.
		/// </summary>
        eRI = 3,
		
		/// <summary>
		/// Temperature of columns,e.g.
		/// </summary>
        eTemperature = 4,
		
        /// <summary>
        /// Pressure of the pump.
        /// </summary>
		ePressure = 5,

        /// <summary>
        /// Amperometric detector.
        /// </summary>
        eAmperometric = 6
	}
}
