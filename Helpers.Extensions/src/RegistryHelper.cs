using System;
using Microsoft.Win32;

namespace Helpers.Extensions
{
    /// <summary>
    /// Provides helper methods for working with the Windows Registry.
    /// </summary>
    public static class RegistryHelper
    {
        /// <summary>
        /// Gets the registry value associated with the specified name, as a 32-bit signed integer.
        /// </summary>
        /// <param name="registryHive">One of the enumeration values that specifies the top-level registry hive on which to open the subkey.</param>
        /// <param name="registrySearch">Specifies both the search order between 32-bit and 64-bit registry hives and whether one or both search locations is allowed.</param>
        /// <param name="keyPath">The full key path to search.</param>
        /// <param name="valueName">The name of the key-value pair to retrieve.</param>
        /// <returns>Returns <b>null</b> if the name/value pair does not existing in the specified registry key; otherwise, returns the value in the key-value pair.</returns>
        /// <exception cref="ArgumentNullOrEmptyException">
        /// Thrown if <paramref name="keyPath" /> is <b>null</b> or <see cref="String.Empty"/>.
        /// Thrown if <paramref name="valueName" /> is <b>null</b> or <see cref="String.Empty"/>.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// Thrown if <paramref name="registryHive" /> is not one of the <see cref="T:Microsoft.Win32.RegistryHive" /> values.
        /// Thrown if <paramref name="keyPath" /> is longer than 255 characters.
        /// </exception>
        /// <exception cref="IOException">
        /// Thrown if you call the <see cref="Close()"/> method on a subkey that has been marked for deletion.
        /// Thrown if the key is being deleted.
        /// </exception>
        /// <exception cref="ObjectDisposedException">
        /// This <see cref="RegistryKey" /> is closed (closed keys cannot be accessed).
        /// </exception>
        /// <exception cref="NotSupportedException">
        /// Thrown if the <see cref="RegistryKey" /> being worked with does not support this operation.
        /// </exception>
        /// <exception cref="SecurityException">
        /// Thrown if the user does not have the registry right.
        /// </exception>
        public static int? GetValueAsInt32(RegistryHive registryHive, RegistrySearch registrySearch, string keyPath, string valueName)
        {
            // Both arguments are checked before any view is chosen or any key is opened, so a bad
            // argument fails the same way whatever search order is asked for.
            if (String.IsNullOrEmpty(keyPath))
                throw new ArgumentNullOrEmptyException("keyPath");
            if (String.IsNullOrEmpty(valueName))
                throw new ArgumentNullOrEmptyException("valueName");

            // Any search value other than the four named below leaves the process's default view
            // as the single place searched, with no fallback.
            RegistryView? firstRegistryView = RegistryView.Default;
            RegistryView? secondRegistryView = null;

            if (registrySearch == RegistrySearch.OnlyX64)
                firstRegistryView = RegistryView.Registry64;
            else if (registrySearch == RegistrySearch.OnlyX86)
                firstRegistryView = RegistryView.Registry32;

            // Only the two ordered searches set a second view, and the "only" searches never do. A
            // null second view is what marks a single-location search further down.
            if (registrySearch == RegistrySearch.X86BeforeX64)
            {
                firstRegistryView = RegistryView.Registry32;
                secondRegistryView = RegistryView.Registry64;
            }
            else if (registrySearch == RegistrySearch.X64BeforeX86)
            {
                firstRegistryView = RegistryView.Registry64;
                secondRegistryView = RegistryView.Registry32;
            }

            int? value = null;
            Exception firstException = null;

            // A missing value in the first view is not an error. It returns null here and only
            // moves on to the second view when one exists.
            try
            {
                // OpenBaseKey is given a concrete view each time, so the result does not depend on
                // whether the calling process is 32-bit or 64-bit.
                using (RegistryKey registryKey = RegistryKey.OpenBaseKey(registryHive, firstRegistryView.Value))
                {
                    value = registryKey.GetValueAsInt32(keyPath, valueName);
                    // A found value returns at once, so the second view is read only when the
                    // first one has nothing to give.
                    if (value != null || secondRegistryView == null)
                        return value;
                }
            }
            catch (Exception ex)
            {
                // If there is no second chance, push the exception back out
                if (secondRegistryView == null)
                    throw;

                // The first failure is kept rather than thrown, so the second view still gets its
                // chance before anything is thrown.
                firstException = ex;
            }

            try
            {
                // The second view is always set when this line is reached. Every path without one
                // has already returned or rethrown above.
                using (RegistryKey registryKey = RegistryKey.OpenBaseKey(registryHive, secondRegistryView.Value))
                {
                    value = registryKey.GetValueAsInt32(keyPath, valueName);
                    return value;
                }
            }
            catch
            {
                // When both views fail, the caller sees the first view's exception, not the
                // second's. Rethrowing it this way resets its stack trace to this line.
                if (firstException != null)
                    throw firstException;

                // When the first view held nothing and only the second view failed, the search
                // reports the value as missing instead of throwing.
                return null;
            }
        }

