using System;

using System.Text;

namespace Torretia.Torrerix.Base
{
    /// <summary>
    /// Static helpers that write or read one value at a given offset of a caller-owned byte array
    /// and advance that offset by the bytes used. Writers never grow the target, so the caller must
    /// leave room. Byte order is whatever BitConverter uses on the running machine, so both sides
    /// of an exchange must share it.
    /// </summary>
    static public class BinarySerializationEx
    {
        /// <summary>
        /// Serialize int into the array starting from the offset
        /// </summary>
        /// <param name="iVal">[Input] int 4 bytes value </param>
        /// <param name="btArray">[Output] array to fill with serial data</param>
        /// <param name="iOffset">[IN-OUT] where to put value in the array, after function call incremented by the size of the value type</param>
        /// <returns>Size of serialized item</returns>
        static public int Serialize(int iVal, ref byte[] btArray, ref int iOffset)
        {
            // A fixed width of 4 matches sizeof(int), so an int always takes four bytes, for
            // example offset 10 becomes 14.
            int iSize = 4;
            Byte[] values = BitConverter.GetBytes(iVal);
            // BlockCopy throws ArgumentException if fewer than four bytes remain after iOffset,
            // and the offset is then left unchanged.
            System.Buffer.BlockCopy(values, 0, btArray, iOffset, iSize);

            iOffset += iSize;
            return (iSize);
        }
        /// <summary>Deserialize one int from an array</summary>
        /// <param name="iVal">[Output] int destination value</param>
        /// <param name="btArray">[Input] array holding the serialized value</param>
        /// <param name="iOffset">[Input/Output]Offset in the array, incremented by the size of serialized item</param>
        /// <returns>[Output] Size of serialized item</returns>
        static public int DeSerialize(ref int iVal, byte[] btArray, ref int iOffset)
        {
            int iSize = sizeof(int);
            // BitConverter throws if fewer than four bytes remain after iOffset; the offset is
            // advanced only after a successful read.
            iVal = BitConverter.ToInt32(btArray, iOffset);
            iOffset += iSize;
            return (iSize);
        }

        #region Unsigned short
        /// <summary>
        /// Serialize unsigned short into the array starting from the offset
        /// </summary>
        /// <param name="usVal">[Input] unsigned short 2 bytes value </param>
        /// <param name="btArray">[Output] array to fill with serial data</param>
        /// <param name="iOffset">[IN-OUT] where to put value in the array, after function call incremented by the size of the value type</param>
        /// <returns>Size of serialized item</returns>
        static public int Serialize(ushort usVal, ref byte[] btArray, ref int iOffset)
        {
            int iSize = sizeof(ushort);
            Byte[] values = BitConverter.GetBytes(usVal);
            // Only two bytes are written, so a value of 0x1234 at offset 0 fills bytes 0 and 1 and
            // the offset becomes 2.
            System.Buffer.BlockCopy(values, 0, btArray, iOffset, iSize);

            iOffset += iSize;
            return (iSize);
        }
        /// <summary>Deserialize one unsigned short from an array</summary>
        /// <param name="usVal">[Output] unsigned short destination value</param>
        /// <param name="btArray">[Input] array holding the serialized value</param>
        /// <param name="iOffset">[Input/Output]Offset in the array, incremented by the size of serialized item</param>
        /// <returns>[Output] Size of serialized item</returns>
        static public int DeSerialize(ref ushort usVal, byte[] btArray, ref int iOffset)
        {
            int iSize = sizeof(ushort);
            // Reads exactly the two bytes the matching writer produced; pairing a ushort write
            // with an int read would shift every later field.
            usVal = BitConverter.ToUInt16(btArray, iOffset);
            iOffset += iSize;
            return (iSize);
        }
        #endregion

