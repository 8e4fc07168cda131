/*
 * Converts text between .NET strings and the terminal's zero-terminated single-byte form, and
 * holds a fixed-size container for database query results. GetBytesFromString and
 * GetStringFromBytes use the same letter-to-byte pairs in opposite directions, so text made of
 * those letters and characters 1 to 127 survives a round trip.
 */
using System.Text;

namespace BrireTix
{
    public class ST_DATABASE_RESULT
    {
        public int numberOfLines;

        public ST_DATABASE_LINE[] pstCaptionArray;

        public ST_DATABASE_LINE[] pstLineArray;

        /// <summary>
        /// Preallocates 50 slots in each array, and nothing here keeps numberOfLines in step with
        /// them.
        /// </summary>
        public ST_DATABASE_RESULT()
        {
            this.pstCaptionArray = new ST_DATABASE_LINE[50];
            this.pstLineArray = new ST_DATABASE_LINE[50];
        }
    }

    internal class GMP_Tools
    {
        public static string SetEncoding(byte[] arr)
        {
            // Code page 65001 is UTF-8, and the whole array is decoded.
            return Encoding.GetEncoding(65001).GetString(arr);
        }

        public static string SetEncoding(byte[] arr, int index, int len)
        {
            // Decodes only len bytes starting at index as Turkish ISO-8859-9, and that range must
            // lie inside arr.
            return Encoding.GetEncoding("iso-8859-9").GetString(arr, index, len);
        }

        public static byte[] GetBytesFromString(string str)
        {
            // One extra byte holds the terminating zero, so "ab" yields three bytes.
            byte[] bytes = new byte[str.Length + 1];
            int pos = 0;
            foreach (char c in str)
            {
                // Characters outside the table go through Convert.ToByte, which throws
                // OverflowException for any code above 255.
                if (c == 'Ğ') bytes[pos] = 208;
                else if (c == 'Ü') bytes[pos] = 220;
                else if (c == 'Ş') bytes[pos] = 222;
                else if (c == 'İ') bytes[pos] = 221;
                else if (c == 'Ö') bytes[pos] = 214;
                else if (c == 'Ç') bytes[pos] = 199;
                else if (c == 'I') bytes[pos] = 73;
                else if (c == 'ğ') bytes[pos] = 240;
                else if (c == 'ü') bytes[pos] = 252;
                else if (c == 'ş') bytes[pos] = 254;
                else if (c == 'i') bytes[pos] = 105;
                else if (c == 'ö') bytes[pos] = 246;
                else if (c == 'ç') bytes[pos] = 231;
                else if (c == 'ı') bytes[pos] = 253;
                else if (c == '€') bytes[pos] = 128;
                else bytes[pos] = System.Convert.ToByte(c);
                pos++;
            }
            // An empty string yields the single byte 0.
            bytes[pos] = 0;
            return bytes;
        }

        public static string GetStringFromBytes(byte[] byt)
        {
            string text = "";
            // Reading stops at the first 0 or at the array's end, so an unterminated buffer still
            // decodes and an empty one gives an empty string.
            for (int i = 0; i < byt.Length && byt[i] != 0; i++)
            {
                if (byt[i] == 208) text += "Ğ";
                else if (byt[i] == 220) text += "Ü";
                else if (byt[i] == 222) text += "Ş";
                else if (byt[i] == 221) text += "İ";
                else if (byt[i] == 214) text += "Ö";
                else if (byt[i] == 199) text += "Ç";
                else if (byt[i] == 73) text += "I";
                else if (byt[i] == 240) text += "ğ";
                else if (byt[i] == 252) text += "ü";
                else if (byt[i] == 254) text += "ş";
                else if (byt[i] == 105) text += "i";
                else if (byt[i] == 246) text += "ö";
                else if (byt[i] == 231) text += "ç";
                else if (byt[i] == 253) text += "ı";
                else if (byt[i] == 128) text += "€";
                else text += System.Convert.ToChar(byt[i]);
            }
            return text;
        }
    }
}
