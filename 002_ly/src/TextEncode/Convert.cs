using System;
using System.Collections.Specialized;
using System.Text;

namespace TextEncode
{
    /// <summary>Text conversions for strings that come from the network or the command line.</summary>
    public static class Convert
    {
        /// <summary>
        /// Decodes a string whose characters are the bytes of UTF-8 text (as a fixed-size name
        /// field is read), up to its first zero character. A string that already holds wider
        /// characters is only cut at its first zero.
        /// </summary>
        public static string Utf82Unicode(string strUtf8)
        {
            if (strUtf8 == null)
            {
                return "";
            }
            int iEnd = strUtf8.IndexOf('\0');
            if (iEnd >= 0)
            {
                strUtf8 = strUtf8.Substring(0, iEnd);
            }
            byte[] kBytes = new byte[strUtf8.Length];
            for (int i = 0; i < strUtf8.Length; ++i)
            {
                if (strUtf8[i] > 0xFF)
                {
                    return strUtf8;
                }
                kBytes[i] = (byte)strUtf8[i];
            }
            return Encoding.UTF8.GetString(kBytes);
        }

        /// <summary>Decodes a fixed-size byte field of UTF-8 text up to its first zero byte.</summary>
        public static string Utf82Unicode(byte[] kUtf8)
        {
            if (kUtf8 == null)
            {
                return "";
            }
            int iEnd = Array.IndexOf(kUtf8, (byte)0);
            return Encoding.UTF8.GetString(kUtf8, 0, iEnd >= 0 ? iEnd : kUtf8.Length);
        }

        /// <summary>The name=value pairs after the '?' of a URL (the whole line when it has none).</summary>
        public static NameValueCollection GetQueryString(string strUrl)
        {
            NameValueCollection kQuery = new NameValueCollection();
            if (string.IsNullOrEmpty(strUrl))
            {
                return kQuery;
            }
            int iStart = strUrl.IndexOf('?');
            string strQuery = iStart >= 0 ? strUrl.Substring(iStart + 1) : strUrl;
            foreach (string strPair in strQuery.Split('&'))
            {
                int iEq = strPair.IndexOf('=');
                if (iEq > 0)
                {
                    kQuery.Add(Uri.UnescapeDataString(strPair.Substring(0, iEq)), Uri.UnescapeDataString(strPair.Substring(iEq + 1)));
                }
            }
            return kQuery;
        }
    }
}
