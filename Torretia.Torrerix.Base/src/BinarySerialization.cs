using System;
using System.Drawing;

namespace Torretia.Torrerix.Base
{
    /// <summary> 
    /// Serializes and deserializes different data types and strings into 
    /// one common byte array. 
    /// </summary> 
    public class BinarySerialization
    {
        /// <summary>
        /// Owned buffer, grown in steps; its length can exceed Size, so only the first Size bytes
        /// are valid data.
        /// </summary>
        private byte[] m_btArray;
        private int m_iOffset;
        /// <summary>
        /// Count of bytes written by Add; reading with Get moves m_iOffset but never changes this.
        /// </summary>
        private int m_iSize;
        
        // additional fields to isolate new growing up of the array on every Add function
        private int     m_iMaxSize;   // maximal size of the array
        /// <summary>
        /// Extra slack added on each growth so a run of small Add calls does not resize the buffer
        /// every time.
        /// </summary>
        private int     m_iGrowUp;   // on some limit we will grow up array by this value in bytes

        /// <summary>
        /// Size of the assembled data.
        /// </summary>
        public int Size { get { return (m_iSize); } }

        /// <summary>
        /// Offset of the adding of next item.
        /// </summary>
        public int Offset { get { return(m_iOffset); } }

        /// <summary>
        /// Array holding serialized data.
        /// </summary>
        public byte[] Array { get { return (m_btArray); } }

        public BinarySerialization()
        {
            // init grow up to return back known size
            m_iGrowUp = 100;
            // reset fields
            m_iMaxSize = m_iGrowUp;
            // Starts with 100 bytes of capacity and no data.
            m_btArray = new byte[m_iMaxSize];
            m_iSize = 0;
            m_iOffset = 0;
        }
        /// <summary>
        /// Wraps a copy of received data for reading; iOffset is where the first Get starts, and
        /// the copy keeps the caller's array untouched.
        /// </summary>
        public BinarySerialization(byte[] btArray, int iOffset)
        {
            m_iGrowUp = 100;
            // reset fields
            m_iSize = m_iMaxSize = btArray.Length;
            m_iOffset = iOffset;
            m_btArray = new byte[m_iMaxSize];

            System.Buffer.BlockCopy(btArray, 0, m_btArray, 0, m_iSize);
        }
        // check if the it will hit the current size of the array
        // it will increase by the grow up the size
        private void CheckSize(int iItemSize)
        {
            // Grows only when the next item would pass capacity. For example, offset 98 and an 8
            // byte double give 106 > 100, so capacity becomes 100 + 8 + 100 = 208.
            if ((m_iOffset + iItemSize) > m_iMaxSize)
            {
                // grow up the array
                m_iMaxSize += (iItemSize + m_iGrowUp);
                // Resize keeps the existing bytes and zero-fills the new tail.
                System.Array.Resize(ref m_btArray, m_iMaxSize);
            }
        }

        #region Interface to get/set int

        /// <summary>Serializes and adds an Int32 to the existing data set.</summary>
        /// <param name="iVal">[Input] value to add in serial data</param>
        public void Add(int iVal)
        {
            CheckSize(sizeof(int));
            // CheckSize must run before Serialize, because the static writers never grow the
            // array.
            m_iSize += BinarySerializationEx.Serialize(iVal, ref m_btArray, ref m_iOffset);
        }

        /// <summary>Deserializes an Int32.</summary>
        /// <param name="iVal">[Output]result is returned by this variable</param>
        /// <returns><see cref="int"/> Value added as result</returns>
        public int Get(ref int iVal)
        {
            // Get reads from the current offset and moves it on, so values must be read in the
            // same order and with the same types as they were added.
            BinarySerializationEx.DeSerialize(ref iVal, m_btArray, ref m_iOffset);
            return (iVal);
        }

        #endregion

        #region Unsigned short

        /// <summary>Serializes and adds an unsigned short to the existing data set.	</summary>
        /// <param name="usVal">[Input] value to add in serial data</param>
        public void Add(ushort usVal)
        {
            // Reserves four bytes though a ushort writes two; it only gives extra headroom.
            CheckSize(4);
            m_iSize += BinarySerializationEx.Serialize(usVal, ref m_btArray, ref m_iOffset);
        }