        #region unsigned int
        /// <summary>
        /// Serialize unsigned int into the array starting from the offset
        /// </summary>
        /// <param name="uiVal">[Input] unsigned int 4 bytes value </param>
        /// <param name="btArray">[Output] array to fill with serial data</param>
        /// <param name="iOffset">[IN-OUT] where to put value in the array, after function call incremented by the size of the value type</param>
        /// <returns>Size of serialized item</returns>
        static public int Serialize(uint uiVal, ref byte[] btArray, ref int iOffset)
        {
            int iSize = sizeof(uint);
            Byte[] values = BitConverter.GetBytes(uiVal);
            System.Buffer.BlockCopy(values, 0, btArray, iOffset, iSize);

            iOffset += iSize;
            return (iSize);
        }
        /// <summary>Deserialize one unsigned int from an array</summary>
        /// <param name="uiVal">[Output] unsigned int destination value</param>
        /// <param name="btArray">[Input] array holding the serialized value</param>
        /// <param name="iOffset">[Input/Output]Offset in the array, incremented by the size of serialized item</param>
        /// <returns>[Output] Size of serialized item</returns>
        static public int DeSerialize(ref uint uiVal, byte[] btArray, ref int iOffset)
        {
            int iSize = sizeof(uint);
            uiVal = BitConverter.ToUInt32(btArray, iOffset);
            iOffset += iSize;
            return (iSize);
        }
        #endregion

        #region Bool
        /// <summary>
        /// Serialize bool into the array starting from the offset
        /// </summary>
        /// <param name="bVal">[Input] bool 1 byte value </param>
        /// <param name="btArray">[Output] array to fill with serial data</param>
        /// <param name="iOffset">[IN-OUT] where to put value in the array, after function call incremented by the size of the value type</param>
        /// <returns>Size of serialized item</returns>
        static public int Serialize(bool bVal, ref byte[] btArray, ref int iOffset)
        {
            // sizeof(bool) is 1 in C#, so a bool always occupies one byte holding 1 for true and 0
            // for false.
            int iSize = sizeof(bool);
            Byte[] values = BitConverter.GetBytes(bVal);
            System.Buffer.BlockCopy(values, 0, btArray, iOffset, iSize);

            iOffset += iSize;
            return (iSize);
        }
        /// <summary>Deserialize one bool from an array</summary>
        /// <param name="bVal">[Output] bool destination value</param>
        /// <param name="btArray">[Input] array holding the serialized value</param>
        /// <param name="iOffset">[Input/Output]Offset in the array, incremented by the size of serialized item</param>
        /// <returns>[Output] Size of serialized item</returns>
        static public int DeSerialize(ref bool bVal, byte[] btArray, ref int iOffset)
        {
            int iSize = sizeof(bool);
            // Any nonzero byte reads back as true, so only zero means false.
            bVal = BitConverter.ToBoolean(btArray, iOffset);
            iOffset += iSize;
            return (iSize);
        }
        #endregion

        #region Double
        /// <summary>
        /// Serialize double into the array starting from the offset
        /// </summary>
        /// <param name="dVal">[Input] double 8 bytes value </param>
        /// <param name="btArray">[Output] array to fill with serial data</param>
        /// <param name="iOffset">[IN-OUT] where to put value in the array, after function call incremented by the size of the value type</param>
        /// <returns>Size of serialized item</returns>
        static public int Serialize(double dVal, ref byte[] btArray, ref int iOffset)
        {
            // A double takes eight bytes in IEEE 754 layout, moving the offset from 20 to 28, for
            // example.
            int iSize = sizeof(double);
            Byte[] values = BitConverter.GetBytes(dVal);
            System.Buffer.BlockCopy(values, 0, btArray, iOffset, iSize);

            iOffset += iSize;
            return (iSize);
        }
        /// <summary>
        /// Serializes double value 
        /// </summary>
        /// <param name="dVal">[Input] double value that will be serialized </param>
        /// <returns>array with serialized double </returns>
        static public byte[] Serialize(double dVal)
        {
            // Returns a fresh eight byte array and leaves no offset to track, for callers that
            // build their own buffer.
            return BitConverter.GetBytes(dVal);
        }

        /// <summary>Deserialize one double from an array</summary>
        /// <param name="dVal">[Output] double destination value</param>
        /// <param name="btArray">[Input] array holding the serialized value</param>
        /// <param name="iOffset">[Input/Output]Offset in the array, incremented by the size of serialized item</param>
        /// <returns>[Output] Size of serialized item</returns>
        static public int DeSerialize(ref double dVal, byte[] btArray, ref int iOffset)
        {// get the value from binary array
            int iSize = sizeof(double);
            // The eight bytes are read back bit for bit, so NaN and infinities survive the round
            // trip.
            dVal = BitConverter.ToDouble(btArray, iOffset);
            iOffset += iSize;
            return (iSize);
        }
        #endregion

