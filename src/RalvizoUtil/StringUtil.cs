using System.Globalization;

namespace RalvizoUtil
{
    public static class StringUtil
    {
        /// <summary>
        /// Thousands separated with commas: 1234567 gives "1,234,567".
        /// </summary>
        public static string FormatNumber(int value)
        {
            return value.ToString("#,0", CultureInfo.InvariantCulture);
        }
    }
}