        /// <summary>Deserializes an unsigned short.</summary>
        /// <param name="usVal">[Output]result is returned by this variable</param>
        /// <returns><see cref="ushort"/> Value added as result</returns>
        public ushort Get(ref ushort usVal)
        {
            BinarySerializationEx.DeSerialize(ref usVal, m_btArray, ref m_iOffset);
            return (usVal);
        }
        #endregion

        #region unsigned int

        /// <summary>Serializes and adds an unsigned int to the existing data set.	</summary>
        /// <param name="uiVal">[Input] value to add in serial data</param>
        public void Add(uint uiVal)
        {
            CheckSize(sizeof(uint));
            m_iSize += BinarySerializationEx.Serialize(uiVal, ref m_btArray, ref m_iOffset);
        }

        /// <summary>Deserializes an unsigned int.</summary>
        /// <param name="uiVal">[Output]result is returned by this variable</param>
        /// <returns><see cref="uint"/> Value added as result</returns>
        public uint Get(ref uint uiVal)
        {
            BinarySerializationEx.DeSerialize(ref uiVal, m_btArray, ref m_iOffset);
            return (uiVal);
        }
        #endregion

        #region Bool

        /// <summary>Serializes and adds a bool to the existing data set.</summary>
        /// <param name="bVal">[Input] value to add in serial data</param>
        public void Add(bool bVal)
        {
            CheckSize(sizeof(bool));
            m_iSize += BinarySerializationEx.Serialize(bVal, ref m_btArray, ref m_iOffset);
        }

        /// <summary>Deserializes a bool.</summary>
        /// <param name="bVal">[Output]result is returned by this variable</param>
        /// <returns><see cref="bool"/> Value added as result</returns>
        public bool Get(ref bool bVal)
        {
            BinarySerializationEx.DeSerialize(ref bVal, m_btArray, ref m_iOffset);
            return (bVal);
        }
        #endregion

        #region Double
        /// <summary> Serializes and adds a double to the existing data set.</summary>
        /// <param name="dVal">[Input] value to add in serial data</param>
        public void Add(double dVal)
        {
            CheckSize(sizeof(double));
            m_iSize += BinarySerializationEx.Serialize(dVal, ref m_btArray, ref m_iOffset);
        }

        /// <summary>Deserializes a double.</summary>
        /// <param name="dVal">[Output]result is returned by this variable</param>
        /// <returns><see cref="double"/> Value added as result</returns>
        public double Get(ref double dVal)
        {
            BinarySerializationEx.DeSerialize(ref dVal, m_btArray, ref m_iOffset);
            return (dVal);
        }
        #endregion

        #region String
        /// <summary>Serializes and adds a string to the existing data set</summary>
        /// <param name="str">[Input] value to add in serial data</param>
        /// <param name="iMaxLen">[Input] Maximal length of the string</param>
        public void Add(string str, int iMaxLen)
        {
            // Room for the full fixed width of the field, twice iMaxLen bytes.
            CheckSize(iMaxLen*2);
            // A string that is too long makes Serialize return -1 and write nothing, so Size then
            // shrinks by one and no longer matches the data.
            m_iSize += BinarySerializationEx.Serialize(str, iMaxLen , ref m_btArray, ref m_iOffset);
        }
        /// <summary>
        /// Deserializes a string.
        /// </summary>
        /// <param name="sVal">[Output]result is returned by this variable</param>
        /// <param name="iMaxLen"> [Input] Maximum test size</param>
        /// <returns><see cref="string"/> Value added as result</returns>
        public string Get(ref string sVal, int iMaxLen)
        {
            BinarySerializationEx.DeSerialize(ref sVal, iMaxLen, m_btArray, ref m_iOffset);
            return (sVal);
        }

        /// <summary>
        /// Deserializes a string.
        /// </summary>
        /// <param name="sVal">[Output]result is returned by this variable</param>
        /// <param name="iMaxLen"> [Input] Maximum test size</param>
        /// <returns><see cref="string"/> Value added as result</returns>
        public string GetEx(ref string sVal, int iMaxLen)
        {
            // Uses the reader that cuts the text at the first null character.
            BinarySerializationEx.DeSerializeEx(ref sVal, iMaxLen, m_btArray, ref m_iOffset);
            return (sVal);
        }
        #endregion

