using System;
using System.Globalization;

namespace Melrivik.Iso
{
    /// <summary>
    /// Splits the space separated values of the data files into whole numbers.
    /// </summary>
    internal static class ValueParser
    {
        /// <summary>
        /// Returns exactly <paramref name="count"/> whole numbers read from the text, or throws a FormatException.
        /// </summary>
        public static int[] Parse(string text, int count, string typeName)
        {
            var parts = (text ?? string.Empty).Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

            if (parts.Length != count)
                throw new FormatException($"{typeName} needs {count} values, found '{text}'");

            var result = new int[count];

            for (var i = 0; i < count; i++)
            {
                if (!int.TryParse(parts[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out result[i]))
                    throw new FormatException($"{typeName} value '{parts[i]}' is not a whole number");
            }

            return result;
        }
    }
}
