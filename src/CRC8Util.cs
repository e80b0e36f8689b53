/*
 * Computes an eight-bit checksum bit by bit from a zero start: each step shifts left, XORs 0x31
 * when the top bit falls out, and XORs 0x31 again for each set data bit.
 */
namespace DORDETEC.Common
{
	/// <summary>
	/// CRC8Util
	/// </summary>
	public class CRC8Util
	{
		public static byte Crc8CheckSum(byte[] data)
		{
			byte check = 0x0;       // initial value

            for (int i = 0; i < data.Length; i++)
			{
				byte mask = 0x80;
				for (; mask > 0; mask >>= 1)
				{
				    if ((check & 0x80) != 0)
					{ 
						check <<= 1;
						check ^= 0x31;
					}
				    else
					{
				        check <<= 1;
					}
					if ((data[i] & mask) > 0)
					{
						check ^= 0x31;
					}
				}
			}
			return check;
		}

	}
}
