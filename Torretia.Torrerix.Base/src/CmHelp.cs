using System.IO;

namespace Torretia.Torrerix.Base
{
    /// <summary>
    /// Finds the help of the driver's pages.
    /// </summary>
    public class CmHelp
    {
        /// <summary>
        /// The help file lies next to the driver and has its name: "…\Drv.dll" gives "…\Drv.chm".
        /// </summary>
        public static string GetUIHelpPath(string sAssemblyPath)
        {
            return Path.ChangeExtension(sAssemblyPath, ".chm");
        }
    }
}