        /// <summary>
        /// Gets the registry value associated with the specified name, as a string.
        /// </summary>
        /// <param name="registryHive">One of the enumeration values that specifies the top-level registry hive on which to open the subkey.</param>
        /// <param name="registrySearch">Specifies both the search order between 32-bit and 64-bit registry hives and whether one or both search locations is allowed.</param>
        /// <param name="keyPath">The full key path to search.</param>
        /// <param name="valueName">The name of the key-value pair to retrieve.</param>
        /// <returns>Returns <b>null</b> if the name/value pair does not existing in the specified registry key; otherwise, returns the value in the key-value pair.</returns>
        /// <exception cref="ArgumentNullOrEmptyException">
        /// Thrown if <paramref name="keyPath" /> is <b>null</b> or <see cref="String.Empty"/>.
        /// Thrown if <paramref name="valueName" /> is <b>null</b> or <see cref="String.Empty"/>.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// Thrown if <paramref name="registryHive" /> is not one of the <see cref="T:Microsoft.Win32.RegistryHive" /> values.
        /// Thrown if <paramref name="keyPath" /> is longer than 255 characters.
        /// </exception>
        /// <exception cref="IOException">
        /// Thrown if you call the <see cref="Close()"/> method on a subkey that has been marked for deletion.
        /// Thrown if the key is being deleted.
        /// </exception>
        /// <exception cref="ObjectDisposedException">
        /// This <see cref="RegistryKey" /> is closed (closed keys cannot be accessed).
        /// </exception>
        /// <exception cref="NotSupportedException">
        /// Thrown if the <see cref="RegistryKey" /> being worked with does not support this operation.
        /// </exception>
        /// <exception cref="SecurityException">
        /// Thrown if the user does not have the registry right.
        /// </exception>
        public static string GetValueAsText(RegistryHive registryHive, RegistrySearch registrySearch, string keyPath, string valueName)
        {
            // Both arguments are checked up front, before any view is chosen or any key is opened.
            if (String.IsNullOrEmpty(keyPath))
                throw new ArgumentNullOrEmptyException("keyPath");
            if (String.IsNullOrEmpty(valueName))
                throw new ArgumentNullOrEmptyException("valueName");

            // The search order is worked out exactly as in GetValueAsInt32. Any search value other
            // than the four named ones reads only the default view.
            RegistryView? firstRegistryView = RegistryView.Default;
            RegistryView? secondRegistryView = null;

            if (registrySearch == RegistrySearch.OnlyX64)
                firstRegistryView = RegistryView.Registry64;
            else if (registrySearch == RegistrySearch.OnlyX86)
                firstRegistryView = RegistryView.Registry32;

            if (registrySearch == RegistrySearch.X86BeforeX64)
            {
                firstRegistryView = RegistryView.Registry32;
                secondRegistryView = RegistryView.Registry64;
            }
            else if (registrySearch == RegistrySearch.X64BeforeX86)
            {
                firstRegistryView = RegistryView.Registry64;
                secondRegistryView = RegistryView.Registry32;
            }

            string value = null;
            Exception firstException = null;

            // A null from the first view with a second view pending falls through to the second
            // view rather than returning.
            try
            {
                using (RegistryKey registryKey = RegistryKey.OpenBaseKey(registryHive, firstRegistryView.Value))
                {
                    value = registryKey.GetValueAsText(keyPath, valueName);
                    // An empty string is a non-null value, so it counts as found and stops the
                    // search in the first view.
                    if (value != null || secondRegistryView == null)
                        return value;
                }
            }
            catch (Exception ex)
            {
                // If there is no second chance, push the exception back out
                if (secondRegistryView == null)
                    throw;

                // Saving the exception lets the second view be tried before anything is thrown.
                firstException = ex;
            }

            try
            {
                using (RegistryKey registryKey = RegistryKey.OpenBaseKey(registryHive, secondRegistryView.Value))
                {
                    value = registryKey.GetValueAsText(keyPath, valueName);
                    return value;
                }
            }
            catch
            {
                // As in GetValueAsInt32, the first view's exception is the one thrown when both
                // fail, with its stack trace reset to this line.
                if (firstException != null)
                    throw firstException;

                // Null here means the first view had no value and the second view could not be
                // read.
                return null;
            }
        }
    }
}
