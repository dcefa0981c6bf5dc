namespace System
{
    /// <summary>
    /// Value checks and conversions used across the project.
    /// </summary>
    public static class ValueExtensions
    {
        /// <summary>
        /// A string has a value when it is not null or blank; anything else when it is not null.
        /// </summary>
        public static bool HasVal(this object value)
        {
            return value is string text ? !string.IsNullOrWhiteSpace(text) : value != null;
        }

        /// <summary>
        /// The int the text reads as, else 0.
        /// </summary>
        public static int ToInt(this string value)
        {
            return int.TryParse(value, out int result) ? result : 0;
        }
    }
}
