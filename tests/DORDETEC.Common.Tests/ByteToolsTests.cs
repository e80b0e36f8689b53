using System.Collections;
using DORDETEC.Common;
using Xunit;

namespace DORDETEC.Common.Tests
{
    public class ByteToolsTests
    {
        [Fact]
        public void HexTextAndBytesConvertBothWays()
        {
            Assert.Equal(new byte[] { 0x01, 0xAB, 0xFF }, ByteTools.HexString2Bytes("01 ab FF"));
            Assert.Equal(new byte[] { 0x02, 0x01 }, ByteTools.HexString2Bytes("0102", true));
            Assert.Equal(15, ByteTools.HexCharParse('f'));
            Assert.Equal(10, ByteTools.HexCharParse('A'));
            Assert.Equal(7, ByteTools.HexCharParse('7'));
            Assert.Equal("4131", ByteTools.StrToHexString("A1"));
            Assert.Equal("41 31 ", ByteTools.StrToHexString("A1", true));
            Assert.Equal("01 AB", ByteTools.ByteArrayToHexString(new byte[] { 0x01, 0xAB }));
            Assert.Equal("01AB", ByteTools.ByteArrayToHexString(new byte[] { 0x01, 0xAB }, false));
            Assert.Equal("ab", ByteTools.ByteToHexString(0xAB));
            Assert.Equal("1234", ByteTools.UInt16ToHexString(0x1234));
            Assert.Equal("0x00FF", ByteTools.UInt16ToHexString(0x00FF, true));
        }

        [Fact]
        public void CopyToArrayCopiesFromTheStartIndexes()
        {
            byte[] dest = new byte[2];
            ByteTools.CopyToArray(new byte[] { 1, 2, 3 }, dest, 1);
            Assert.Equal(new byte[] { 2, 3 }, dest);

            dest = new byte[5];
            ByteTools.CopyToArray(new byte[] { 1, 2, 3 }, dest, 1, 3);
            Assert.Equal(new byte[] { 0, 0, 0, 2, 3 }, dest);
        }

        [Fact]
        public void BcdConvertsBothWays()
        {
            Assert.Equal(0x42, ByteTools.ConvertBCD(42));
            Assert.Equal(0x99, ByteTools.ConvertBCD(99));
            Assert.Equal(42, ByteTools.ConvertBCDToInt(0x42));
            Assert.Equal(7, ByteTools.ConvertBCDToInt(0x07));
        }

        [Fact]
        public void BitsConvertBothWays()
        {
            Assert.Equal("00000101", ByteTools.ByteToBitString(5));
            Assert.Equal("10000000", ByteTools.ByteToBitString(0x80));
            BitArray bits = ByteTools.Byte2BitArr(5);
            Assert.Equal(new[] { true, false, true, false }, new[] { bits[0], bits[1], bits[2], bits[3] });
            Assert.Equal(0xA5, ByteTools.BitArr2Byte(ByteTools.Byte2BitArr(0xA5)));
        }

        [Fact]
        public void MacAndIpTextConvert()
        {
            Assert.Equal("0A:1B:FF", ByteTools.FormatMacAddress(new byte[] { 0x0A, 0x1B, 0xFF }));
            Assert.Equal("192.168.1.10", ByteTools.FormatIPString(new byte[] { 192, 168, 1, 10 }));
            Assert.Equal(new byte[] { 10, 0, 255, 1 }, ByteTools.IPString2ByteArray("10.0.255.1"));
        }

