namespace Torretia.Torrerix.Base
{
	using System;


	/// <summary>
	/// Enum for info regarding the pressure display units
	/// </summary>
    	
    public enum ePressureUnits
    {
		/// <summary>
		/// Pressure is displayed in units of PSI.
		/// </summary>
		ePressUnits_Psi = 0,
		
		/// <summary>
		/// Pressure is displayed in units of bar.
		/// </summary>
        ePressUnits_Bar = 1,
		
		/// <summary>
		/// Pressure is displayed in units of MPa.
		/// </summary>
		ePressUnits_MPa = 2,
	
        /// <summary>
        /// Hacky way to iterate over all elements.
        /// </summary>
        ePressUnits_Count = 3

    }
}
