using System.Text;
using DORDETEC.Common;
using Xunit;

namespace DORDETEC.Common.Tests
{
    public class CrcTests
    {
        private static readonly byte[] Check = Encoding.ASCII.GetBytes("123456789");

        [Fact]
        public void CrcCcittGivesTheXmodemCheckValueLowByteFirst()
        {
            Assert.Equal(new byte[] { 0xC3, 0x31 }, CRC4Util.CalcCrcCode(Check));
            Assert.Equal(new byte[] { 0, 0 }, CRC4Util.CalcCrcCode(new byte[0]));
        }

        [Fact]
        public void Crc8GivesTheCheckValueOfPolynomial0x31()
        {
            Assert.Equal(0xA2, CRC8Util.Crc8CheckSum(Check));
            Assert.Equal(0, CRC8Util.Crc8CheckSum(new byte[0]));
        }
    }
}
