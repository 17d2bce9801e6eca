namespace Torretia.Torrerix.Base
{
	using System;


	/// <summary>
	/// Enum for the run status of a system.
	/// </summary>
	public enum eRunStatus
	{
        /// <summary>
        /// Not running at all.
        /// </summary>
		eRunStatus_NoRun = 0,
		
		/// <summary>
		/// Running, acquiring.
		/// </summary>
		eRunStatus_Run = 1,
		
		/// <summary>
		/// Waiting for H:Hold device commands.
		/// </summary>
        eRunStatus_WaitForTtrigger= 2,
		
        /// <summary>
        /// Keeping the baseline level at start.
        /// </summary>
        eRunStatus_Equilibrating = 3
	}
}
