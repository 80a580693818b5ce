using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace BrariVan.Utility.Common
{
    public static class ValueUtility
    {
        /// <exception cref="ArgumentNullException">value is null.</exception>
        public static void AssertNotNullObject(string name, object value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }
        }

        /// <exception cref="ArgumentException">value is null or empty.</exception>
        public static void AssertNotEmptyOrNullString(string name, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentException("The value must not be null or empty.", name);
            }
        }

        /// <exception cref="ArgumentOutOfRangeException">value is below min or above max.</exception>
        public static void AssertValueIsInRange(int value, int min, int max)
        {
            if (value < min || value > max)
            {
                throw new ArgumentOutOfRangeException("value", value,
                    string.Format(CultureInfo.InvariantCulture, "The value must be between {0} and {1}.", min, max));
            }
        }

        public static bool IsEmptyOrNullString(string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static bool IsNotEmptyOrNullString(string value)
        {
            return !string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// True when both are null, or both have values that differ by less than a thousandth of a cent.
        /// </summary>
        public static bool AreValuesEqual(double? first, double? second)
        {
            if (!first.HasValue || !second.HasValue)
            {
                return first.HasValue == second.HasValue;
            }
            return Math.Abs(first.Value - second.Value) < 0.00001;
        }
    }

    public static class SystemUtility
    {
        public static int CurrentThreadId
        {
            get { return Environment.CurrentManagedThreadId; }
        }

        /// <summary>
        /// The version of the assembly that defines the object's type, e.g. "1.0.0.0".
        /// </summary>
        public static string GetAssemblyVersionAsString(object value)
        {
            Version version = value.GetType().Assembly.GetName().Version;
            return version == null ? string.Empty : version.ToString();
        }
    }

    public static class StringUtility
    {
        /// <summary>
        /// Copies at most max characters of source into destination (null stays null) and tells whether text was cut.
        /// </summary>
        public static bool Truncate(string source, ref string destination, int max)
        {
            if (source == null)
            {
                destination = null;
                return false;
            }
            if (source.Length <= max)
            {
                destination = source;
                return false;
            }
            destination = source.Substring(0, Math.Max(0, max));
            return true;
        }

        /// <summary>
        /// Turns a currency text such as "$1,234.50" or "(12.00)" into a plain decimal text in the current culture
        /// ("1234.5", "-12") that double.Parse accepts; a text that is not an amount is returned trimmed.
        /// </summary>
        public static string ConvertCurrencyToDecimal(string value)
        {
            if (value == null)
            {
                return null;
            }
            string text = value.Trim();
            NumberFormatInfo format = NumberFormatInfo.CurrentInfo;
            decimal result;
            if (!decimal.TryParse(text, NumberStyles.Currency, format, out result))
            {
                // Any currency symbol or code: keep only digits, separators, sign and parentheses.
                StringBuilder number = new StringBuilder();
                foreach (char c in text)
                {
                    if (char.IsDigit(c) || c == '-' || c == '(' || c == ')'
                        || format.NumberDecimalSeparator.IndexOf(c) >= 0 || format.NumberGroupSeparator.IndexOf(c) >= 0)
                    {
                        number.Append(c);
                    }
                }
                if (!decimal.TryParse(number.ToString(), NumberStyles.Number | NumberStyles.AllowParentheses, format, out result))
                {
                    return text;
                }
            }
            return result.ToString(format);
        }
    }

    public static class ListUtility
    {
        /// <summary>
        /// Adds value to list unless the list already holds an equal value (a null value is not added).
        /// </summary>
        public static void EnsureValueIsInList(IList list, object value)
        {
            if (value != null && !list.Contains(value))
            {
                list.Add(value);
            }
        }
    }

    public static class FileSystemUtility
    {
        /// <summary>
        /// Returns fileName, or "name (n).ext" with the lowest n that is free, comparing without regard to case.
        /// The returned name is added to existingNames, so later calls with the same list never return it again.
        /// </summary>
        public static string GetUniqueFileName(string fileName, List<string> existingNames)
        {
            string name = fileName ?? string.Empty;
            HashSet<string> taken = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (string existing in existingNames)
            {
                if (existing != null)
                {
                    taken.Add(existing);
                }
            }
            string candidate = name;
            string baseName = Path.GetFileNameWithoutExtension(name);
            string extension = Path.GetExtension(name);
            for (int n = 1; taken.Contains(candidate); n++)
            {
                candidate = string.Format(CultureInfo.InvariantCulture, "{0} ({1}){2}", baseName, n, extension);
            }
            existingNames.Add(candidate);
            return candidate;
        }
    }

    /// <summary>
    /// A closed range from Start to End. When End is below Start the range wraps (e.g. operating hours 22:00-06:00).
    /// </summary>
    public class Range<T> where T : IComparable<T>
    {
        public Range(T start, T end)
        {
            Start = start;
            End = end;
        }

        public T Start { get; private set; }

        public T End { get; private set; }

        public bool Contains(T value)
        {
            if (Start.CompareTo(End) <= 0)
            {
                return Start.CompareTo(value) <= 0 && value.CompareTo(End) <= 0;
            }
            return Start.CompareTo(value) <= 0 || value.CompareTo(End) <= 0;
        }

        public override string ToString()
        {
            return Start + " - " + End;
        }
    }

    /// <summary>
    /// Elapsed-time measure handed out by Log.TraceIn and read by Log.TraceOut.
    /// </summary>
    public sealed class Stopwatch
    {
        private readonly System.Diagnostics.Stopwatch _watch;

        private Stopwatch(string methodName)
        {
            MethodName = methodName;
            _watch = System.Diagnostics.Stopwatch.StartNew();
        }

        public static Stopwatch StartNew(string methodName)
        {
            return new Stopwatch(methodName);
        }

        public string MethodName { get; private set; }

        public TimeSpan Elapsed
        {
            get { return _watch.Elapsed; }
        }

        public void Stop()
        {
            _watch.Stop();
        }
    }
}