        #region Byte array
        /// <summary>Serializes and adds an array of bytes to the existing data.	</summary>
        /// <param name="btArr">[Input] value to add in serial data</param>
        public void Add(byte[] btArr)
        {
            CheckSize(btArr.Length);
            m_iSize += BinarySerializationEx.Serialize(btArr, ref m_btArray, ref m_iOffset);
        }

        /// <summary>Deserializes an array of bytes.</summary>
        /// <param name="btArr">[Output] Array to receive data</param>
        /// <returns><see cref="byte[]"/> Array with result. </returns>
        public byte[] Get(ref byte[] btArr)
        {
            // btArr must be preallocated to the expected length; its length decides how much is
            // read.
            BinarySerializationEx.DeSerialize(ref btArr, m_btArray, ref m_iOffset);
            return (btArr);
        }
        #endregion

        #region Array of bool
        /// <summary>Serializes and adds an array of bools to the existing data.	</summary>
        /// <param name="bArr">[Input] value to add in serial data</param>
        public void Add(bool[] bArr)
        {
            // Reserves one byte per bool, the same as the bytes written.
            CheckSize(bArr.Length);
            m_iSize += BinarySerializationEx.Serialize(bArr, ref m_btArray, ref m_iOffset);
        }

        /// <summary>Deserializes an array of bools.</summary>
        /// <param name="bArr">[Output] Array to receive data</param>
        /// <returns><see cref="bool[]"/> Array with result. </returns>
        public bool[] Get(ref bool[] bArr)
        {
            BinarySerializationEx.DeSerialize(ref bArr, m_btArray, ref m_iOffset);
            return (bArr);
        }
        #endregion

        #region Array of chars
        /// <summary>Serializes and adds an array of char to the existing data.	</summary>
        /// <param name="ChArray">[Input] value to add in serial data</param>
        public void Add(char[] ChArray)
        {
            CheckSize(2*ChArray.Length); // unicode encoding requires 2 bytes per character
            m_iSize += BinarySerializationEx.Serialize(ChArray, ref m_btArray, ref m_iOffset);
        }

        /// <summary>Deserializes an array of char.</summary>
        /// <param name="chArr">[Output] Array to receive data</param>
        /// <returns><see cref="char[]"/> Array with result. </returns>
        public char[] Get(ref char[] chArr)
        {
            BinarySerializationEx.DeSerialize(ref chArr, m_btArray, ref m_iOffset);
            return (chArr);
        }
        #endregion

        #region Array of ints
        /// <summary>Serializes and adds an array of int to the existing data.	</summary>
        /// <param name="piArray">[Input] value to add in serial data</param>
        public void Add(int[] piArray)
        {
            // Four bytes per int, matching the serialized size.
            CheckSize(piArray.Length * 4);
            m_iSize += BinarySerializationEx.Serialize(piArray, ref m_btArray, ref m_iOffset);
        }

        /// <summary>Deserializes an array of ints.</summary>
        /// <param name="piArr">[Output] Array to receive data</param>
        /// <returns><see cref="int[]"/> Array with result. </returns>
        public int[] Get(ref int[] piArr)
        {
            BinarySerializationEx.DeSerialize(ref piArr, m_btArray, ref m_iOffset);
            return (piArr);
        }
        #endregion

        #region Array of doubles
        /// <summary>Serializes and adds an array of double to the existing data.	</summary>
        /// <param name="pdArray">[Input] value to add in serial data</param>
        public void Add(double[] pdArray)
        {
            // Eight bytes per double, matching the serialized size.
            CheckSize(pdArray.Length * 8);
            m_iSize += BinarySerializationEx.Serialize(pdArray, ref m_btArray, ref m_iOffset);
        }

