using System;
using System.Diagnostics;

namespace Torretia.Torrerix.Base
{
    /// <summary>
    /// Debugging aids of the driver and its dialogs.
    /// </summary>
    public class CmDebug
    {
        /// <summary>
        /// In a debug build, offers to attach a debugger unless one is attached already. Where no
        /// debugger can be launched (Mono throws NotImplementedException) the caller goes on.
        /// </summary>
        public static void DebuggerLaunch()
        {
#if DEBUG
            if (Debugger.IsAttached)
            {
                return;
            }
            try
            {
                Debugger.Launch();
            }
            catch (NotImplementedException)
            {
            }
#endif
        }

        /// <summary>
        /// Reports a broken assumption in a debug build.
        /// </summary>
        public static void DebuggerAssert(bool bCondition)
        {
            Debug.Assert(bCondition);
        }
    }
}
