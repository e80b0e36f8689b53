/*
 * Static helpers that convert between bytes and text forms (hex, bit strings, BCD, dotted IP and
 * version strings, colon-separated MAC text), copy byte ranges, and compute XOR and additive
 * checksums. The methods share no state. A few build on each other: UInt16ToHexString goes through
 * ByteArrayToHexString, and the version helpers pair ByteToHexString with HexString2Bytes. Many
 * return null, an empty string or zero on null or unusable input instead of throwing. Several wrap
 * their work in a catch-all that turns any exception into that same empty result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections;

namespace DORDETEC.Common
{
    /// <summary>
       /// 与byte相关的一些函数封装
       /// </summary>
    public class ByteTools
    {

             
        /// <summary>
        /// hex字符串转byte[]
        /// </summary>
        /// <param name="hexstr"></param>
        /// <param name="reverseFlg"></param>
        /// <returns></returns>
        public static byte[] HexString2Bytes(string hexstr, bool reverseFlg = false)
        {
            // Null or empty input gives null, not an empty array.
            if (string.IsNullOrEmpty(hexstr))
                return null;
           
            // Spaces are removed first, so "01 A2" and "01A2" parse alike; other separators stay
            // in place and are parsed as digits.
            hexstr = hexstr.Replace(" ", "");
            
            // Two characters make one byte, so a string of odd length drops its last character:
            // "ABC" gives the single byte 0xAB.
            byte[] result = new byte[hexstr.Length / 2];
            int index = 0;
            for (int i = 0; i < result.Length; i++)
            {
                char c1 = hexstr[index++];
                char c2 = hexstr[index++];
                // The first character of each pair is the high nibble: "A5" gives (10 << 4) | 5 =
                // 0xA5.
                result[i] = (byte)((HexCharParse(c1) << 4) | HexCharParse(c2));
            }
            // With reverseFlg the finished array is reversed, so "0102" yields {0x02, 0x01}
            // instead of {0x01, 0x02}.
            if (reverseFlg)
            {
                Array.Reverse(result);
            }
            return result;
        }

        /// <summary>
        /// hex字符转int
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public static int HexCharParse(char c)
        {
            // Lowercase is tested before uppercase because 'a' is greater than 'A'. Every result
            // is masked to 0..15: 'f' gives 15, and a character that is not a hex digit still
            // yields some nibble rather than an exception.
            if (c >= 'a') return (c - 'a' + 10) & 0x0f;
            if (c >= 'A') return (c - 'A' + 10) & 0x0f;
            return (c - '0') & 0x0f;
        }


              
        /// <summary>
        /// 字符串转16进制字符串
        /// </summary>
        /// <param name="str"></param>
        /// <param name="spaceFlg"></param>
        /// <returns></returns>
        public static string StrToHexString(string str, bool spaceFlg = false)
        {
            // Null or empty input gives an empty string.
            if (string.IsNullOrEmpty(str))
                return "";
            string hexstr = "0123456789ABCDEF";
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < str.Length; i++)
            {
                // Each char code is split into two uppercase hex digits by /16 and %16: 'A' (65)
                // gives "41".
                string hex = hexstr[str[i] / 16].ToString() + hexstr[str[i] % 16].ToString();
                // With spaceFlg every pair is followed by a space, the last one included, so the
                // result ends with a space.
                if (spaceFlg)
                {
                    hex += " ";
                }
                sb.Append(hex);
            }
            return sb.ToString();
        }

        /// <summary>
        /// 转换字节数组为指定格式的16进制字符串（效率较高）
        /// 示例：byte[]{1,2,3,4}转换为"01 02 03 04"
        /// </summary>
        /// <param name="spaceFlg"></param>
        /// <param name="data">待转换的byte[]</param>
        /// <returns></returns>
        public static string ByteArrayToHexString(byte[] data, bool spaceFlg = true)
        {
            if (data == null)
                return "";

            // The capacity of three characters per byte covers two digits plus one separator.
            StringBuilder sb = new StringBuilder(data.Length * 3);

            foreach (byte b in data)
            {
                // Convert.ToString(b, 16) gives lowercase digits with no leading zero, so PadLeft
                // turns 5 into "05".
                string str = Convert.ToString(b, 16).PadLeft(2, '0');
                if (spaceFlg)
                {
                    // Padding to width 3 appends one space after the pair.
                    str = str.PadRight(3, ' ');
                }
                sb.Append(str);
            }

            // The whole text is uppercased once at the end, and Trim drops the space after the
            // last byte: {1,2,3,4} gives "01 02 03 04".
            string result = sb.ToString().ToUpper();
            return result.Trim();
        }

        /// <summary>
        /// 转换为16进制字符串（8bit）
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        public static string ByteToHexString(byte b)
        {
            // Unlike ByteArrayToHexString, this leaves the digits lowercase: 0xAB gives "ab".
            string str = Convert.ToString(b, 16).PadLeft(2, '0');
            return str;
        }

        /// <summary>
        /// 转换uint16进制字符串（16bit）：高位在左边
        /// </summary>
        /// <param name="data"></param>
        /// <param name="add0xFlg"></param>
        /// <returns></returns>
        public static string UInt16ToHexString(ushort data, bool add0xFlg = false)
        {
            try
            {
                // GetBytes follows the machine's byte order. On a little-endian machine the
                // reverse puts the high byte first, so 0x1234 gives "1234", or "0x1234" with
                // add0xFlg.
                byte[] tmpBytes = BitConverter.GetBytes(data);
                Array.Reverse(tmpBytes);
                string tmp = ByteArrayToHexString(tmpBytes, false);              
                if (add0xFlg)
                    tmp = "0x" + tmp;
                return tmp;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// 拷贝byte[]数组，从srcStartIndex开始，srcBytes中的内容不够的话，那么以0来补充
        /// </summary>
        /// <param name="srcBytes">源bytes</param>
        /// <param name="destBytes">目标bytes</param>
        /// <param name="srcStartIndex">源bytes起始位</param>
        /// <returns></returns>
        public static void CopyToArray(byte[] srcBytes, byte[] destBytes, int srcStartIndex)
        {
            // Nothing is copied when either array is null or the start index lies outside
            // srcBytes.
            if (srcBytes == null || destBytes == null
         || srcStartIndex < 0 || srcStartIndex >= srcBytes.Length)
                return;
            // Copying runs from destBytes[0] until destBytes is full or the source runs out; any
            // remaining destination bytes keep what they held. Example: src {1,2,3}, start 1, dest
            // of length 4 gives {2,3,x,x}, where x is the old content.
            for (int i = 0; i < destBytes.Length; i++)
            {
                if (srcStartIndex + i >= srcBytes.Length)
                {
                    return;
                }
                destBytes[i] = srcBytes[srcStartIndex + i];
            }
        }

        /// <summary>
        /// 拷贝数组函数（从srcStartIndex开始读取内容，拷贝到destStartIndex开始的位置）
        /// </summary>
        /// <param name="srcBytes"></param>
        /// <param name="destBytes"></param>
        /// <param name="srcStartIndex"></param>
        /// <param name="destStartIndex"></param>
        public static void CopyToArray(byte[] srcBytes, byte[] destBytes, int srcStartIndex, int destStartIndex)
        {
            // Both start indices must lie inside their arrays, or nothing is copied.
            if (srcBytes == null || destBytes == null
         || srcStartIndex < 0 || srcStartIndex >= srcBytes.Length
        || destStartIndex < 0 || destStartIndex >= destBytes.Length)
                return;

            // cnt is the offset added to both starts. Example: src of 5 bytes with srcStartIndex
            // 3, dest of 4 bytes with destStartIndex 1, copies src[3] and src[4] into dest[1] and
            // dest[2], then stops when the source ends.
            int cnt = 0;
            for (int i = destStartIndex; i < destBytes.Length; i++)
            {
                if (srcStartIndex + cnt >= srcBytes.Length)
                {//源那边的已经没有了，结束循环吧  
                    return;
                }
                destBytes[i] = srcBytes[srcStartIndex + cnt];
                cnt++;
            }
        }

        /// <summary>
        /// 8bit，整数转BCD码格式
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        public static byte ConvertBCD(byte b)
        {
            //十位
            byte high = (byte)(b / 10);
            //个位
            byte low = (byte)(b % 10);
            // The tens digit goes to the upper nibble: 42 gives 0x42. Only 0..99 map to valid BCD;
            // 123 gives 0xC3.
            return (byte)((high << 4) | low);
        }

        /// <summary>
        /// 8bit，BCD数据转整型
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        public static byte ConvertBCDToInt(byte b)
        {
            //高4位
            byte high = (byte)((b >> 4) & 0x0f);
            //低4位
            byte low = (byte)(b & 0x0f);
            // Each nibble is taken as one decimal digit: 0x42 gives 4*10+2 = 42. Nibbles above 9
            // are not rejected, so 0x1A gives 1*10+10 = 20.
            return (byte)(high * 10 + low);
        }

        /// <summary>
        /// byte转位字符串
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        public static string ByteToBitString(byte b)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder(8);
            // Bits are appended from bit 7 down, so the string reads most significant first: 5
            // gives "00000101".
            for (int i = 7; i >= 0; i--)
            {
                sb.Append((b >> i) & 0x01);
            }
            return sb.ToString();
        }

        /// <summary>
        /// MAC地址类似于Wifi和蓝牙，都是6个字节
        /// 所以需要将6字节的MAC地址转换为文本内容的形式。
        /// 常规的方法如下，这样虽然简单粗暴，但效率不高
        /// </summary>
        /// <param name="addr"></param>
        /// <returns></returns>
        public static string FormatMacAddress(Byte[] addr)
        {
            if (addr == null)
                return "";

            StringBuilder strBuilder = new StringBuilder(addr.Length * 3);
            foreach (byte b in addr)
            {
                // Each byte becomes two hex digits followed by a colon; the last colon is removed
                // below, so {0x0A, 0xFF} gives "0A:FF".
                string str = Convert.ToString(b, 16).PadLeft(2, '0');
                str = str.PadRight(3, ':');
                strBuilder.Append(str);
            }
            // The length check keeps an empty array from trying to remove a character that is not
            // there, so it yields an empty string.
            if (strBuilder.Length > 0)
            {
                strBuilder = strBuilder.Remove(strBuilder.Length - 1, 1);
            }
            return strBuilder.ToString().ToUpper();
        }


        /// <summary>
        /// 将byte[]的IP转换为string
        /// </summary>
        /// <param name="devID"></param>
        /// <returns></returns>
        public static string FormatIPString(byte[] devID)
        {
            // Only exactly four bytes are accepted. Each is written as a decimal number, and the
            // numbers are joined by dots.
            if ((devID == null) || (devID.Length != 4))
                return "";
            try
            {
                StringBuilder strData = new StringBuilder();
                for (int i = 0; i < devID.Length; i++)
                {
                    if (i > 0)
                        strData.Append(".");

                    strData.Append(devID[i].ToString());
                }
                return strData.ToString();
            }
            catch
            {
                return "";
            }

        }

        /// <summary>
        /// 将string的IP转换为byte[]
        /// </summary>
        /// <param name="ipStr"></param>
        /// <returns></returns>
        public static byte[] IPString2ByteArray(string ipStr)
        {
            if(string.IsNullOrEmpty(ipStr))
                return null;
            try
            {
                // Exactly four dot-separated parts are required; any other count falls through to
                // null.
                string[] arr = ipStr.Split('.');
                if (arr != null && arr.Length == 4)
                {
                    byte[] ipBytes = new byte[4];
                    for (int i = 0; i < arr.Length; i++)
                    {
                        int val = arr[i].String2Int();
                        // A value outside 0..255 in any part rejects the whole string with null.
                        if (val >= 0 && val <= 255)
                        {
                            ipBytes[i] = (byte)val;
                        }
                        else
                        {
                            return null;
                        }
                    }
                    return ipBytes;
                }
            }
            catch
            {
            }
            return null;
        }


        /// <summary>
        /// 计算异或校验字节
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static byte CalcBytesXOR(byte[] data)
        {
            if (data == null)
                return 0;
            // The XOR of all bytes. An empty array gives 0, the same as null.
            byte res = 0;
            for (int i = 0; i < data.Length; i++)
            {
                res = (byte)(res ^ data[i]);
            }
            return res;
        }


        /// <summary>
        /// String转byte[],每个ASCII编码=一个byte
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static byte[] String2ByteArray(string str)
        {
            if (string.IsNullOrEmpty(str))
                return null;
            try
            {
                byte[] res = new byte[str.Length];
                for (int i = 0; i < str.Length; i++)
                {
                    // Each char is cast straight to a byte, so only its low eight bits are kept; a
                    // char above 0xFF loses its high byte.
                    res[i] = (byte)str[i];
                }
                return res;
            }
            catch
            {
            }
            return null;
        }


        /// <summary>
        /// 计算byte[]中的值的总和(ushort)
        /// </summary>
        /// <param name="data"></param>
        /// <param name="complementFlg">true：求补码</param>
        /// <returns></returns>
        public static byte CalcBytesSum(byte[] data, bool complementFlg)
        {
            if (data == null)
                return 0;
            int res = 0;
            for (int i = 0; i < data.Length; i++)
            {
                // The running total wraps at 0x10000, but only its low byte is returned, so the
                // result is the byte sum modulo 256.
                res = (res + (data[i])) % 0x10000;
            }            
            byte realRes = (byte)(res & 0xff);
            if (complementFlg)
            {//求补码
                // Two's complement of the low byte, so that sum plus result is 0 modulo 256: a sum
                // of 0x35 gives 0xCB, and 0x35 + 0xCB = 0x100.
                realRes = (byte)(((~realRes) + 1)&0xff);
            }
            return realRes;
        }

        /// <summary>
        /// 计算byte[]中的值的总和
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static ushort CalcBytesSum16(byte[] data)
        {
            if (data == null)
                return 0;
            int res = 0;
            for (int i = 0; i < data.Length; i++)
            {
                // The total wraps at 0x10000: bytes summing to 65541 give 5.
                res = (res + (data[i])) % 0x10000;
            }
            return (ushort)res;
        }



        /// <summary>
        /// 将bit数组转换成byte
        /// </summary>
        /// <param name="bitArr"></param>
        /// <returns></returns>
        public static byte BitArr2Byte(BitArray bitArr)
        {
            // Only an eight-bit array is accepted; anything else gives 0. CopyTo puts element 0
            // into the lowest bit of the byte.
            if (bitArr == null || bitArr.Length != 8)
                return 0;
            //创建1位的byte[]
            byte[] array1 = new byte[1];
            //将bit[]转换成byte[]
            bitArr.CopyTo(array1, 0);
            return array1[0];
        }


        /// <summary>
        /// byte拆分为BitArry
        /// </summary>
        /// <param name="byteVal"></param>
        /// <returns></returns>
        public static BitArray Byte2BitArr(byte byteVal)
        {           
            byte[] array = new byte[1];
            array[0] = byteVal;

            // The BitArray has eight entries, with index 0 holding the least significant bit, the
            // reverse of ByteToBitString's order.
            BitArray bitArr = new BitArray(array);
            return bitArr;
        }


        /// <summary>
        /// 版本号string(0.32)转换成Byte[]
        /// </summary>
        /// <returns></returns>
        public static byte[] VersionString2ByteArray(string verStr)
        {            
            if (string.IsNullOrEmpty(verStr))
                return null;
            try
            {
                string[] arr = verStr.Split('.');
                // Exactly two dot-separated parts are needed. Each part becomes one byte through
                // String2Int and a byte cast.
                if (arr != null && arr.Length == 2)
                {
                    byte[] verBytes = new byte[2];
                    verBytes[0] = (byte)arr[0].String2Int();
                    verBytes[1] = (byte)arr[1].String2Int();
                    return verBytes;
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// 版本号byte[]转换成string
        /// </summary>
        /// <param name="verBytes"></param>
        /// <returns></returns>
        public static string ByteArray2VersionString(byte[] verBytes)
        {
            // Fewer than two bytes gives an empty string. Each byte is written in decimal, joined
            // by dots: {1,2,3} gives "1.2.3".
            if ((verBytes == null) || (verBytes.Length < 2))
                return "";
            try
            {
                string verStr = verBytes[0] + "";
                for (int i = 1; i < verBytes.Length; i++)
                {
                    verStr = verStr + "." + verBytes[i];
                }
                return verStr;
            }
            catch
            {

            }
            return "";
        }


        /// <summary>
        /// Reads the byte's two hex digits as major and minor parts: 0x32 gives "3.2", and 0xAB
        /// gives "a.b", because ByteToHexString returns lowercase.
        /// </summary>
        public static string Byte2VersionString(byte verByte)
        {
            try
            {
                string verHexString = ByteToHexString(verByte);
                if (verHexString != null && verHexString.Length == 2)
                {
                    string verStr = verHexString.Substring(0, 1) + "." + verHexString.Substring(1);
                    return verStr;
                }
            }
            catch
            {

            }
            return "";
        }


        public static byte VersionString2Byte(string verStr)
        {
            try
            {
                // Dropping the dots leaves hex digits, so "3.2" gives 0x32, the inverse of
                // Byte2VersionString. A null string throws here and is caught, giving 0.
                verStr = verStr.Replace(".", "");
                byte[] bytes = HexString2Bytes(verStr);
                // Only the first parsed byte is kept: "1.2.3" becomes "123", which parses to 0x12.
                if (bytes != null && bytes.Length >= 1)
                {
                    return bytes[0];
                }
            }
            catch
            {
            }
            return 0;
        }
    }
}