        /// <summary>Deserializes an array of doubles.</summary>
        /// <param name="pdArr">[Output] Array to receive data</param>
        /// <returns><see cref="double[]"/> Array with result. </returns>
        public double[] Get(ref double[] pdArr)
        {
            BinarySerializationEx.DeSerialize(ref pdArr, m_btArray, ref m_iOffset);
            return (pdArr);
        }
        #endregion
    }
    /// <summary>
    /// Universal command info class as base of all commands passed by the system
    /// For the original compatibility all fields should be set as public and should not 
    /// exceed the command size.
    /// int         m_iCmdId;                   Machine command/id  
	/// int         m_CmdIntValue;              Simple storage for integer data
    /// double      m_CmdDoubleValue;           Simple storage fro double data (can be used to represent various physical units in upper user data) 
	/// ByteArr     m_CmdArrayData;             Usually used to store serialized user objects.
    /// eCmCmdType  m_eCmdType;					type of command
    /// </summary>

    public class CmCommandInfoBase
    {
        /// <summary> identification number of command </summary>
        public int m_iCmdId;
        // query type of command
        eCmCmdType m_eCmdType;
        // Storage of int value
        int m_CmdIntValue;
        // Storage of double value
        double m_CmdDoubleValue;
        /// <summary> 
        /// placeholder to store serialized custom made objects
        /// </summary>
        byte[] m_CmdArrayData;

        /// <summary>
        /// Default constructor
        /// </summary>
        public CmCommandInfoBase()
        {
            // eCmCmdType_Undef marks a command that carries no value.
            m_iCmdId = 0;
            m_eCmdType = eCmCmdType.eCmCmdType_Undef;
            m_CmdIntValue = 0;
            m_CmdDoubleValue = 0.0;
            m_CmdArrayData = null;
        }

        /// <summary>
        /// Constructor with int passed as the value
        /// </summary>
        /// <param name="iCmCommand">command id</param>
        /// <param name="iCmdValue">parameter to transfer</param>
        public CmCommandInfoBase(int iCmCommand, int iCmdValue)
        {
            m_iCmdId = iCmCommand;
            m_eCmdType = eCmCmdType.eCmCmdType_Int;
            m_CmdIntValue = iCmdValue;
            m_CmdDoubleValue = 0.0;
            m_CmdArrayData = null;
        }
        /// <summary>
        /// Constructor with double transferred as the value
        /// </summary>
        /// <param name="iCmCommand">command id</param>
        /// <param name="dCmdValue">parameter to transfer</param>
        public CmCommandInfoBase(int iCmCommand, double dCmdValue)
        {
            m_iCmdId = iCmCommand;
            m_eCmdType = eCmCmdType.eCmCmdType_Double;
            m_CmdIntValue = 0;
            m_CmdDoubleValue = dCmdValue;
            m_CmdArrayData = null;
        }
        /// <summary>
        /// Constructor with byte array transferred as the value
        /// </summary>
        /// <param name="iCmCommand">command id</param>
        /// <param name="arr">array of bytes to transfer</param>
        public CmCommandInfoBase(int iCmCommand, byte[] arr)
        {
            m_iCmdId = iCmCommand;
            m_eCmdType = eCmCmdType.eCmCmdType_Array;
            m_CmdIntValue = 0;
            m_CmdDoubleValue = 0.0;
            // Takes a copy so later changes to the caller's array do not change the command. A
            // null arr throws here.
            m_CmdArrayData = new byte[arr.Length];
            Buffer.BlockCopy(arr, 0, m_CmdArrayData, 0, arr.Length);
        }
        /// <summary>
        /// Constructor with mixed args transferred as the value
        /// </summary>
        /// <param name="iCmCommand">command id</param>
        /// <param name="iCmdValue">int to transfer</param>
        /// <param name="dCmdValue">double to transfer</param>
        public CmCommandInfoBase(int iCmCommand, int iCmdValue, double dCmdValue)
        {
            m_iCmdId = iCmCommand;
            m_eCmdType = eCmCmdType.eCmCmdType_Mixed;
            m_CmdIntValue = iCmdValue;
            m_CmdDoubleValue = dCmdValue;
            m_CmdArrayData = null;
        }
        /// <summary>
        /// Serialize current command into binary array.
        /// </summary>
        /// <param name="btArray">[Output] array filled with serialized command</param>
        /// <param name="iOffset">[In/Outp] Offset of current  place after the command</param>
        /// <returns>End offset of the command in the array or 0 if something wrong</returns>
        public virtual int PutToByteArray(ref byte[] btArray, ref int iOffset)
        {
            // Stays 0 on failure, so 0 tells the caller that nothing was appended.
            int iRetVal = 0;
            try
            {
                BinarySerialization Serializator = new BinarySerialization();

                // Fixed order on the wire: id, type, int, double, then the array if there is one.
                // The reader must follow it.
                Serializator.Add(m_iCmdId);
                Serializator.Add((int)m_eCmdType);
                Serializator.Add(m_CmdIntValue);
                Serializator.Add(m_CmdDoubleValue);

                // only if what to send
                if (m_CmdArrayData != null)
                {
                    Serializator.Add(m_CmdArrayData);
                }

                // need to resize array
                Array.Resize<byte>(ref btArray, iOffset + Serializator.Size);
                // append to the output array
                System.Buffer.BlockCopy(Serializator.Array, 0, btArray, iOffset, Serializator.Size);
                // offset of the next command if any
                iRetVal = iOffset + Serializator.Size;
                // next command offset after 
                iOffset += Serializator.Size;
            }
            catch (ArgumentOutOfRangeException )
            {
                // this also can be thrown by the Resize function
            }
            return (iRetVal);
        }
    }

