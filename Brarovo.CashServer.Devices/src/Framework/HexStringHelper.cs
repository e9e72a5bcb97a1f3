using System;

namespace Brarovo.Framework.Common
{
    public static class HexStringHelper
    {
        /// <summary>
        /// Two upper-case hex digits a byte, separated by spaces, e.g. "57 0D".
        /// </summary>
        public static string ToHexString(byte[] data)
        {
            return BitConverter.ToString(data).Replace('-', ' ');
        }
    }
}
