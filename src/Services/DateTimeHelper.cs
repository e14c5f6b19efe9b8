using System;
using System.Globalization;

namespace VaultExplorer.Datalayer.Services
{
    public static class DateTimeHelper
    {
        /// <summary>
        /// Reads a date as the vault writes it (invariant culture, local time unless the text gives
        /// a zone); null when the text is empty or no date.
        /// </summary>
        public static DateTime? ParseDelphiLocalDateTime(this string value)
        {
            if (DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out var result))
                return result;
            return null;
        }
    }
}
