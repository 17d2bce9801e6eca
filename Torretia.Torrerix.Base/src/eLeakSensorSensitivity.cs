namespace Torretia.Torrerix.Base
{
	/// <summary>
	/// A physical event triggering a increase or decrease of the physical leak sensor threshold.
	/// </summary>
	public enum eLeakSensorSensitivity
	{
		/// <summary>
		/// Physical event trigges switching the sensitivity off entirely.
		/// </summary>
        LS_OFF = 0,		
        
		/// <summary>
		/// Physical event trigges switching the leak sensor into low sensitivity mode.
		/// </summary>
        LS_LOW ,  
        
		/// <summary>
		/// Physical event trigges switching the leak sensor into medium sensitivity mode.
		/// </summary>
		LS_MEDIUM  ,
        
		/// <summary>
		/// Physical event trigges switching the leak sensor into high sensitivity mode.
		/// </summary>
		LS_HIGH ,
                
		/// <summary>
		/// last sensitivity. Do not use for configs.
		/// </summary>
        LS_Last  
	}
}
