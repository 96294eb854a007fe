using System.Globalization;

namespace RegionEditor
{
    /// <summary>
    /// Number text of .clt files: always "." as the decimal separator, while float.Parse and
    /// ToString use the current culture's.
    /// </summary>
    public static class ValueStrings
    {
        public const string NumberFormat = "F6";
        public const string ValueStr = ".";

        public static string ValueNum
        {
            get { return CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator; }
        }
    }

    public static class Returns
    {
        static string[] modules = { "#version", "#region", "#transition" };

        /// <summary>
        /// The .clt section marker of module "0", "1" or "2".
        /// </summary>
        public static string module(string id)
        {
            return modules[int.Parse(id)];
        }
    }
}