        [Fact]
        public void CheckBytesSumAndXor()
        {
            Assert.Equal(0x02, ByteTools.CalcBytesXOR(new byte[] { 0x01, 0x03 }));
            Assert.Equal(0x30, ByteTools.CalcBytesSum(new byte[] { 0x10, 0x20 }, false));
            Assert.Equal(0xD0, ByteTools.CalcBytesSum(new byte[] { 0x10, 0x20 }, true));
            Assert.Equal(0x2C, ByteTools.CalcBytesSum(new byte[] { 0xFF, 0x2D }, false));
            Assert.Equal(0x012C, ByteTools.CalcBytesSum16(new byte[] { 0xFF, 0x2D }));
            // 258 bytes of 0xFF add to 65790, which is 0x00FE modulo 65536.
            byte[] full = new byte[258];
            for (int i = 0; i < full.Length; i++)
                full[i] = 0xFF;
            Assert.Equal(0x00FE, ByteTools.CalcBytesSum16(full));
            Assert.Equal(0xFE, ByteTools.CalcBytesSum(full, false));
            Assert.Equal(0x02, ByteTools.CalcBytesSum(full, true));
        }

        [Fact]
        public void String2ByteArrayTakesOneByteAChar()
        {
            Assert.Equal(new byte[] { 0x41, 0x62, 0x30 }, ByteTools.String2ByteArray("Ab0"));
        }

        [Fact]
        public void VersionNumbersConvertBothWays()
        {
            Assert.Equal(new byte[] { 1, 32 }, ByteTools.VersionString2ByteArray("1.32"));
            Assert.Equal("1.32", ByteTools.ByteArray2VersionString(new byte[] { 1, 32 }));
            Assert.Equal("1.32.5", ByteTools.ByteArray2VersionString(new byte[] { 1, 32, 5 }));
            Assert.Equal("3.2", ByteTools.Byte2VersionString(0x32));
            Assert.Equal(0x32, ByteTools.VersionString2Byte("3.2"));
        }

        [Fact]
        public void MissingOrMalformedInputGivesTheEmptyAnswer()
        {
            Assert.Null(ByteTools.HexString2Bytes(null));
            Assert.Null(ByteTools.HexString2Bytes(""));
            Assert.Equal(new byte[] { 0xAB }, ByteTools.HexString2Bytes("ABC"));
            Assert.Equal("", ByteTools.StrToHexString(null));
            Assert.Equal("", ByteTools.ByteArrayToHexString(null));
            Assert.Equal("", ByteTools.FormatMacAddress(null));
            Assert.Equal(0, ByteTools.CalcBytesXOR(null));
            Assert.Equal(0, ByteTools.CalcBytesSum(null, true));
            Assert.Equal(0, ByteTools.CalcBytesSum16(null));
            Assert.Null(ByteTools.String2ByteArray(""));
            Assert.Null(ByteTools.VersionString2ByteArray(null));
            Assert.Equal(0, ByteTools.VersionString2Byte(null));
        }

        [Fact]
        public void BadIpPartsAndWrongLengthsAreRejected()
        {
            Assert.Null(ByteTools.IPString2ByteArray(null));
            Assert.Null(ByteTools.IPString2ByteArray("1.2.3"));
            Assert.Null(ByteTools.IPString2ByteArray("1.2.3.256"));
            Assert.Null(ByteTools.IPString2ByteArray("1.2.3.-1"));
            Assert.Equal("", ByteTools.FormatIPString(new byte[] { 1, 2, 3 }));
            Assert.Equal(0, ByteTools.BitArr2Byte(new BitArray(new[] { true, true, true })));
            Assert.Equal("", ByteTools.ByteArray2VersionString(new byte[] { 1 }));
            Assert.Null(ByteTools.VersionString2ByteArray("132"));
            Assert.Null(ByteTools.VersionString2ByteArray("1.3.2"));
        }

        [Fact]
        public void CopyToArrayIgnoresBadIndexes()
        {
            byte[] dest = { 9, 9 };
            ByteTools.CopyToArray(new byte[] { 1, 2 }, dest, 2);
            ByteTools.CopyToArray(new byte[] { 1, 2 }, dest, -1);
            ByteTools.CopyToArray(new byte[] { 1, 2 }, dest, 0, 2);
            ByteTools.CopyToArray(null, dest, 0, 0);
            Assert.Equal(new byte[] { 9, 9 }, dest);
        }
    }
}