    /// <summary>
    /// Communication server names
    /// </summary>
    public class CmDeviceCommIds
    {

        /// <summary>
        /// Communication server names defines
        /// </summary>
        public static string sAS3950CommId = "S3950";
        public static string sAS1CommId = "AS-1";
        public static string sAS61CommId = "AS6.1L";
        public static string sP21LCommId = "P21L";
        public static string sP61LCommId = "P61L";
        public static string sP1CommId = "P-1";
        public static string s10PCommId = "10P";
        public static string s20PCommId = "20P";
        public static string sP21SCommId = "P2.1S";
        public static string sP41SCommId = "P4.1S";
        public static string sS1050CommId = "S1050";
        public static string s2550CommId = "S2550";
        public static string sMW1CommId = "MW-1";
        public static string sUVD21LCommId = "UVD21L";
        public static string sUVD21SCommId = "UVD2.1S";
        public static string sPDA1LCommId = "PDA-1";
        public static string sMWD21LCommId = "MWD2.1L";
        public static string sDAD21LCommId = "DAD2.1L";
        public static string sDAD61LCommId = "DAD6.1L";
        public static string sRID21LCommId = "RID2.1L";
        public static string sT1OvenCommId = "T-1";
        public static string sCT21OvenCommId = "CT2.1";
        public static string sVU41ValveCommId = "VU4.1";
        public static string sDecadeCommId = "DECADE";


        /// <summary> This function returns file name filter according set of available device servers</summary>
        /// <param name="ModelType">model of the device</param>
        /// <returns>communication id</returns>
        public static string GetFilterString(eModelType ModelType)
        {
            // Maps each model to its communication server id.
            switch (ModelType)
            {
                case eModelType.eS3950AS:
                    return sAS3950CommId;
                case eModelType.eAS1AS:
                    return sAS1CommId;
                case eModelType.eAS61LAS:
                    return sAS61CommId;
                case eModelType.eP21LPump:
                    return sP21LCommId;
                case eModelType.eP61LPump:
                    return sP61LCommId;
                case eModelType.eS1050Pump:
                    return sS1050CommId;
                case eModelType.eS2550Det:
                    return s2550CommId;
                case eModelType.eP1Pump:
                    return sP1CommId;
                case eModelType.eP21SPump:
                    return sP21SCommId;
                case eModelType.eUVD21S:
                    return sUVD21SCommId;
                case eModelType.eUVD21L:
                    return sUVD21LCommId;
                case eModelType.eDAD21LDet:
                    return sDAD21LCommId;
                case eModelType.eDAD61LDet:
                    return sDAD61LCommId;
                case eModelType.eMW1Det:
                    return sMW1CommId;
                case eModelType.eMWD21LDet:
                    return sMWD21LCommId;
                case eModelType.eRID21L:
                    return sRID21LCommId;
                case eModelType.eCT21Oven:
                    return sCT21OvenCommId;
                case eModelType.eT1Oven:
                    return sT1OvenCommId;
                case eModelType.ePDA1Det:
                    return sPDA1LCommId;
                case eModelType.eDecadeElite:
                    return sDecadeCommId;
            }
            // Models with no case here return an empty string.
            return ("");
        }
    }



}
