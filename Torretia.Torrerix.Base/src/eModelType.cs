namespace Torretia.Torrerix.Base
{
	using System;
    
    /// <summary>
    /// Enum defines all available instrument types.
    /// </summary>
    /// <remarks>
    /// See rLcInstrument construction for more information. Also, see default mapping
    /// in MB_r_instrument_receptor::determineModelTypeFor, when adding more instruments.
    /// </remarks>
    public enum eModelType
    {
        /// <summary>
        /// Values are fixed device identifiers, not a sequence, so never renumber them. eJSOven and
        /// eT1BasicOven both equal 183. Converting 183 to a name yields only one of them, and a
        /// switch cannot list both as separate cases.
        /// </summary>
        eUndefined = 0, 
        eSValves = 174,     // 1 bits. Serial ID is undefined for valves.
        ///The UVD 170S, pump UV detector
        ///Pump control needs to merge AP CALCS and assign the pulse corrected flow value into its
        ///HOST output parameter array in position 65 before it returns the data
        eS2550Det = 209,
        eS3950AS = 210, // 5, 6 bits
        eAS1AS = 211,   // 14, 15 bits
        eS1050Pump = 212, // 5, 15 bits. P3.02+ does not offer this option.
        eP1Pump = 213,  // 5, 14, 15 bits; chosen anyway to avoid pump pressure DLs
        eMW1Det = 214,    
        ePDA1Det = 216, // 0 bits on CAM P3.02+
        eP21SPump = 230, // 4, 5, 14, 15 bits. Macro controlled pump. Note. ID prior 4.3 was 184 and now 230.
        eJSOven = 183,
        eT1BasicOven = 183,
        eT1Oven = 228,
        eUVD21S = 239,          // The 170X on P4.02.
        eAS61LAS = 6714,        // The variable loop injector module (AS-61L). [6136 6520]
        eP21LPump = 6715,
        eP61LPump = 6716,
        eUVD21L = 6718,
        eDAD21LDet = 244,
        eMWD21LDet = 6719,
        eDAD61LDet = 6720,
        eCT21Oven = 6723,
        /// <summary>
        /// Several identifiers exceed 268 million, but all still fit the default int underlying
        /// type.
        /// </summary>
        eRID21L = 268396323,
        eAsm21L = 6713,         // Autosampler Module. [3785 4216 5160]
        eAsm22L = 268396307,    // Autosampler Module. [4747 5413 6368]
        eDecadeElite  = 268370501,
        eDecadeLite   = 268370502,
        eDecadeRoxy   = 268370503
    }
}