        #region String
        /// <summary>
        /// Serialize string into the array 
        /// </summary>
        /// <param name="str">[Input] String value </param>
        /// <param name="iMaxLen"> maximum chars in the string</param>
        /// <param name="btArray">[Output] array to fill with serial data</param>
        /// <param name="iOffset">[IN-OUT] where to put value in the array, after function call incremented by the size of the value type</param>
        /// <returns>Size of serialized item</returns>
        static public int Serialize(string str, int iMaxLen, ref byte[] btArray, ref int iOffset)
        {
            // Each character takes two UTF-16 bytes, so a field of 20 characters always takes 40
            // bytes whatever the string length.
            int iMaxLenBytes = iMaxLen * 2;

            // fill array with zeroes
            Byte[] bytes = new byte[iMaxLenBytes]; 
            // convert string to unicode bytes
            System.Text.UnicodeEncoding ue = new System.Text.UnicodeEncoding();
            // GetBytes throws ArgumentNullException for a null string, so callers pass an empty
            // string for no text.
            Byte[] sbytes = ue.GetBytes(str);

            int iConv = sbytes.Length;
            // A string longer than the field returns -1 and writes nothing; the offset stays
            // unchanged, so the caller must check the result.
            if (iConv > iMaxLenBytes)
            {
                return (-1);
            }
            // fill empty bytes by the string
            System.Buffer.BlockCopy(sbytes, 0, bytes, 0, iConv);

            // append to the array
            System.Buffer.BlockCopy(bytes, 0, btArray, iOffset, iMaxLenBytes);

            // The offset always moves by the full field width, not by the text length, so fields
            // that follow land at fixed positions.
            iOffset += iMaxLenBytes;
            return (iMaxLenBytes);
        }
        /// <summary>
        /// Deserialize one string from an array
        /// </summary>
        /// <param name="sVal">[Output] destination string</param>
        /// <param name="iMaxLen">[Input] max string len</param>
        /// <param name="btArray">[Input] array holding the serialized value</param>
        /// <param name="iOffset">[Input/Output]Offset in the array, incremented by the size of serialized item</param>
        /// <returns>[Output] Size of serialized item</returns>
        static public int DeSerialize(ref string sVal, int iMaxLen, byte[] btArray, ref int iOffset)
        {// get the value from binary array

            // The reader must use the same iMaxLen as the writer, or it falls out of step with
            // every following field.
            int iMaxLenBytes = iMaxLen * 2;

            // to copy data from array
            byte[] strArray = new byte[iMaxLenBytes];
            System.Buffer.BlockCopy(btArray, iOffset, strArray, 0, iMaxLenBytes);

            System.Text.UnicodeEncoding ue = new System.Text.UnicodeEncoding();

            // The whole field is decoded, so the zero padding comes back as trailing '\0'
            // characters in the string; DeSerializeEx strips them.
            sVal = ue.GetString(strArray);

            iOffset += iMaxLenBytes;
            return (iMaxLenBytes);
        }

        /// <summary>
        /// Deserialize one string from an array
        /// </summary>
        /// <param name="sVal">[Output] destination string</param>
        /// <param name="iMaxLen">[Input] max string len</param>
        /// <param name="btArray">[Input] array holding the serialized value</param>
        /// <param name="iOffset">[Input/Output]Offset in the array, incremented by the size of serialized item</param>
        /// <returns>[Output] Size of serialized item</returns>
        static public int DeSerializeEx(ref string sVal, int iMaxLen, byte[] btArray, ref int iOffset)
        {// get the value from binary array

            int iMaxLenBytes = iMaxLen * 2;

            // to copy data from array
            byte[] strArray = new byte[iMaxLenBytes];
            System.Buffer.BlockCopy(btArray, iOffset, strArray, 0, iMaxLenBytes);

            int iEnd = iMaxLenBytes;
            int i;
            // Scans character by character, two bytes at a time, and stops at the first pair of
            // zero bytes, so text after a null character is dropped.
            for(i = 0; i < iMaxLen; i++)
            {
                if( (strArray[2*i] == 0x00) && (strArray[2*i+1] == 0x00) )
                {
                    // end of string found
                    iEnd = 2*i;
                    break;
                }
            }

            // With no terminator the whole field is kept; otherwise only the bytes before it are
            // decoded. For example "AB" in a 4 char field gives iEnd 4 and the text "AB".
            if(iEnd != iMaxLenBytes)
            {
                strArray = new byte[iEnd];
                System.Buffer.BlockCopy(btArray, iOffset, strArray, 0, iEnd);
            }

            System.Text.UnicodeEncoding ue = new System.Text.UnicodeEncoding();

            sVal = ue.GetString(strArray);

            // Like DeSerialize, the offset moves past the whole field even when the text ended
            // early, to stay aligned with the writer.
            iOffset += iMaxLenBytes;
            return (iMaxLenBytes);
        }

