namespace Torretia.Torrerix.Base
{
    /// <summary>
    /// The different exposure patterns for data acquisition.
    /// </summary>
    public enum eTriggerType
    {
        /// <summary>
        /// Do not trigger. Equates to Trigger-on-Zero-Conc in Toccata.
        /// </summary>
        TriggerNone = 0,  

        /// <summary>
        /// Trigger data when H:INJECT host command is issued. Similar to start at injection in DAD-controlled software like Toccata.
        /// </summary>
        TriggerManual= 1, 
        
        /// <summary>
        /// Trigger data acquisition when the external start input triggers. In Chromeleon terms: 
        /// When REAL TIME status goes from Not Ready to Ready.
        /// </summary>
        TriggerExternal = 2, 
       
        /// <summary>
        /// Trigger data acquisition when DirectDL is ready. (Autosampler needles are down in Ready-state.)
        /// </summary>
        TriggerDirectDL = 3 
    };
}
