namespace Torretia.Torrerix.Base
{
	/// <summary>
	/// Description of RequestType.
	/// </summary>
	public enum RequestType
	{
		/// <summary>
		/// Called as part of the device browser construction.
		/// Allows browser plugins to set filters in the device browser.
		/// </summary>
		eOnBrowse,
		
		/// <summary>
		/// Called after the user has selected one or more tree items
		/// Note: If this is called for only one tree item, then eOnBuildSubtree is not called.
		/// Allows browser plugins to display properties of the selected item, start actions,
		/// respond in passthrough and configuration mode, or to open dialogs.
		/// </summary>
		eOnSelected
	}
}
