using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using Microsoft.Data.Sqlite;

namespace PrivaNo
{
    /// <summary>
    /// Members the forms use that .NET Framework 4.8 lacks (TextBox.PlaceholderText), and the
    /// reader helpers of FormAdminTools' table migration.
    /// </summary>
    public static class CompatExtensions
    {
        private static readonly ConditionalWeakTable<TextBox, string> _placeholders = new ConditionalWeakTable<TextBox, string>();

        extension(TextBox textBox)
        {
            /// <summary>Keeps the hint text; WinForms on net48 has no placeholder to draw.</summary>
            public string PlaceholderText
            {
                get => _placeholders.TryGetValue(textBox, out var text) ? text : string.Empty;
                set
                {
                    _placeholders.Remove(textBox);
                    _placeholders.Add(textBox, value ?? string.Empty);
                }
            }
        }

        public static bool HasColumn(this SqliteDataReader reader, string name)
        {
            for (int i = 0; i < reader.FieldCount; i++)
            {
                if (string.Equals(reader.GetName(i), name, StringComparison.OrdinalIgnoreCase)) return true;
            }
            return false;
        }

        /// <summary>
        /// Column value as decimal: NULL or an unreadable text gives 0; text is read with the
        /// invariant culture, as SQLite stores REAL values.
        /// </summary>
        public static decimal ToDecimalSafe(this SqliteDataReader reader, string name)
        {
            object value = reader[name];
            if (value == null || value == DBNull.Value) return 0m;
            if (value is string text)
                return decimal.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out var parsed) ? parsed : 0m;
            return Convert.ToDecimal(value, CultureInfo.InvariantCulture);
        }
    }
}
