/*
 * Converts strings: a file path to its MD5 checksum, and text to a decimal, date, int or bool,
 * where text that doesn't parse gives 0 or null rather than an exception.
 */
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;

namespace Renvevo.Client.Common.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// 文件的 MD5（32 位小写十六进制）
        /// </summary>
        public static string CalculateFileHash(this string fileName)
        {
            using FileStream stream = File.OpenRead(fileName);
            // Lowercase hex of the 16-byte MD5, so always 32 characters.
            return Convert.ToHexStringLower(MD5.HashData(stream));
        }

        public static decimal TryToDecimal(this string? value)
        {
            // "1,200.50" gives 1200.50, while "¥1,200.50", null or empty text gives 0, so a
            // failure looks like zero.
            return decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal result) ? result : 0;
        }

        public static DateTime? ToDateTime(this string? value)
        {
            return DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime result) ? result : null;
        }

        public static int? ToInt(this string? value)
        {
            // Parsed with the current culture, unlike the decimal and date parsers.
            return int.TryParse(value, out int result) ? result : null;
        }

        public static bool? ToBoolean(this string? value)
        {
            return bool.TryParse(value, out bool result) ? result : null;
        }

        public static string? TryToGetString(this JObject jo, string name)
        {
            return jo.GetValue(name, StringComparison.OrdinalIgnoreCase)?.ToString();
        }
    }
}
