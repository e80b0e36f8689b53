/*
 * Computes a 16-bit table-driven CRC over data, starting from 0. Each byte is fed as two four-bit
 * steps, high nibble first; each step indexes the table with the top four bits of the running
 * value XOR the nibble. BitConverter orders the two result bytes in the machine's byte order.
 */
using System;

namespace DORDETEC.Common
{
    /// <summary>
    ///  CRC4 (ccitt)	x16 + x12 + x5 + 1
    /// </summary>
    public class CRC4Util
    {
        public static byte[] CalcCrcCode(byte[] data)
        {
            ushort index = 0;
            ushort cachedCrc = 0;
            for (int i = 0; i < data.Length; i++)
            {
                index = (ushort)((cachedCrc >> 8) >> 4);
                cachedCrc <<= 4;
                cachedCrc ^= CRC4_TABLE[index ^ (data[i] >> 4)];
                index = (ushort)((cachedCrc >> 8) >> 4);
                cachedCrc <<= 4;
                cachedCrc ^= CRC4_TABLE[index ^ (data[i] & 0x0f)];
            }

            byte[] res = BitConverter.GetBytes(cachedCrc);
            return res;
        }



        private static ushort[] CRC4_TABLE =             
       {	
	      0x0000,   0x1021,   0x2042,   0x3063,   0x4084,   
	      0x50a5,   0x60c6,   0x70e7,   0x8108,   0x9129,   
	      0xa14a,   0xb16b,   0xc18c,   0xd1ad,   0xe1ce,   0xf1ef
       };     
    }
}
