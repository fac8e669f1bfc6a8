using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Helpers.Extensions
{
    /// <summary>
    /// Extension methods for strings. The regex properties build their pattern on first use and
    /// keep it in a static field, so later calls reuse the same instance.
    /// </summary>
    public static class StringHelper
    {
        // <summary>
        // Checks the structural validity of an e-mail address.
        // 
        // Reference: http://regexlib.com/REDetails.aspx?regexp_id=81
        // </summary>
        private static Regex _cachedEmailAddressRegex;

        public static Regex EmailAddressRegex
        {
            get
            {
                // REFERENCE: http://msdn2.microsoft.com/en-us/library/01escwtf.aspx
                if (_cachedEmailAddressRegex == null)
                {
                    // Anchored at both ends, so the whole text must be an address. The host is
                    // either dotted word labels or a bracketed IPv4 prefix, and it ends in a 2 to
                    // 4 letter suffix or 1 to 3 digits.
                    _cachedEmailAddressRegex = new Regex(@"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$");
                }
                return _cachedEmailAddressRegex;
            }
        }

        private static Regex _cachedPhoneNumber10Regex;
        /// <summary>
        /// It accepts 1234567890, 123-456-7890, and (123) 456-7890.
        /// 
        /// Reference: http://regexlib.com/Search.aspx?k=us+phone+number
        /// </summary>
        public static Regex PhoneNumber10Regex
        {
            get
            {
                // REFERENCE: http://msdn2.microsoft.com/en-us/library/01escwtf.aspx
                if (_cachedPhoneNumber10Regex == null)
                {
                    // Anchored at both ends, and the area code is required, so the whole text
                    // must be one ten-digit number.
                    _cachedPhoneNumber10Regex = new Regex(@"^(\(\d{3}\) ?|\d{3}-?)\d{3}-?\d{4}$");
                }
                return _cachedPhoneNumber10Regex;
            }
        }

        private static Regex _cachedSocialSecurityNumberRegex;
        /// <summary>
        /// Validates the structural validity of an 123-45-6789 social security number.
        /// </summary>
        /// <remarks>http://regexlib.com/REDetails.aspx?regexp_id=243</remarks>
        public static Regex SocialSecurityNumberRegex
        {
            get
            {
                // REFERENCE: http://msdn2.microsoft.com/en-us/library/01escwtf.aspx
                if (_cachedSocialSecurityNumberRegex == null)
                {
                    // Anchored at both ends, so the whole text must be the 3-2-4 digit number.
                    _cachedSocialSecurityNumberRegex = new Regex(@"^\d{3}-\d{2}-\d{4}$");
                }
                return _cachedSocialSecurityNumberRegex;
            }
        }

        private static Regex _cachedUrlRegex;
        /// <summary>
        /// Validates the structural integrity of a URL. This does not validate if the website will actually
        /// do anything, simply if it looks properly structured as a URL.
        /// </summary>
        /// <remarks>http://regexlib.com/REDetails.aspx?regexp_id=284</remarks>
        public static Regex UrlRegex
        {
            get
            {
                // REFERENCE: http://msdn2.microsoft.com/en-us/library/01escwtf.aspx
                if (_cachedUrlRegex == null)
                {
                    _cachedUrlRegex = new Regex(@"http://([\w-]+\.)+[\w-]+(/[\w-./?%&=]*)?");
                }
                return _cachedUrlRegex;
            }
        }

        private static Regex _cachedZipCodeRegex;
        /// <summary>
        /// It accepts 90210 or 90210-1234.
        /// 
        /// Reference: http://regexlib.com/Search.aspx?k=us+phone+number
        /// </summary>
        public static Regex ZipCodeRegex
        {
            get
            {
                // REFERENCE: http://msdn2.microsoft.com/en-us/library/01escwtf.aspx
                if (_cachedZipCodeRegex == null)
                {
                    // Anchored at both ends, so the whole text must be the zip code.
                    _cachedZipCodeRegex = new Regex(@"^\d{5}(-\d{4})?$");
                }
                return _cachedZipCodeRegex;
            }
        }

        /// <summary>
        /// Extension method to verify an object is either not null or not an empty string.
        /// </summary>
        public static void AssertArgumentIsNotNullOrDeleted(this string text, string argumentName)
        {
            // The check covers empty as well as null, so "" raises the same exception as null.
            if (string.IsNullOrEmpty(text))
            {
                throw new ArgumentNullOrEmptyException(argumentName);
            }
        }

        public static object Deserialize(this string xmlText, Type newType)
        {
            // The text is encoded as ASCII, so any non-ASCII character becomes '?' before the
            // serializer reads it.
            using (var ms = new MemoryStream(Encoding.ASCII.GetBytes(xmlText)))
            {
                var serializer = new XmlSerializer(newType);
                return serializer.Deserialize(ms);
            }
        }		
        
		/// <summary>
        /// Uses the Windows Data Protection API (DPAPI) to encrypt data.
        /// </summary>
        public static byte[] EncryptWithDpapi(this string text)
        {
            return EncryptWithDpapi(text, DataProtectionScope.LocalMachine, null);
        }

        /// <summary>
        /// Uses the Windows Data Protection API (DPAPI) to encrypt data.
        /// </summary>
        public static byte[] EncryptWithDpapi(this string text, string privateKey)
        {
            return EncryptWithDpapi(text, DataProtectionScope.LocalMachine, privateKey);
        }

        /// <summary>
        /// Uses the Windows Data Protection API (DPAPI) to encrypt data.
        /// </summary>
        public static byte[] EncryptWithDpapi(this string text, DataProtectionScope scope)
        {
            return EncryptWithDpapi(text, scope, null);
        }

        /// <summary>
        /// Uses the Windows Data Protection API (DPAPI) to encrypt data.
        /// </summary>
        public static byte[] EncryptWithDpapi(this string text, DataProtectionScope scope, string privateKey)
        {
            if (text == null)
            {
                throw new ArgumentException("The argument passed into this method must not be null.", "text");
            }
            byte[] originalBytes = Encoding.UTF8.GetBytes(text);
            // A null or empty key means no extra entropy is passed to DPAPI. Decryption must then
            // also pass no entropy, and passing a non-empty key must match exactly.
            byte[] entropy = string.IsNullOrEmpty(privateKey) ? null : Encoding.UTF8.GetBytes(privateKey);

            // With the LocalMachine scope, any process on the same machine can decrypt the result.
            // The bytes cannot be decrypted on another machine.
            byte[] encryptedBytes = ProtectedData.Protect(originalBytes, entropy, scope);
            return encryptedBytes;
        }

        /// <summary>
        /// Returns false unless this instance matches one of the specified values.
        /// StringComparison.OrdinalIgnoreCase is used during the comparison.
        /// </summary>
        public static bool EndsWith(this string text, StringCollection testValues)
        {
            return EndsWith(text, testValues, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns false unless this instance matches one of the specified values.
        /// </summary>
        public static bool EndsWith(this string text, StringCollection testValues, StringComparison stringComparison)
        {
            if (testValues == null)
            {
                return false;
            }

            // An empty text returns false even when testValues contains "". text.EndsWith("")
            // would otherwise be true.
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }

            foreach (string item in testValues)
            {
                if (text.EndsWith(item, stringComparison))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Evaluates whether one string is equal to another or whether both strings are null.
        /// 
        /// For example:
        /// 
        /// string a = null;
        /// string b = null;
        /// 
        /// a.EqualsOrBothNull(b); //true
        /// </summary>
        public static bool EqualsOrBothNull(this string value, string other)
        {
            //Both strings are null.
            if (value == null)
            {
                return other == null;
            }

            //Check if other is null.
            if (other == null)
            {
                // This is reached only when value is non-null, so it always returns false.
                return value == null;
            }

            return value.Equals(other);
        }

        /// <summary>
        /// Evaluates whether one string is equal to another or whether both strings are null.
        /// 
        /// For example:
        /// 
        /// string a = null;
        /// string b = null;
        /// 
        /// a.EqualsOrBothNull(b); //true
        /// </summary>
        public static bool EqualsOrBothNull(this string value, string other, StringComparison comparisonType)
        {
            //Both strings are null.
            if (value == null)
            {
                return other == null;
            }

            //Check if other is null.
            if (other == null)
            {
                return value == null;
            }

            return value.Equals(other, comparisonType);
        }
		
        public static bool IsEmailAddress(this string text)
        {
            // There is no null guard here. Regex.IsMatch throws ArgumentNullException on null,
            // unlike the other Is* checks, which return false.
            return EmailAddressRegex.IsMatch(text);
        }

        /// <summary>
        /// Evaluates whether an address is a Fully Qualified Domain Name (FQDN) address.
        /// </summary>
        /// <remarks>
        /// Since no TLD exists without a "." (periods), it must include one. Other Rules:
        /// * FQDN's can't start with a number
        /// * Domain names can only contain a-z, 0-9, - (dash)
        /// * and _ (underscore)
        ///
        /// 
        /// Next evaluates the entire string as one unbroken segment. 
        /// If the period appears as the rightmost character then it should continue to the end of the string.
        /// If not then the starting process is repeated one step forward.
        /// </remarks>
        private static String FQDNADDRESS_PATTERN = @"(?=^.{1,254}$)(^(?:(?:(?!\d+\.)[a-zA-Z0-9_\-]{1,63}\.)+[a-zA-Z0-9_\-]*|[a-zA-Z0-9_\-]+)(?:[a-zA-Z]{2,})$)";

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Fqdn")]
        public static bool IsFqdnAddress(this string address)
        {
            // A new Regex is built on each call, unlike the cached patterns above. The lookahead
            // limits the total length to 1 to 254 characters. Each label before a dot is 1 to 63
            // characters and may not be all digits; a label only ends at a dot, so a rejected name
            // fails without trying every split of its letters. The name must end in at least two
            // letters.
            Regex fqdnRegex = new Regex(FQDNADDRESS_PATTERN);
            Match m = fqdnRegex.Match(address);
            return m.Success;
        }

        public static bool IsEmpty(this string text)
        {
            return IsNullOrEmpty(text);
        }

        public static bool IsInteger(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }
            bool isNumeric = true;
            // This cannot be reached after the IsNullOrEmpty check above.
            if (value.Length <= 0)
            {
                return false;
            }
            foreach (char item in value)
            {
                // Only ASCII 0-9 count, so signs, spaces and other Unicode digits make this false.
                // Length is not limited, so "99999999999" is true even though it would overflow
                // int.
                if (item != '0' && item != '1' && item != '2' && item != '3' && item != '4' && item != '5' && item != '6' && item != '7' && item != '8' && item != '9')
                {
                    isNumeric = false;
                    break;
                }
            }
            return isNumeric;
        }

        public static bool IsNotEmpty(this string text)
        {
            return string.IsNullOrEmpty(text) == false;
        }

        public static bool IsNotNullOrEmpty(this string text)
        {
            return string.IsNullOrEmpty(text) == false;
        }

        public static bool IsNullOrEmpty(this string text)
        {
            return String.IsNullOrEmpty(text);
        }

        /// <summary>
        /// Evaluates whether the value is null, empty, or has the text of "N/A", case insensitively.
        /// 
        /// This has been used for addresses that have the type of N/A associated to them.
        /// </summary>
        public static bool IsNullOrEmptyOrNA(this string text)
        {
            if (text == null)
            {
                return true;
            }

            if (string.IsNullOrEmpty(text))
            {
                return true;
            }

            // The value is trimmed before comparing, so " n/a " counts. Whitespace-only text that
            // is not N/A returns false.
            if (text.Trim().Equals("N/A", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Evaluates whether a string value is Numeric.
        /// 
        /// This only checks that a string consists of all numbers.
        /// </summary>
        public static bool IsNumeric(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }
            bool isNumeric = true;
            if (value.Length <= 0)
            {
                return false;
            }

            int count = 0;
            foreach (char item in value)
            {
                // A '-' is allowed only as the first character. "-1.5" is true, but "1-5" is
                // false.
                if (item == '-' && count > 0)
                {
                    isNumeric = false;
                    break;
                }

                //Don't include +
                if (item != '0' && item != '1' && item != '2' && item != '3' && item != '4' && item != '5' && item != '6' && item != '7' && item != '8' && item != '9' && item != '-' && item != '.')
                {
                    isNumeric = false;
                    break;
                }

                count++;
            }
            return isNumeric;
        }

        /// <summary>
        /// Performs a regular expression check.
        /// </summary>
        public static bool IsPhoneNumber10(this string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }

            return PhoneNumber10Regex.IsMatch(text);
        }

        /// <summary>
        /// Performs a regular expression check.
        /// </summary>
        public static bool IsSocialSecurityNumber(this string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }

            return SocialSecurityNumberRegex.IsMatch(text);
        }

        /// <summary>
        /// Performs a regular expression check.
        /// </summary>
        public static bool IsUrl(this string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }

            return UrlRegex.IsMatch(text);
        }

        /// <summary>
        /// Evaluates whether a string has a valid display name value.
        /// </summary>
        public static bool IsValidDisplayName(this string text)
        {
            // The group is optional, so "" returns true. A null input throws inside Regex.Match.
            // A name may not end in '-' or '_'. One group takes the whole name, so a rejected
            // name fails in linear time.
            Regex r = new Regex(@"^([a-zA-Z0-9-_ ]*[a-zA-Z0-9 ])?$");
            Match m = r.Match(text);
            return m.Success;
        }

        /// <summary>
        /// Performs a regular expression check.
        /// </summary>
        public static bool IsZipCode(this string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }

            return ZipCodeRegex.IsMatch(text);
        }

        /// <summary>
        /// Pads the end of a string with white space until it has reached the specified minimum length. If the string
        /// is already larger then the specified size. Its cutoff.
        /// </summary>
        /// <param name="text">The value to be padded, does not need to exist.</param>
        /// <param name="minimumWidth">The minimum amount of characters to be padded for.</param>
        /// <param name="maximumWidth">The maximum number of characters to be padded for.</param>
        /// <returns></returns>
        public static string PadRight(this string text, int minimumWidth, int maximumWidth)
        {
            return PadRight(text, minimumWidth, maximumWidth, ' ');
        }

        /// <summary>
        /// Pads the end of a string with white space until it has reached the specified minimum length. If the string
        /// is already larger then the specified size. Its cutoff.
        /// </summary>
        /// <param name="text">The value to be padded, does not need to exist.</param>
        /// <param name="minimumWidth">The minimum amount of characters to be padded for.</param>
        /// <param name="maximumWidth">The maximum number of characters to be padded for.</param>
        /// <param name="padWithValue">The character(s) value to be added to the end. It uses this value and pads the
        /// end of the string until it has reached the minimum length (or maximum in required).</param>
        /// <returns></returns>
        public static string PadRight(this string text, int minimumWidth, int maximumWidth, char padWithValue)
        {
            text = text ?? string.Empty;

            // This is checked first, so maximumWidth 0 returns "" even for a non-empty text.
            if (maximumWidth <= 0)
            {
                return string.Empty;
            }

            if (text.Length > maximumWidth)
            {
                // Longer text is cut to maximumWidth. "abcdef" with maximum 4 gives "abcd".
                return text.Substring(0, maximumWidth);
            }

            // The pad target is capped at maximumWidth. Minimum 10 and maximum 6 pads "ab" to 6
            // characters.
            int width = (minimumWidth > maximumWidth) ? maximumWidth : minimumWidth;
            return text.PadRight(width, padWithValue);
        }

        /// <summary>
        /// The actual text value of '&' has special meaning. To replace a character within an ampersand,
        /// you need to double its usage. This replaces &&'s, with the actual decoded value of &. 
        /// It takes a single &, and removes it.
        /// </summary>
        public static string RemoveAmpersand(this string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                throw new ArgumentNullException("text");
            }

            // The text is split at each "&&", single '&'s are dropped from the parts, and the parts
            // are joined with '&'. "A&&B&C" gives "A&BC", and other text is kept as it is.
            string[] parts = text.Split(new[] { "&&" }, StringSplitOptions.None);
            for (int i = 0; i < parts.Length; i++)
            {
                parts[i] = parts[i].Replace("&", String.Empty);
            }
            return string.Join("&", parts);
        }

		private static Regex _removeSpecialCharactersRegex = null;
        /// <summary>
        /// Removes the \n, \r, \t characters from the string.
        /// </summary>
        public static string RemoveSpecialCharacters(this string text)
        {
            //http://msdn.microsoft.com/en-us/library/gg578045.aspx
            if (_removeSpecialCharactersRegex == null)
            {
                _removeSpecialCharactersRegex = new Regex(@"\n|\r|\t");
            }
            // A null text throws inside Regex.Replace.
            return _removeSpecialCharactersRegex.Replace(text, @"");
        }
		
		/// <summary>
        /// Repeats the text the number of times specified.
        /// 
        /// Used mostly for making pretty log lines.
        /// </summary>
        public static string Repeat(this string textToRepeat, int numberOfRepeats)
        {
            if (string.IsNullOrEmpty(textToRepeat))
            {
                throw new ArgumentNullException("textToRepeat");
            }

            if (numberOfRepeats < 1)
            {
                return string.Empty;
            }

            // The capacity reserves room for one extra repeat. Text of length 3 repeated 4 times
            // reserves 15 characters and uses 12.
            StringBuilder builder = new StringBuilder(textToRepeat.Length * (numberOfRepeats + 1));
            for (int i = 0; i < numberOfRepeats; i++)
            {
                builder.Append(textToRepeat);
            }
            return builder.ToString();
        }

        public static string[] Split(this string delimitedText, char delimiter)
        {
            if (string.IsNullOrEmpty(delimitedText))
            {
                // Empty input gives an empty array rather than string.Split's single empty
                // element.
                return new string[0];
            }

            return delimitedText.Split(delimiter);
        }

        public static string[] Split(this string delimitedText, char delimiter, int maxResults)
        {
            if (string.IsNullOrEmpty(delimitedText))
            {
                return new string[0];
            }

            return delimitedText.Split(new char[] { delimiter }, maxResults);
        }

        /// <summary>
        /// Performs a case insensitive test to see if the string begins with the specified character.
        /// </summary>
        /// <param name="text">The string to test.</param>
        /// <param name="value">the character to test for.</param>
        public static bool StartsWith(this string text, char value, bool ignoreCase)
        {
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }

            if (ignoreCase)
            {
                // Both sides are upper-cased with the invariant culture, so the result does not
                // depend on the current thread culture.
                return char.ToUpper(text[0], CultureInfo.InvariantCulture) == char.ToUpper(value, CultureInfo.InvariantCulture);
            }

            return text[0] == value;
        }

        /// <summary>
        /// Returns a substring of this instance. The substring begins after the specified text and extends
        /// until the beginning of the specified ending.
        /// </summary>
        public static string Substring(this string text, string startAfter, string endBefore)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }

            // An empty text returns "" before the marker arguments are checked, so empty markers
            // throw only for non-empty text.
            if (text.Length < 1)
            {
                return string.Empty;
            }

            if (string.IsNullOrEmpty(startAfter))
            {
                throw new ArgumentNullOrEmptyException("startAfter");
            }

            if (string.IsNullOrEmpty(endBefore))
            {
                throw new ArgumentNullOrEmptyException("endBefore");
            }

            //Retrieves the message...
            int startAfterIndex = text.IndexOf(startAfter, StringComparison.Ordinal);
            if (startAfterIndex < 0)
            {
                return string.Empty;
            }

            //Adjusts it to be right after the 'Transferred From: '
            startAfterIndex += startAfter.Length;
            if (startAfterIndex >= text.Length)
            {
                return string.Empty;
            }

            // The search for endBefore starts just past startAfter, so an endBefore that overlaps
            // or comes before startAfter is not found. For "a[x]b" with "[" and "]", the result is
            // "x".
            int searchEnd = text.IndexOf(endBefore, startAfterIndex, StringComparison.Ordinal);
            if (searchEnd < 0)
            {
                return string.Empty;
            }

            //Retrieves the substring between startAfter and endBefore
            if (searchEnd - startAfterIndex < 1)
            {
                return string.Empty;
            }

            return text.Substring(startAfterIndex, searchEnd - startAfterIndex);
        }

        public static string Substring(this string text, string startAfter)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }

            if (text.Length < 1)
            {
                return string.Empty;
            }

            if (string.IsNullOrEmpty(startAfter))
            {
                throw new ArgumentNullOrEmptyException("startAfter");
            }

            //Retrieves the message...
            int startAfterIndex = text.IndexOf(startAfter, StringComparison.Ordinal);
            if (startAfterIndex < 0)
            {
                return string.Empty;
            }

            //Adjusts it to be right after the 'Transferred From: '
            startAfterIndex += startAfter.Length;
            if (startAfterIndex >= text.Length)
            {
                return string.Empty;
            }

            return text.Substring(startAfterIndex);
        }

        public static bool? ToBoolean(this string booleanValue)
        {
            if (string.IsNullOrEmpty(booleanValue))
            {
                return null;
            }

            // The value is trimmed, so " yes " is true. Anything other than the six listed words
            // returns null, not false.
            booleanValue = booleanValue.Trim();

            if (string.Compare(booleanValue, "True", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return true;
            }

            if (string.Compare(booleanValue, "Yes", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return true;
            }

            if (string.Compare(booleanValue, "1", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return true;
            }

            if (string.Compare(booleanValue, "False", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return false;
            }

            if (string.Compare(booleanValue, "No", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return false;
            }

            if (string.Compare(booleanValue, "0", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return false;
            }

            return null;
        }

        public static byte[] ToBytes(this string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return new byte[0];
            }

            // UTF-16 little-endian, two bytes per character.
            return Encoding.Unicode.GetBytes(text);
        }

        public static byte[] ToBytes(this string text, int absoluteTextLength)
        {
            if (string.IsNullOrEmpty(text))
            {
                return new byte[0];
            }

            if (absoluteTextLength < 1)
            {
                return new byte[0];
            }

            // The text is only padded with spaces, never truncated. Length 3 with
            // absoluteTextLength 5 gives 10 bytes, but a longer text keeps its full length.
            text = text.PadRight(absoluteTextLength);

            return Encoding.Unicode.GetBytes(text);
        }

        /// <summary>
        /// Takes the string and delimits it by a comma and returns each item in an array,
        /// each item being a byte.
        /// </summary>
        public static byte[] ToBytesByDelimiter(this string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return new byte[0];
            }

            List<byte> bytes = new List<byte>();
            foreach (string number in text.Split(','))
            {
                // Empty items are skipped, so "1,,2," gives {1,2}. A non-numeric item or one
                // outside 0-255 makes byte.Parse throw.
                if (string.IsNullOrEmpty(number) == false)
                {
                    bytes.Add(byte.Parse(number, CultureInfo.InvariantCulture));
                }
            }
            return bytes.ToArray();
        }

        public static string ToCsv(this string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }

            //First Escape the string.
            return "\"" + text.Replace(@"""", @"""""") + "\"";
        }

        public static object ToDatabaseValue(this string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return DBNull.Value;
            }

            return text;
        }

        public static decimal? ToDecimal(this string text)
        {
            // Digits, dashes and dots are kept, so "-5.2" parses as -5.2. The dot is the decimal
            // separator whatever the current culture.
            string value = ToNumeric(text, true, true);

            decimal result = 0;
            if (decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out result) == false)
            {
                return null;
            }
            return result;
        }

        public static decimal ToDecimalOrZero(this string text)
        {
            var value = ToDecimal(text);
            if (value == null)
            {
                return 0;
            }

            return value.GetValueOrDefault(0);
        }

        public static string ToHtml(this string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }

            string html = "";
            foreach (char c in text)
            {
                // Strings are concatenated in a loop, so time grows quadratically with the length
                // of the text.
                html += CharHelper.ToHtml(c);
            }

            return html;
        }

        public static int? ToInt(this string text)
        {
            // Every character but digits, dashes and dots is dropped first. "-12" becomes -12,
            // while "1.5" is no int and gives null, as do values beyond int range.
            string value = ToNumeric(text, true, true);

            int result = 0;
            if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) == false)
            {
                return null;
            }
            return result;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "int")]
        public static int ToIntOrZero(this string text)
        {
            int? value = ToInt(text);
            if (value == null)
            {
                return 0;
            }

            return value.GetValueOrDefault(0);
        }

        public static List<string> ToList(this string text, int itemLength)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }

            if (itemLength <= 0)
            {
                throw new ArgumentOutOfRangeException("itemLength");
            }

            int length = text.Length;
            // Text no longer than itemLength, including "", comes back as a single item.
            if (length <= itemLength)
            {
                return new List<string>() { text };
            }

            List<string> list = new List<string>();
            for (int index = 0; index < length; index += itemLength)
            {
                // The last chunk holds the remainder. "abcde" with length 2 gives "ab", "cd", "e".
                list.Add(text.Substring(index, Math.Min(length - index, itemLength)));
            }
            return list;
        }

        public static long? ToLong(this string text)
        {
            // This keeps the sign and decimal point as ToInt does, so "-7" gives -7 and "1.5"
            // gives null.
            string value = ToNumeric(text, true, true);

            long result = 0;
            if (long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) == false)
            {
                return null;
            }
            return result;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "long")]
        public static long ToLongOrZero(this string text)
        {
            long? value = ToLong(text);
            if (value == null)
            {
                return 0;
            }

            return value.GetValueOrDefault(0);
        }

        /// <summary>
        /// Returns a numeric representation of the value. (This purely keeps and concatenates the numbers in the order
        /// presented in the input). Dashes are not included in the output.
        /// 
        /// For example: 899-1222-44a => 899122244
        /// </summary>
        public static string ToNumeric(this string text)
        {
            return ToNumeric(text, false, false);
        }

        /// <summary>
        /// Returns a numeric representation. The only non-numeric value to remain intact are dashes
        /// which are useful on cellphones and social security numbers.
        /// 
        /// For example: 899-1222-44a => 899-1222-44
        /// </summary>
        public static string ToNumeric(this string text, bool keepDashes)
        {
            return ToNumeric(text, keepDashes, false);
        }

        /// <summary>
        /// Returns a numeric representation. The only non-numeric value to remain intact are dashes
        /// which are useful on cellphones and social security numbers.
        /// 
        /// For example: 899-1222-44a => 899-1222-44
        /// </summary>
        public static string ToNumeric(this string text, bool keepDashes, bool keepDecimals)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }

            StringBuilder builder = new StringBuilder();
            foreach (char c in text)
            {
                // char.IsNumber also accepts non-ASCII digits and numeric symbols such as '½'.
                // Those characters may later fail to parse.
                if (char.IsNumber(c))
                {
                    builder.Append(c);
                }
                else if (keepDashes && c == '-')
                {
                    builder.Append(c);
                }
                else if (keepDecimals && c == '.')
                {
                    builder.Append(c);
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Returns a string value that consists only of numbers. Everything other then numbers is ignored.
        /// 
        /// It is useful given an amount or social security number and you need to get the strictest underlying 
        /// number.
        /// 
        /// For example the social security number - 899-122-1564 and the amount $16.96 have numbers that you likely
        /// need to acquire when doing data migration.
        /// </summary>
        public static string ToNumericText(this string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }

            StringBuilder builder = new StringBuilder();
            foreach (char c in text)
            {
                if (char.IsNumber(c))
                {
                    builder.Append(c);
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Deserializes an xml fragment into a .NET object.
        /// </summary>
        public static object ToObject(this string xmlText, Type newType)
        {
            if (string.IsNullOrEmpty(xmlText))
            {
                // Empty text or a null type gives null instead of an exception.
                return null;
            }

            if (newType == null)
            {
                return null;
            }

            // The text is read as text, so non-ASCII characters are kept.
            using (var reader = new StringReader(xmlText))
            {
                var serializer = new XmlSerializer(newType);
                return serializer.Deserialize(reader);
            }
        }

        /// <summary>
        /// Deserializes an xml fragment into a .NET object.
        /// </summary>
        public static object ToObjectByDataContract(this string xmlText, Type newType)
        {
            if (string.IsNullOrEmpty(xmlText))
            {
                return null;
            }

            if (newType == null)
            {
                return null;
            }

            using (var reader = XmlReader.Create(new StringReader(xmlText)))
            {
                var serializer = new DataContractSerializer(newType);
                return serializer.ReadObject(reader);
            }
        }

        /// <summary>
        /// Deserializes an xml fragment into a .NET object.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter")]
        public static T ToObjectByDataContract<T>(this string xmlText)
        {
            if (string.IsNullOrEmpty(xmlText))
            {
                return default(T);
            }

            using (var reader = XmlReader.Create(new StringReader(xmlText)))
            {
                var serializer = new DataContractSerializer(typeof(T));
                return (T)serializer.ReadObject(reader);
            }
        }

        /// <summary>
        /// Returns a secure string.
        /// 
        /// REFERENCE: http://msdn2.microsoft.com/en-us/library/2cwf8h43.aspx
        /// </summary>
        public static SecureString ToSecureString(this string text)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }

            SecureString ss = new SecureString();

            try
            {
                foreach (char c in text)
                {
                    ss.AppendChar(c);
                }
                // Once read-only, the caller cannot append to the SecureString.
                ss.MakeReadOnly();
            }
            catch (Exception)
            {
                if (ss != null)
                {
                    ss.Dispose();
                }
                // The partly built SecureString is disposed before the exception is rethrown.
                throw;
            }
            return ss;
        }

        /// <summary>
        /// Converts an Array into a sorted string array with all duplicate values removed.
        /// </summary>
        public static string[] ToSortedUniqueArray(this string[] value)
        {
            if (value == null)
            {
                return new string[0];
            }
            return ToSortedUniqueList(value).ToArray();
        }

        /// <summary>
        /// Converts an Array into a sorted string List with all duplicate values removed.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
        public static List<string> ToSortedUniqueList(this string[] value)
        {
            if (value == null)
            {
                return new List<string>();
            }

            List<string> newList = ArrayHelper.ToUniqueList(value);

            //This sort isn't match case, it uses the string comparer.
            newList.Sort();
            return newList;
        }

        public static string TrimToNull(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }

            // Whitespace-only input also returns null.
            value = value.Trim();

            if (string.IsNullOrEmpty(value))
            {
                return null;
            }

            return value;
        }

        /// <summary>
        /// Finds the given attribute in the xml document and returns the attribute's value.
        /// 
        /// This is not casing case sensitive to retrieve attribute values. However, it 
        /// also requires you to know the element name you are reading from.
        /// 
        /// In reality you only need to pass an attribute name to a fragment of XML in which
        /// there is a matching attribute.
        /// 
        /// So '<worker branch="123"/>'.XmlReadAttribute("worker", "branch") => 123
        /// </summary>
        public static string XmlReadAttribute(this string xmlText, string elementName, string attributeName)
        {
            return XmlReadAttribute(xmlText, elementName, attributeName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Finds the given attribute in the xml document and returns the attribute's value.
        /// </summary>
        public static string XmlReadAttribute(this string xmlText, string elementName, string attributeName, StringComparison stringComparison)
        {
            //This function does not enforce proper casing, it'll take the first match.

            //StackOverflow Consensus - http://stackoverflow.com/questions/358929/is-this-in-the-spec-to-xml-case-sensitivity
            //Also what does your attribute case mean? "yes" =!= "YES" ? What if you want "true" then "tRue"? It is also
            //much more user friendly to accept anything under the sun, which isn't asking too much (you just need to implement
            //"friendly" comparison functions).

            if (string.IsNullOrEmpty(xmlText))
            {
                throw new ArgumentNullException("xmlText");
            }

            if (string.IsNullOrEmpty(attributeName))
            {
                throw new ArgumentNullException("attributeName");
            }

            if (string.IsNullOrEmpty(elementName))
            {
                throw new ArgumentNullException("elementName");
            }

            using (StringReader stringReader = new StringReader(xmlText))
            {
                XmlTextReader reader = new XmlTextReader(stringReader);
                // A null XmlResolver stops external entities and DTDs from being fetched.
                reader.XmlResolver = null;
                reader.WhitespaceHandling = WhitespaceHandling.None;
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        // The element name is compared to LocalName, so any namespace prefix is
                        // ignored. The attribute is compared to Name, which keeps its prefix.
                        if (string.Compare(reader.LocalName, elementName, stringComparison) != 0)
                        {
                            continue;
                        }

                        while (reader.MoveToNextAttribute())
                        {
                            if (string.Compare(reader.Name, attributeName, stringComparison) == 0)
                            {
                                // The first matching element that holds the attribute wins. A
                                // match is searched for only in elements after that.
                                return reader.Value;
                            }
                        }
                    }
                }
            }
            // null means no matching element or attribute was found.
            return null;
        }
    }
}