        #endregion

        #region Byte array
        /// <summary>
        /// Serialize byte array into the array starting from the offset
        /// </summary>
        /// <param name="btArr">[Input] byte value btArr.Length dedices the size </param>
        /// <param name="btArray">[Output] array to fill with serial data</param>
        /// <param name="iOffset">[IN-OUT] where to put value in the array, after function call incremented by the size of the value type</param>
        /// <returns>Size of serialized item</returns>
        static public int Serialize(byte[] btArr, ref byte[] btArray, ref int iOffset)
        {
            // The length of the source array is the field size; nothing is written to say how long
            // it was, so the reader must know the length in advance.
            int iSize = btArr.Length;
            System.Buffer.BlockCopy(btArr, 0, btArray, iOffset, iSize);

            iOffset += iSize;
            return (iSize);
        }
        /// <summary>Deserialize one byte array from an array</summary>
        /// <param name="btDestArr">[Output] destination array</param>
        /// <param name="btSrcArray">[Input] array holding the serialized value</param>
        /// <param name="iOffset">[Input/Output]Offset in the array, incremented by the size of serialized item</param>
        /// <returns>[Output] Size of serialized item</returns>
        static public int DeSerialize(ref byte[] btDestArr, byte[] btSrcArray, ref int iOffset)
        {
            // The destination array must already have the expected length; that length alone
            // decides how many bytes are read.
            int iSize = btDestArr.Length;
            System.Buffer.BlockCopy(btSrcArray, iOffset, btDestArr, 0, iSize);
            iOffset += iSize;
            return (iSize);
        }

        #endregion

        #region Array of bool
        /// <summary>
        /// Serialize array of bools into the array starting from the offset
        /// </summary>
        /// <param name="bArr">[Input] bool 1 byte value bArr.Length dedices the size</param>
        /// <param name="btArray">[Output] array to fill with serial data</param>
        /// <param name="iOffset">[IN-OUT] where to put value in the array, after function call incremented by the size of the value type</param>
        /// <returns>Size of serialized item</returns>
        static public int Serialize(bool[] bArr, ref byte[] btArray, ref int iOffset)
        {
            // Buffer.BlockCopy copies the raw bytes of the bool array, one byte per element.
            int iSize = bArr.Length * sizeof(bool);
            System.Buffer.BlockCopy(bArr, 0, btArray, iOffset, iSize);

            iOffset += iSize;
            return (iSize);
        }
        /// <summary>Deserialize one bool array from an array</summary>
        /// <param name="btDestArr">[Output] destination bool array</param>
        /// <param name="btSrcArray">[Input] array holding the serialized value</param>
        /// <param name="iOffset">[Input/Output]Offset in the array, incremented by the size of serialized item</param>
        /// <returns>[Output] Size of serialized item</returns>
        static public int DeSerialize(ref bool[] btDestArr, byte[] btSrcArray, ref int iOffset)
        {
            // Raw bytes go straight into the bool elements, so a byte other than 0 or 1 is stored
            // as is rather than normalised.
            int iSize = btDestArr.Length * sizeof(bool);
            System.Buffer.BlockCopy(btSrcArray, iOffset, btDestArr, 0, iSize);
            iOffset += iSize;
            return (iSize);
        }
        #endregion

