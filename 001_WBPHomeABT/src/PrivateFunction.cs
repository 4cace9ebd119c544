/*
 * Computes and checks the one-byte frame checksum, the sum of all preceding bytes modulo 256:
 * 4D+FF+02+01 sums to 335, giving 0x4F.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WBP_Home_A_BT
{
    class PrivateFunction
    {
        internal static byte[] GetChecksum(byte[] _byte)
        {
            int sum = _byte.Sum(x => x);
            return new byte[] { (byte)(sum % 256) };
        }

        internal static byte[] GetChecksum(List<byte> _byte)
        {
            int sum = _byte.Sum(x => x);
            return new byte[] { (byte)(sum % 256) };
        }

        /// <summary>
        /// The last byte is compared with the sum of the rest; lists under two bytes fail.
        /// </summary>
        internal static bool ChecksumOK(List<byte> byteList)
        {
            int total = byteList.Count;

            if(total < 2)
            {
                return false;
            }

            byte[] byteAry = new byte[total - 1];
            byteList.CopyTo(0, byteAry, 0, total - 1);

            return byteAry.Sum(x => x) % 256 == byteList[total - 1];
        }
    }
}
