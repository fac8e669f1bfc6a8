/*
 * Reads, writes and deletes registry values with tolerant type conversions. The readers return
 * null for a null key, a missing subkey or a missing value. Otherwise they convert whatever is
 * stored into a bool, int, string or byte array. The path-taking writers open the subkey for
 * writing, create it when absent and dispose the key they opened in a finally block. The Int32 and
 * text writers first read the current value through the readers here and skip the write when
 * nothing would change. Empty value names and key paths are rejected with
 * ArgumentNullOrEmptyException.
 */
using System;
using System.Globalization;
using Microsoft.Win32;

namespace Helpers.Extensions
{
    public static class RegistryKeyHelper
    {
        /// <summary>
        /// Returns false without deleting when the value is absent and true after deleting it;
        /// passing false to DeleteValue stops a value that vanishes between the read and the delete
        /// from throwing.
        /// </summary>
        public static bool DeleteValueSafely(this RegistryKey registryKey, string valueName)
        {
            if (registryKey == null)
                throw new ArgumentNullOrEmptyException("registryKey");
            if (string.IsNullOrEmpty(valueName))
                throw new ArgumentNullOrEmptyException("valueName");

            object value = registryKey.GetValue(valueName);
            if (value == null)
                return false;

            registryKey.DeleteValue(valueName, false);
            return true;
        }

        /// <summary>
        /// Opens the subkey for writing; when the subkey does not exist the method returns true
        /// without touching anything, otherwise it returns the single-key overload's result.
        /// </summary>
        public static bool DeleteValueSafely(this RegistryKey rootKey, string keyPath, string valueName)
        {
            if (rootKey == null)
                throw new ArgumentNullException("rootKey");
            if (string.IsNullOrEmpty(keyPath))
                throw new ArgumentNullOrEmptyException("keyPath");
            if (string.IsNullOrEmpty(valueName))
                throw new ArgumentNullOrEmptyException("valueName");

            RegistryKey key = null;
            try
            {
                key = rootKey.OpenSubKey(keyPath, true);
                if (key == null)
                    return true;

                return key.DeleteValueSafely(valueName);
            }
            finally
            {
                // Disposes the opened subkey on every path, including an exception from the
                // delete; rootKey stays owned by the caller.
                if (key != null)
                    key.Dispose();
            }
        }

        /// <summary>
        /// Accepts several spellings. bool.TryParse takes True and False in any case after
        /// trimming, then yes/no, 1/0 and -1 are matched. Example: a DWORD 1 becomes the text "1"
        /// and yields true, " Yes " trims to "Yes" and yields true, and "2" yields null.
        /// </summary>
        public static bool? GetValueAsBool(this RegistryKey registryKey, string valueName)
        {
            if (registryKey == null)
                return null;
            if (string.IsNullOrEmpty(valueName))
                throw new ArgumentNullOrEmptyException("valueName");

            object value = registryKey.GetValue(valueName);

            if (value == null)
                return null;

            // Every stored kind becomes text, so a DWORD 0 compares as "0"; a multi-string or
            // binary value becomes its type name and ends as null.
            string textValue = value.ToString().Trim();

            bool boolValue = false;
            if (bool.TryParse(textValue, out boolValue))
                return boolValue;

            if (textValue.Equals("yes", StringComparison.OrdinalIgnoreCase))
                return true;

            if (textValue.Equals("no", StringComparison.OrdinalIgnoreCase))
                return false;

            if (textValue.Equals("true", StringComparison.OrdinalIgnoreCase))
                return true;

            if (textValue.Equals("false", StringComparison.OrdinalIgnoreCase))
                return false;

            if (textValue.Equals("1", StringComparison.OrdinalIgnoreCase))
                return true;

            if (textValue.Equals("0", StringComparison.OrdinalIgnoreCase))
                return false;

            if (textValue.Equals("-1", StringComparison.OrdinalIgnoreCase))
                return true;

            return null;
        }