        #region Array of chars
        /// <summary>
        /// Serialize array of chars into the array starting from the offset
        /// </summary>
        /// <param name="ChArray">[Input] char value ChArray.Length dedices the size</param>
        /// <param name="btArray">[Output] array to fill with serial data</param>
        /// <param name="iOffset">[IN-OUT] where to put value in the array, after function call incremented by the size of the value type</param>
        /// <returns>Size of serialized item</returns>
        static public int Serialize(char[] ChArray, ref byte[] btArray, ref int iOffset)
        {
            int iSize;
            System.Text.UnicodeEncoding ue = new System.Text.UnicodeEncoding();
            // Encodes as UTF-16, two bytes per char, so the size is twice the char count with no
            // padding or length prefix.
            Byte[] sbytes = ue.GetBytes(ChArray);
            iSize = sbytes.Length;
            System.Buffer.BlockCopy(sbytes, 0, btArray, iOffset, iSize);

            iOffset += iSize;
            return (iSize);
        }
        /// <summary>Deserialize one char array from an array</summary>
        /// <param name="btDestArr">[Output] destination char array</param>
        /// <param name="btSrcArray">[Input] array holding the serialized value</param>
        /// <param name="iOffset">[Input/Output]Offset in the array, incremented by the size of serialized item</param>
        /// <returns>[Output] Size of serialized item</returns>
        static public int DeSerialize(ref char[] btDestArr, byte[] btSrcArray, ref int iOffset)
        {
            // Reads two bytes per element of the preallocated char array, the same layout the
            // writer produced.
            int iSize = btDestArr.Length * sizeof(char);
            System.Buffer.BlockCopy(btSrcArray, iOffset, btDestArr, 0, iSize);
            iOffset += iSize;
            return (iSize);
        }
        #endregion

        #region Array of ints
        /// <summary>
        /// Serialize array of int into the array starting from the offset
        /// </summary>
        /// <param name="piArray">[Input] int value piArray.Length dedices the size</param>
        /// <param name="btArray">[Output] array to fill with serial data</param>
        /// <param name="iOffset">[IN-OUT] where to put value in the array, after function call incremented by the size of the value type</param>
        /// <returns>Size of serialized item</returns>
        static public int Serialize(int[] piArray, ref byte[] btArray, ref int iOffset)
        {
            for (int i = 0; i < piArray.Length; i++)
            {
                // Each element goes through the single int writer, so the offset advances by four
                // per element.
                BinarySerializationEx.Serialize(piArray[i], ref btArray, ref iOffset);
            }
            // The size is computed from the length rather than summed from the calls; both give
            // four bytes per element.
            return (piArray.Length * sizeof(int));
        }
        /// <summary>Deserialize one int array from an array</summary>
        /// <param name="btDestArr">[Output] destination int array</param>
        /// <param name="btSrcArray">[Input] array holding the serialized value</param>
        /// <param name="iOffset">[Input/Output]Offset in the array, incremented by the size of serialized item</param>
        /// <returns>[Output] Size of serialized item</returns>
        static public int DeSerialize(ref int[] btDestArr, byte[] btSrcArray, ref int iOffset)
        {
            int iSize = btDestArr.Length * sizeof(int);
            // One BlockCopy fills the whole array, giving the same byte layout as the element by
            // element writer.
            System.Buffer.BlockCopy(btSrcArray, iOffset, btDestArr, 0, iSize);
            iOffset += iSize;
            return (iSize);
        }
        #endregion

        #region Array of doubles
        /// <summary>
        /// Serialize array of doubles into the array starting from the offset
        /// </summary>
        /// <param name="pdArray">[Input] double value pdArray.Length dedices the size</param>
        /// <param name="btArray">[Output] array to fill with serial data</param>
        /// <param name="iOffset">[IN-OUT] where to put value in the array, after function call incremented by the size of the value type</param>
        /// <returns>Size of serialized item</returns>
        static public int Serialize(double[] pdArray, ref byte[] btArray, ref int iOffset)
        {
            for (int i = 0; i < pdArray.Length; i++)
            {
                // Each element is written as eight bytes, advancing the offset by eight every
                // time.
                BinarySerializationEx.Serialize(pdArray[i], ref btArray, ref iOffset);
            }
            return (pdArray.Length * sizeof(double));
        }
        /// <summary>Deserialize one double array from an array</summary>
        /// <param name="btDestArr">[Output] destination double array</param>
        /// <param name="btSrcArray">[Input] array holding the serialized value</param>
        /// <param name="iOffset">[Input/Output]Offset in the array, incremented by the size of serialized item</param>
        /// <returns>[Output] Size of serialized item</returns>
        static public int DeSerialize(ref double[] btDestArr, byte[] btSrcArray, ref int iOffset)
        {
            int iSize = btDestArr.Length * sizeof(double);
            // The destination length decides how many doubles are read, eight bytes each.
            System.Buffer.BlockCopy(btSrcArray, iOffset, btDestArr, 0, iSize);
            iOffset += iSize;
            return (iSize);
        }
        #endregion
    }
}
