/*
 * Measures and cuts strings by display width, where each char above 0xFF counts 2 and every other
 * char counts 1; for example, "ab中" has width 4.
 */
namespace syvinor
{
    /// <summary>
    /// 按显示宽度处理字符串：汉字等双字节字符算2，其他算1
    /// </summary>
    public static class StringHelper
    {
        public static int GetStringLen(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return 0;
            }
            int len = 0;
            foreach (char c in str)
            {
                len += c > 0xFF ? 2 : 1;
            }
            return len;
        }

        public static string GetSubString(string str, int len)
        {
            if (string.IsNullOrEmpty(str))
            {
                return string.Empty;
            }
            int count = 0;
            for (int i = 0; i < str.Length; i++)
            {
                count += str[i] > 0xFF ? 2 : 1;
                // Returns the longest prefix whose width does not exceed len: "ab中文" with len 3
                // stops at 中 (width 4) and gives "ab", and any len below 1 gives an empty string.
                if (count > len)
                {
                    return str.Substring(0, i);
                }
            }
            return str;
        }
    }
}