        /// <summary>
        /// Only REG_BINARY values come back as byte[]. Any other kind makes the cast throw
        /// InvalidCastException, which is swallowed into null. A missing value casts straight to
        /// null.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static byte[] GetValueAsBytes(this RegistryKey registryKey, string valueName)
        {
            if (registryKey == null)
                return null;
            if (string.IsNullOrEmpty(valueName))
                throw new ArgumentNullOrEmptyException("valueName");

            object value = registryKey.GetValue(valueName);
            try
            {
                return (byte[])value;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the value's ToString, so a DWORD 42 comes back as "42"; a missing value gives
        /// null.
        /// </summary>
        public static string GetValueAsText(this RegistryKey registryKey, string valueName)
        {
            if (registryKey == null)
                return null;
            if (string.IsNullOrEmpty(valueName))
                throw new ArgumentNullOrEmptyException("valueName");

            object value = registryKey.GetValue(valueName);
            if (value != null)
                return value.ToString();

            return null;
        }

        /// <summary>
        /// Opens the subkey read-only and disposes it through using; a missing subkey or value
        /// gives null.
        /// </summary>
        public static string GetValueAsText(this RegistryKey root, string keyPath, string valueName)
        {
            if (root == null)
                return null;
            if (string.IsNullOrEmpty(keyPath))
                throw new ArgumentNullOrEmptyException("keyPath");
            if (string.IsNullOrEmpty(valueName))
                throw new ArgumentNullOrEmptyException("valueName");

            using (var key = root.OpenSubKey(keyPath))
            {
                if (key == null)
                    return null;

                object value = key.GetValue(valueName);
                return (value == null) ? null : value.ToString();
            }
        }

        /// <summary>
        /// Text is parsed with the current culture first. If that fails, Convert.ToInt32 with the
        /// invariant culture parses it again and throws FormatException or OverflowException
        /// instead of returning null. Example: "12" gives 12, and "abc" throws.
        /// </summary>
        public static int? GetValueAsInt32(this RegistryKey registryKey, string valueName)
        {
            if (registryKey == null)
                return null;
            if (string.IsNullOrEmpty(valueName))
                throw new ArgumentNullOrEmptyException("valueName");

            object value = registryKey.GetValue(valueName);
            {
                string valueText = value as string;
                if (valueText != null)
                {
                    int valueInt32;
                    if (int.TryParse(valueText, out valueInt32))
                        return valueInt32;
                    else
                        return Convert.ToInt32(valueText, CultureInfo.InvariantCulture);
                }
            }

            // A DWORD arrives as int and is returned unchanged; other kinds, such as a QWORD long,
            // go through Convert.ToInt32, which throws OverflowException outside the Int32 range.
            if (value is int)
                return (int)value;

            if (value != null)
                return Convert.ToInt32(value, CultureInfo.InvariantCulture);

            return null;
        }

        /// <summary>
        /// Opens the subkey read-only, returns null when it is missing and otherwise hands over to
        /// the single-key overload, so that overload's conversion exceptions pass through.
        /// </summary>
        public static int? GetValueAsInt32(this RegistryKey root, string keyPath, string valueName)
        {
            if (root == null)
                return null;
            if (string.IsNullOrEmpty(keyPath))
                throw new ArgumentNullOrEmptyException("keyPath");
            if (string.IsNullOrEmpty(valueName))
                throw new ArgumentNullOrEmptyException("valueName");

            using (var key = root.OpenSubKey(keyPath))
            {
                if (key == null)
                    return null;

                return key.GetValueAsInt32(valueName);
            }
        }

        /// <summary>
        /// Opens the subkey for writing or creates it, then always writes the bytes as REG_BINARY,
        /// replacing an existing value of any kind.
        /// </summary>
        public static void SetValueAsBinary(this RegistryKey root, string keyPath, string valueName, byte[] value)
        {
            if (root == null)
                throw new ArgumentNullException("root");
            if (string.IsNullOrEmpty(keyPath))
                throw new ArgumentNullOrEmptyException("keyPath");
            if (string.IsNullOrEmpty(valueName))
                throw new ArgumentNullOrEmptyException("valueName");

            RegistryKey key = null;
            try
            {
                key = root.OpenSubKey(keyPath, true);
                if (key == null)
                {
                    key = root.CreateSubKey(keyPath);
                }
                key.SetValue(valueName, value, RegistryValueKind.Binary);
                return;
            }
            finally
            {
                if (key != null)
                    key.Dispose();
            }
        }

        /// <summary>
        /// A newly created subkey gets the value written at once as REG_DWORD; an existing subkey
        /// is read first.
        /// </summary>
        public static void SetValueAsInt32(this RegistryKey root, string keyPath, string valueName, int value)
        {
            if (root == null)
                throw new ArgumentNullException("root");
            if (string.IsNullOrEmpty(keyPath))
                throw new ArgumentNullOrEmptyException("keyPath");
            if (string.IsNullOrEmpty(valueName))
                throw new ArgumentNullOrEmptyException("valueName");

            RegistryKey key = null;
            try
            {
                key = root.OpenSubKey(keyPath, true);
                if (key == null)
                {
                    key = root.CreateSubKey(keyPath);
                    key.SetValue(valueName, value, RegistryValueKind.DWord);
                    return;
                }

                // Skips the write when the stored value already matches, so the registry is not
                // touched without a change. A stored value that is no 32-bit number is overwritten.
                int? currentValue = null;
                try
                {
                    // Only the two parse exceptions of GetValueAsInt32 are caught here; any other
                    // exception from the read propagates out of the method.
                    currentValue = key.GetValueAsInt32(valueName);
                }
                catch (FormatException) { }
                catch (OverflowException) { }
                // Example: a stored text "7" with value 7 counts as a match, so the value stays a
                // REG_SZ and is not turned into a DWORD.
                if (currentValue.HasValue && (currentValue.Value == value))
                    return;

                key.SetValue(valueName, value, RegistryValueKind.DWord);
            }
            finally
            {
                if (key != null)
                    key.Dispose();
            }
        }

        /// <summary>
        /// A newly created subkey gets the text written at once as REG_SZ; otherwise the current
        /// value, read as text, is compared first.
        /// </summary>
        public static void SetValueAsText(this RegistryKey root, string keyPath, string valueName, string value)
        {
            if (root == null)
                throw new ArgumentNullException("root");
            if (string.IsNullOrEmpty(keyPath))
                throw new ArgumentNullOrEmptyException("keyPath");
            if (string.IsNullOrEmpty(valueName))
                throw new ArgumentNullOrEmptyException("valueName");

            RegistryKey key = null;
            try
            {
                key = root.OpenSubKey(keyPath, true);
                if (key == null)
                {
                    key = root.CreateSubKey(keyPath);
                    key.SetValue(valueName, value, RegistryValueKind.String);
                    return;
                }

                // Null and empty count as equal, and the comparison is ordinal and case-sensitive,
                // so "ABC" over "abc" is rewritten. A DWORD 5 reads as "5", so it matches the text
                // "5" and keeps its DWORD kind.
                string currentValue = key.GetValueAsText(valueName) ?? "";
                if (currentValue == (value ?? ""))
                    return;

                key.SetValue(valueName, value, RegistryValueKind.String);
            }
            finally
            {
                if (key != null)
                    key.Dispose();
            }
        }
    }
}
