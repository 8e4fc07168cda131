/*
 * Decodes packed BCD byte arrays, two decimal digits per byte with the high nibble first, into
 * integers of several widths.
 */
namespace DalraTro
{
	public static class BCD
	{
		/// <summary>
		/// Reads at most 8 bytes (16 digits) and ignores the rest, and an empty array gives 0; for
		/// example {0x12, 0x34} becomes 12*100 + 34 = 1234.
		/// </summary>
		public static long ToInt64(byte[] data)
		{
			long result = 0L;
			for (int i = 0; i < ((data.Length < 8) ? data.Length : 8); i++)
			{
				result = result * 100 + 10 * (data[i] / 16) + data[i] % 16;
			}
			return result;
		}

		public static int ToInt32(byte[] data)
		{
			int result = 0;
			for (int i = 0; i < ((data.Length < 4) ? data.Length : 4); i++)
			{
				result = result * 100 + 10 * (data[i] / 16) + data[i] % 16;
			}
			return result;
		}

		/// <summary>
		/// Reads at most 2 bytes, so the largest result, 9999, fits in a short.
		/// </summary>
		public static short ToInt16(byte[] data)
		{
			short result = 0;
			for (int i = 0; i < ((data.Length < 2) ? data.Length : 2); i++)
			{
				result *= 100;
				result += (short)(10 * (data[i] / 16));
				result += (short)(data[i] % 16);
			}
			return result;
		}

		public static int ToInt(byte[] data)
		{
			int result = 0;
			for (int i = 0; i < ((data.Length < 4) ? data.Length : 4); i++)
			{
				result = result * 100 + 10 * (data[i] / 16) + data[i] % 16;
			}
			return result;
		}
	}
}
