/*
 * Converts between ASCII text, hex-digit text, binary-digit strings and timestamps; ReceiveMessage
 * chains ByteToString(byte) with To8bit so each packed date byte becomes a fixed eight-character
 * bit string it can slice by position.
 */
using System;
using System.Text;

namespace WBP_Home_A_BT.Decode
{
    abstract class FormatTransfer
    {
        private static readonly System.Text.Encoding ascii = System.Text.Encoding.ASCII;
        /// <summary>
        /// Reads the bytes as ASCII hex text and returns the character with that code, so "41"
        /// yields "A"; two NUL bytes return a single NUL unparsed.
        /// </summary>
        public static string ByteToString(byte[] byteAry)
        {
            string str1 = ascii.GetString(byteAry);
            if (str1 == "\0\0") return "\0";
            return Char.ConvertFromUtf32(Convert.ToInt32(str1, 16));
        }

        /// <summary>
        /// Each ASCII byte becomes two uppercase hex-digit bytes, so "AB" gives "4142"; the result
        /// is always 22 bytes, room for 11 characters, with unused bytes left zero.
        /// </summary>
        public static byte[] StringToByte(string str)
        {
            byte[] bAry1 = ascii.GetBytes(str);
            byte[] bAry = new byte[22];
            int r = 0, c = 0;
            while (r < bAry1.Length)
            {
                string str1 = string.Format("{0:X2}", bAry1[r]);
                bAry[c] = Convert.ToByte(str1[0]);
                bAry[++c] = Convert.ToByte(str1[1]);
                ++r; ++c;
            }
            return bAry;
        }

        public static DateTimeOffset DateTimeByteToAsc(byte[] yearAry, byte[] monthAry, byte[] dayAry, byte[] hourAry, byte[] minuteAry, byte[] secAry)
        {
            // Each part is two-digit ASCII; the year gets "20" prepended and the offset is the
            // local clock's at call time.
            string y = "20" + ascii.GetString(yearAry);
            string m = ascii.GetString(monthAry);
            string d = ascii.GetString(dayAry);
            string h = ascii.GetString(hourAry);
            string min = ascii.GetString(minuteAry);
            string s = ascii.GetString(secAry);
            return new DateTimeOffset(int.Parse(y), int.Parse(m), int.Parse(d), int.Parse(h), int.Parse(min), int.Parse(s) ,DateTimeOffset.Now.Offset);
        }
        /// <summary>
        /// Left-pads with zeros, so "101" becomes "00000101"; eight or more characters come back
        /// unchanged.
        /// </summary>
        public static string To8bit(string a)
        {
            string mean = string.Empty;
            if (a.Length != 8)//代表有遺失值
            {
                int cal = a.Length;
                while (cal < 8)
                {
                    mean += "0";
                    cal++;
                }
                mean += a;

            }
            else
                mean = a;
            return mean;
        }
        /// <summary>
        /// Gives binary digits without leading zeros, such as "101" for 5, hence the To8bit step.
        /// </summary>
        public static string ByteToString(byte byte4)
        {
            return Convert.ToString(byte4, 2);
        }

    }
}
