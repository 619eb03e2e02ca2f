using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using Lorsalia.Utilities.Generic;

[assembly: SuppressMessage("Microsoft.Design", "CA1810:InitializeReferenceTypeStaticFieldsInline")]

namespace Lorsalia.Utilities.Generic
{
	/// <summary>
	/// Utilities for working with strings
	/// </summary>
	public static class StringUtilities
	{
		// Indices for the 'sm_SpaceString' cache. Each entry is an array of strings.
		// Each index into the array is a string of spaces with
		// a length equal to the index. Therefore, sm_SpaceString[2] is
		// the string "  ".
		private static string[] sm_SpaceString = null;

		/// <summary>
		/// The regular expression for variables delimited by [$]{ ... }.
		/// </summary>
		public static readonly string VARIABLE_DOLLAR_CURLY=@"[$][{](.*?)[}]";
		/// <summary>
		/// The regular expression for variables delimited by % ... %.
		/// </summary>
		public static readonly string VARIABLE_PERCENT_PERCENT=@"[%](.*?)[%]";


		#region AddLinePrefix

		/// <summary>
		/// Prefix all the lines in the string with a specified prefix string. Used to indent blocks of text.
		/// </summary>
		/// <param name="prefix"> The prefix string to insert ahead of the lines. </param>
		/// <param name="message"> The string that may have multiple lines. </param>
		/// <returns> A string with all of the original lines in Message, prefixed with the prefix string. </returns>
		public static string AddLinePrefix(this string prefix, string message)
		{
			if (string.IsNullOrEmpty(message))
			{
				return message;
			}
			// The pattern matches both "\n" and "\r\n", so every line break in the result is CRLF.
			// The first line gets the prefix too. For example, "> " with "a\nb" gives "> a\r\n>
			// b". A trailing newline leaves a bare prefix at the end.
			return prefix + Regex.Replace(message, @"\r?\n", "\r\n" + prefix, RegexOptions.Multiline);
		}

		#endregion

		#region ByteArrayToString

		/// <summary>
		/// Converts the byte array to a string (2 ascii characters per byte).
		/// Example: "02D6BE45009300FF".
		/// </summary>
		/// <param name="byteArray">Input Byte Array.</param>
		/// <param name="numBytes">Number Of Bytes to Copy.</param>
		/// <returns>This byte arrary expressed as a string.</returns>
		public static string ByteArrayToString(byte[] byteArray, int? numBytes = null)
		{
			// A numBytes larger than the array is clamped to its length. A negative numBytes makes
			// the StringBuilder capacity negative, and that throws.
			int numBytesToCopy=(numBytes != null) ? Math.Min((int)numBytes, byteArray.Length) : byteArray.Length;
			StringBuilder hex = new StringBuilder(numBytesToCopy * 2);
			for (int ii = 0; ii < numBytesToCopy; ++ii)
			{
				// "x2" gives lowercase with a leading zero, so {0x02, 0xD6} becomes "02d6".
				hex.AppendFormat("{0:x2}", byteArray[ii]);
			}
			return hex.ToString();
		}
		#endregion

		#region ToTitleCase

		/// <summary>
		/// Convert a string into title case.
		/// </summary>
		/// <param name="text">String to convert.</param>
		/// <param name="culture">The specific culture to use, null for automatic culture.</param>
		/// <returns>The text specified in title case.</returns>
		public static string ToTitleCase(this string text, System.Globalization.CultureInfo culture = null)
		{
			if (culture == null)
			{
				culture = System.Globalization.CultureInfo.CurrentCulture;
			}
			// TextInfo.ToTitleCase leaves words that are entirely uppercase unchanged. Null text
			// throws.
			return culture.TextInfo.ToTitleCase(text);
		}
		#endregion

		#region Equals (Invariant Ignore Case)
		/// <summary>
		/// Determine whether two strings are equal, ignoring case.
		/// </summary>
		public static bool EqualsInvariantIgnoreCase(this string s1, string s2)
		{
			// A null s1 throws NullReferenceException; a null s2 gives false.
			return s1.Equals(s2, StringComparison.InvariantCultureIgnoreCase);
		}
		#endregion

		#region Contains (Invariant Ignore Case)
		/// <summary>
		/// Determine whether one string contains another, ignoring case.
		/// </summary>
		public static bool ContainsInvariantIgnoreCase(this string s1, string s2)
		{
			// An empty s2 always gives true, because IndexOf finds it at 0. A null s2 throws.
			return s1.IndexOf(s2, StringComparison.InvariantCultureIgnoreCase)>=0;
		}
		#endregion

		#region Spaces
		// A string of spaces
		/// <summary>
		/// Return a string having a specified number of spaces.
		/// </summary>
		/// <param name="n"> The number of spaces to include in the result. </param>
		/// <returns> A string consisting of N blank spaces. </returns>
		public static string Spaces(int n)
		{
			// The cache has slots 0 to 1000. A negative n passes this assert and then fails at the
			// array index.
			DebuggingNoTranslate.AlwaysAssert(n <= 1000);
			// Entries are built on first request and then reused, so repeated calls for one width
			// return the same instance.
			if (sm_SpaceString == null)
			{
				sm_SpaceString = new string[1001];
			}
			if (sm_SpaceString[n] == null)
			{
				sm_SpaceString[n] = new String(' ', n);
			}
			return sm_SpaceString[n];
		}
		#endregion

		#region PadRightTruncate
		/// <summary>
		/// Pad a string to be at least as long as the specified length.  If the string is longer than the length, truncate the tail of the string.
		/// </summary>
		/// <param name="str">String input (@this).</param>
		/// <param name="length">Maximum length of the string (truncated), minimum length (padded).</param>
		/// <returns>string which has length between Length-PadLength and Length.</returns>
		public static string PadRightTruncate(this string str, int length)
		{
			// Padding first and then truncating gives exactly length characters. With length 5,
			// "abc" becomes "abc  " and "abcdefg" becomes "abcde".
			return str.PadRight(length).Truncate(length);
		}
		#endregion

		#region Truncate
		/// <summary>
		/// Truncates a string to the specified maximum length.  Returns the same object if truncation not required.
		/// </summary>
		/// <param name="inputString">String input (@this).</param>
		/// <param name="maxLength">Maximum length of the string.</param>
		/// <param name="trailer">Optional trailer string to add such as a period, '...', etc.  The trailer is included in maxLength.</param>
		/// <returns>string</returns>
		public static string Truncate(this string inputString, int maxLength, string trailer = null)
		{
			// Null passes through, and a short enough input comes back as the same instance.
			if (inputString == null || inputString.Length <= maxLength)
			{
				return inputString;
			}
			if (trailer == null)
			{
				return inputString.Substring(0, maxLength);
			}
			DebuggingNoTranslate.AlwaysAssertArg((trailer.Length<=maxLength), "trailer.Length must be <= maxLength");

			// The trailer replaces the tail. For example, "abcdefghij" with maxLength 6 and
			// trailer "..." gives "abc...".
			return inputString.Substring(0, maxLength - trailer.Length) + trailer;
		}
		#endregion

		/// <summary>
		/// Use this value, if set, as the console window size instead of querying the window.
		/// </summary>
		public static int? WordWrapForceConsoleWidth { get; set; }
		#region WordWrap
		/// <summary>
		/// Wrap the specified words at word boundaries to keep each line under a certain width.
		/// </summary>
		/// <param name="input">The string to wrap.</param>
		/// <param name="lineWidth">The maximum width of each line, or if zero or negative use ConsoleUtilities.WindowWidth + lineWidth</param>
		/// <param name="indentWidth">The number of spaces to indent non-initial lines.</param>
		/// <param name="initialIndent">When a value, override the initial indentWidth for the first line of the input only.  Use for word wrapping a message that has a preamble with a specific length.</param>
		/// <param name="separatorRegex">The Regex to separator words. Default is a regex to parse one or more spaces</param>
		/// <param name="separator">The string to separate words. The separator appears between each word, but not at the end of the line.</param>
		/// <param name="initialLineOffset">Characters reserved for the first line only.  Default == 0</param>
		/// <returns>
		/// The input string wrapped into a multi-line string.
		/// </returns>
		public static string WordWrap(this string input, int lineWidth = 0, int indentWidth = 0, int? initialIndent = null, string separatorRegex=@" +", string separator=" ", int initialLineOffset=0) {
			// initialIndent applies to the first line only; it is replaced by indentWidth at the
			// first wrap.
			int initialIndentWidth = initialIndent ?? indentWidth;
			// A forced width overrides every lineWidth argument, positive ones included.
			if (WordWrapForceConsoleWidth != null) {
				lineWidth = (int)WordWrapForceConsoleWidth;
			} else if (lineWidth <= 0)
			{
				// A non-positive width is relative to the window, so -2 on an 80-column window
				// gives 78.
				lineWidth = ConsoleUtilties.WindowWidth() + lineWidth;
			}
			StringBuilder wrappedInput = new StringBuilder();
			int lineLength = 0;
			// The default " +" merges runs of spaces. A leading space yields an empty first token.
			string[] tokens=Regex.Split(input, separatorRegex);
			foreach (string word in tokens)
			{
				// An empty first word with no indent leaves lineLength at zero, so the next word
				// is also placed as a line start, with no separator before it.
				if (lineLength == 0)
				{
					//Append no newline for initial preamble of line.
					wrappedInput.Append(Spaces(initialIndentWidth));
					wrappedInput.Append(word);
					lineLength = word.Length + initialIndentWidth;
				}
				else if (lineLength + separator.Length + word.Length >= lineWidth-initialLineOffset)
				{
					//new line after running out of room.
					wrappedInput.Append("\r\n");
					// The offset is spent at the first wrap and is zero for every later line.
					initialLineOffset=0;
					lineLength = 0;
					initialIndentWidth = indentWidth;
					wrappedInput.Append(Spaces(initialIndentWidth));
					// A word longer than the width is still placed whole on its own line.
					wrappedInput.Append(word);
					lineLength += word.Length + initialIndentWidth;
				}
				else
				{
					wrappedInput.Append(separator);
					wrappedInput.Append(word);
					lineLength += word.Length + separator.Length;
				}
			}
			return wrappedInput.ToString();
		}
		#endregion

		#region EmptyAsNull
		/// <summary>
		/// If string is empty, return null, otherwise return input string.
		/// </summary>
		/// <param name="val">String to test.</param>
		/// <returns>Null if string is empty or null, input string otherwise.</returns>
		public static string EmptyAsNull(this string val)
		{
			if (string.IsNullOrEmpty(val))
			{
				return null;
			}
			return val;
		}
		#endregion

		#region ExpandVariables
		/// <summary>
		/// Expand the variables within a string.  When a variable is missing, invoke the supplied function, default
		/// behavior is to assert.
		/// </summary>
		/// <param name="unexpanded">String with embedded variables</param>
		/// <param name="variableRegex"> Regex specifying a variable, should contain one group, which will be the variable name.</param>
		/// <param name="variables">Dictionary containing the variables.</param>
		/// <param name="handleMissingVariable">Function that when called with the variable name will return an expanded value.</param>
		public static string ExpandVariables(string unexpanded, string variableRegex, IDictionary<string, string> variables, Func<string, string> handleMissingVariable=null)
		{
			return Regex.Replace(unexpanded, variableRegex, m =>
			{
				// Group 1 must be the name. With VARIABLE_DOLLAR_CURLY, "${HOME}" looks up "HOME".
				// Inserted values are not rescanned, so a value containing "${x}" stays literal.
				// Name matching follows the dictionary's own comparer.
				string variableName = m.Groups[1].Value;
				if (variables.ContainsKey(variableName))
				{
					return variables[variableName];
				}
				else if (handleMissingVariable!=null)
				{
					return handleMissingVariable(variableName);
				}
				else
				{
					Debugging.AlwaysAssert(UtilityError.VariableNotDefined, false, variableName);
					return null;
				}
			});
		}
		/// <summary>
		/// Expand the variables within a string.  When a variable is missing, invoke the supplied function, default
		/// behavior is to assert.
		/// </summary>
		/// <param name="unexpanded">String with embedded variables</param>
		/// <param name="variableRegex"> Regex specifying a variable, should contain one group, which will be the variable name.</param>
		/// <param name="variables">Dictionary containing the variables.</param>
		/// <param name="handleMissingVariable">Function that when called with the variable name will return an expanded value.</param>
		public static string ExpandVariables(string unexpanded, string variableRegex, IDictionary<string, object> variables, Func<string, object> handleMissingVariable = null)
		{
			return Regex.Replace(unexpanded, variableRegex, m =>
			{
				string variableName = m.Groups[1].Value;

				object variableVal;
				if (variables.ContainsKey(variableName))
				{
					variableVal = variables[variableName];
				}
				else if (handleMissingVariable != null)
				{
					variableVal = handleMissingVariable(variableName);
				}
				else
				{
					Debugging.AlwaysAssert(UtilityError.VariableNotDefined, false, variableName);
					variableVal = null;
				}
				// A null value, whether from the dictionary or from the handler, expands to "".
				if (variableVal != null)
				{
					return variableVal.ToString();
				}
				return "";
			});
		}
		#endregion

		#region Chomp
		/// <summary>
		/// Remove the last newline (CRLF) from a string if it exists.
		/// </summary>
		/// <param name="str">String.</param>
		/// <returns>String with no trailing CRLF.</returns>
		public static string Chomp(this string str)
		{
			// Removes the whole trailing run of CR and LF characters, not just one newline, so
			// "a\r\n\r\n" becomes "a".
			return Regex.Replace(str, @"(\r?\n?)+$", "");
		}
		#endregion

		#region Collapse
		/// <summary>
		/// Remove all the whitespace from a string.
		/// </summary>
		/// <param name="str">string input.</param>
		/// <returns>result string with all whitespace removed.</returns>
		public static string Collapse(this string str)
		{
			// Char.IsWhiteSpace also removes tabs, newlines and Unicode spaces.
			return new string(str.Where(x => !Char.IsWhiteSpace(x)).ToArray());
		}
		#endregion

		#region UniqueId, IsUniqId
		// UniqueId
		/// <summary>
		/// Create a GUID string unique to this run.
		/// </summary>
		/// <returns></returns>
		public static string UniqueId()
		{
			return Guid.NewGuid().ToString();
		}

		// Determine if a string is a GUID
		/// <summary>
		/// Determine if a string is a valid unique ID.
		/// </summary>
		/// <param name="uid"></param>
		/// <returns> True if the string is a valid unique ID, false otherwise. </returns>
		public static bool IsUniqueId(string uid)
		{
			if (string.IsNullOrEmpty(uid))
			{
				return false;
			}
			Guid _;
			// Guid.TryParse accepts several layouts, including braces, parentheses and the form
			// without hyphens.
			return Guid.TryParse(uid, out _);
		}
		#endregion

		#region HexStringToBytes
		/// <summary>
		/// Converts a string of 2 hexidecimal digits per byte to a byte array.
		/// </summary>
		/// <param name="hexString"></param>
		/// <returns></returns>
		public static byte[] HexStringToBytes(string hexString)
		{
			if (hexString == null)
			{
				throw new ArgumentNullException("hexString");
			}

			// An odd length is rejected before any parsing. A non-hex pair throws FormatException
			// from byte.Parse.
			if ((hexString.Length & 0x1) != 0)
			{
				throw new ArgumentOutOfRangeException("hexString", hexString, "hexString must contain an even number of characters.");
			}

			byte[] result = new byte[hexString.Length / 2];

			for (int i = 0; i < hexString.Length; i += 2)
			{
				// "02D6" gives {0x02, 0xD6}, and either letter case is accepted. HexNumber also
				// allows surrounding whitespace, so the pair " f" parses as 0x0F.
				result[i / 2] = byte.Parse(hexString.Substring(i, 2), System.Globalization.NumberStyles.HexNumber);
			}

			return result;
		}
		#endregion

		#region ToHexString
		/// <summary>
		/// Converts an array of bytes into a hexidecimal format (e.g, 63 42 D3).
		/// </summary>
		/// <param name="bytes">The array of bytes.</param>
		/// <param name="toLower">Convert the newly created string to lower case.</param>
		/// <param name="removeHyphens">Remove hypens from the resultant string.</param>
		/// <returns></returns>
		public static string ToHexString(this byte[] bytes, bool toLower=false, bool removeHyphens=true)
		{
			if(bytes == null)
			{
				throw new ArgumentNullException("bytes");
			}

			// BitConverter yields uppercase pairs joined by hyphens, as in "63-42-D3". With the
			// defaults this becomes "6342D3".
			string r = BitConverter.ToString(bytes);
			if(removeHyphens)
			{
				r = r.Replace("-", "");
			}
			if(toLower)
			{
				r = r.ToLower();
			}
			return r;
		}
		#endregion

		#region Reverse
		/// <summary>
		/// Reverses the letters in a string. For example, "abcd" becomes "dcba" and "sysadmin" becomes "nimdasys".
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		/// <remarks>
		/// This implementation reverses the letters by first converting the input string into an array of characters,
		/// reversing the array of characters, and then converting the resulting array of characters aback into a string.
		/// </remarks>
		public static string Reverse(this string s)
		{
			// This reverses UTF-16 code units, so surrogate pairs and combining marks are split.
			// Enpass, Depass and the prefix fields depend on it, so changing it changes their
			// encoded format.
			char[] charArray = s.ToCharArray();
			Array.Reverse(charArray);
			return new string(charArray);
		}
		#endregion

		#region ToBytes
		/// <summary>
		/// Convert a string as a sequence of hexidecimal digits to its equivalent as an
		/// array of bytes.  If two's complement then the resulting byte array will be the length of the
		/// input string / 2.
		/// </summary>
		/// <param name="hexString">The hexidecimal digits.</param>
		/// <returns></returns>
		public static byte[] ToBytes(this string hexString)
		{
			if (hexString == null)
			{
				throw new ArgumentNullException("hexString");
			}
			if ((hexString.Length & 0x1) != 0)
			{
				throw new ArgumentOutOfRangeException("hexString", hexString, "hexString must contain an even number of characters.");
			}

			// Same rules as HexStringToBytes: the length must be even, and each pair must be hex.
			byte[] result=new byte[hexString.Length / 2];
			for (int i = 0; i < hexString.Length; i += 2)
			{
				result[i / 2] = byte.Parse(hexString.Substring(i, 2), System.Globalization.NumberStyles.HexNumber);
			}

			return result;
		}
		#endregion

		#region Enpass and Depass
		/// <summary>
		/// Built by Reverse when the type is initialized. This prefix marks Enpass output and is
		/// also the fallback key. Both prefixes have the same length, which Depass relies on.
		/// </summary>
		static private readonly string s_enpass_prefix = ":dedocne".Reverse();
		static private readonly string s_depass_prefix = ":dedoced".Reverse();
		/// <summary>
		/// A plaintext that contains this separator splits into more than three parts, and Depass
		/// then returns null.
		/// </summary>
		private const string s_enpass_separator = "\t\rlorsaLia\r\t";
		private const uint s_enpass_XOR = 0xA5A55A5A;

		static private Random s_random_generator = new Random();

		//Helper functions to encrypt or decrypt the string
		#region Helper functions for Enpass and Depass
		private static byte[] GetKeyArray(string k, bool use_hashing)
		{
			byte[] keyArray;
			// A null key and an empty key both fall back to the prefix, so they encrypt
			// identically.
			if (string.IsNullOrEmpty(k))
			{
				k = s_enpass_prefix;
			}
			if (use_hashing)
			{
				// MD5 yields 16 bytes, which is a valid TripleDES key length. Unhashed UTF-8 key
				// bytes must be 16 or 24 long, or setting Key throws. MD5 itself throws under a
				// FIPS-only policy.
				keyArray = Md5HashBytes(k);
			}
			else
			{
				keyArray = UTF8Encoding.UTF8.GetBytes(k);
			}
			return keyArray;
		}
		private static ICryptoTransform GetCryptoTransform(byte[] keyArray, bool encrypt, out TripleDESCryptoServiceProvider tdes)
		{
			tdes = new TripleDESCryptoServiceProvider();
			tdes.Key = keyArray;
			// ECB and PKCS7 must match in both directions; changing either makes existing
			// ciphertext unreadable.
			tdes.Mode = CipherMode.ECB;
			tdes.Padding = PaddingMode.PKCS7;
			if (!encrypt)
			{
				return tdes.CreateDecryptor();
			}
			return tdes.CreateEncryptor();
		}
		#endregion

		/// <summary>
		/// Encrypt a string using triple des.
		/// </summary>
		/// <param name="s">String object that is to be encrypted</param>
		/// <param name="k">Key string object used for the encryption.</param>
		/// <param name="use_hashing">True if MD5 have to be used, false otherwise</param>
		/// <param name="use_prefix">True if the "encoded:" prefix should be used; otherwise false.</param>
		public static string Enpass(this string s, string k, bool use_hashing, bool use_prefix)
		{
			if (s == null)
				throw new ArgumentNullException("The string which needs to be encrypted can not be null.");
			// With use_prefix, input that already carries the depass prefix is returned unchanged.
			if (use_prefix && IsDepass(s))
				return s;
			// The plaintext is framed as "n SEP s SEP m" and then reversed. Depass recomputes m
			// from n to detect a wrong key or corrupt data.
			int n = s_random_generator.Next();
			// int ^ uint promotes to long, and the cast keeps the low 32 bits, so m may be
			// negative. Depass uses the same unchecked conversion.
			int m = (int)(n ^ s_enpass_XOR);
			string str = (n.ToString() + s_enpass_separator + s + s_enpass_separator + m.ToString()).Reverse();
			byte[] toEncryptArray = System.Text.UTF8Encoding.UTF8.GetBytes(str);
			byte[] keyArray = GetKeyArray(k, use_hashing);
			TripleDESCryptoServiceProvider tdes = null;
			try
			{
				using (ICryptoTransform cTransform = GetCryptoTransform(keyArray, true, out tdes))
				{
					byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
					tdes.Clear();
					string result = Convert.ToBase64String(resultArray, 0, resultArray.Length);
					// The output is Base64, prefixed only when use_prefix is set.
					return use_prefix ? s_enpass_prefix + result : result;
				}
			}
			finally
			{
				if (tdes != null)
				{
					tdes.Dispose();
					tdes = null;
				}
			}
		}

		/// <summary>
		/// Determines whether the string is to be encrypted or not.
		/// </summary>
		public static bool IsEnpass(this string s)
		{
			return s.IndexOf(s_enpass_prefix) == 0;
		}

		/// <summary>
		/// Determines whether the string has been encrypted or not.
		/// </summary>
		public static bool IsDepass(this string s)
		{
			return s.IndexOf(s_depass_prefix) == 0;
		}

		/// <summary>
		/// DeCrypt a string using triple des algorithm.
		/// </summary>
		/// <param name="s">String object  to be Decrypted.</param>
		/// <param name="k">Key string object used for the decryption.</param>
		/// <param name="use_hashing">True if MD5 have to be used, false otherwise</param>
		/// <param name="use_prefix">True if the "encoded:" prefix should be used; otherwise false.</param>
		public static string Depass(this string s, string k, bool use_hashing, bool use_prefix)
		{
			if (s == null)
				throw new ArgumentNullException("The string which needs to be decrypted can not be null.");
			if (use_prefix)
			{
				// Input with the depass prefix is returned as plain text. Stripping
				// s_enpass_prefix.Length works because both prefixes are the same length.
				if (IsDepass(s))
				{
					s = s.Substring(s_enpass_prefix.Length);
					return s;
				}
				// With use_prefix, unprefixed input gives null rather than an attempt to decrypt.
				if (!IsEnpass(s))
					return null;
				s = s.Substring(s_enpass_prefix.Length);
			}
			if (string.IsNullOrEmpty(k))
			{
				k = s_enpass_prefix;
			}
			TripleDESCryptoServiceProvider tdes = null;
			try
			{
				byte[] toDecryptArray = Convert.FromBase64String(s);
				byte[] keyArray = GetKeyArray(k, use_hashing);
				using (ICryptoTransform cTransform = GetCryptoTransform(keyArray, false, out tdes))
				{
					byte[] resultArray = cTransform.TransformFinalBlock(toDecryptArray, 0, toDecryptArray.Length);
					tdes.Clear();
					string r = System.Text.UTF8Encoding.UTF8.GetString(resultArray).Reverse();
					var a = r.Split(new string[] { s_enpass_separator }, StringSplitOptions.None);
					// Any count other than three means the framing is broken, for example because
					// the plaintext contained the separator.
					if (a.Length != 3)
						return null;
					var n = int.Parse(a[0]);
					var m = int.Parse(a[2]) ^ unchecked((int)s_enpass_XOR);
					// A mismatch means a wrong key or damaged data.
					if (n != m)
						return null;
					return a[1];
				}
			}
			catch (Exception)
			{
				// Every failure gives null instead of throwing: bad Base64, a padding error from a
				// wrong key, or an unparsable number.
				return null;
			}
			finally
			{
				if (tdes != null)
				{
					tdes.Dispose();
					tdes = null;
				}
			}
		}
		#endregion

		#region GetBytes and GetString
		/// <summary>
		/// Converts a string to byte array.
		/// </summary>
		/// <param name="str">String to Convert.</param>
		/// <returns>The byte array.</returns>
		[SuppressMessage("Microsoft.Globalization", "CA1303:RemoveHold", Justification = "This function is used for non localizable strings.")]
		public static byte[] GetBytes(string str)
		{
			// Copies raw UTF-16 code units, two bytes per char in machine byte order, so "AB"
			// gives 4 bytes. GetString is the inverse.
			byte[] bytes = new byte[str.Length * sizeof(char)];
			Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
			return bytes;
		}
		/// <summary>
		/// Converts a byte array to string.
		/// </summary>
		/// <param name="bytes">Byte Array to Convert</param>
		/// <returns>The resulting string.</returns>
		[SuppressMessage("Microsoft.Globalization", "CA1303:RemoveHold", Justification = "This function is used for non localizable strings.")]
		public static string GetString(byte[] bytes)
		{
			// An odd byte count throws ArgumentException, because the copy length exceeds the char
			// buffer.
			char[] chars = new char[bytes.Length / sizeof(char)];
			Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
			return new string(chars);
		}
		#endregion

		#region CamelCaseToSpaces
		/// <summary>
		/// Convert strings like "FooBarHope:1234" to "Foo Bar Hope:1234".
		/// </summary>
		/// <param name="orgStr">Input string, possibly containing camel case.</param>
		/// <returns>Output String with spaces included. </returns>
		public static string CamelCaseToSpaces(string orgStr)
		{
			//Finds places in string where a lowercase follows a capital letter, then contains add spaces.
			return Regex.Replace(
				Regex.Replace(orgStr, "([^A-Z])([A-Z])", "$1 $2"),
				"([^0-9])([0-9])", "$1 $2");
		}
		#endregion

		#region ParseRange
		/// <summary>
		/// Parse a string as a list of integers.  String can contain ranges and individual integers.
		/// </summary>
		/// <param name="range">Comma separated list of ranges and individual integers.</param>
		/// <param name="sort">Sort output and remove duplicates.</param>
		/// <returns>List of integers.</returns>
		public static List<int> ParseRange(string range, bool sort = true)
		{
			List<int> rangeList = new List<int>();
			// Null or empty input gives an empty list.
			if (!range.IsNullOrEmpty())
			{
				string[] ranges = range.Split(',');

				foreach (string r in ranges)
				{
					// Matches "a-b" with optional spaces and signed ends, so "-3--1" gives -3, -2,
					// -1.
					Match m = Regex.Match(r, @"^ *(-?[0-9]+) *- *(-?[0-9]+) *$");
					if (m.Success)
					{
						//Create a range of integers.
						int start = int.Parse(m.Groups[1].Value);
						int end = int.Parse(m.Groups[2].Value);
						// "3-3" gives one value. An end below start makes the count negative, and
						// Enumerable.Range throws.
						rangeList.AddRange(Enumerable.Range(start, end - start + 1));
					}
					else
					{
						// Any other item must parse as a single int. An empty item, as in "1,,2",
						// throws FormatException.
						rangeList.Add(int.Parse(r));
					}
				}
			}

			if (sort)
			{
				// "5,1-3,2" gives 1, 2, 3, 5. Without sort, input order and duplicates are kept.
				return rangeList.Distinct().OrderBy(a => a).ToList();
			}
			return rangeList;
		}
		#endregion

		#region ConcatenateToString
		/// <summary>
		/// Convert a list of values to a string, separated by a separator.  Usually called from
		/// a wrapper that knows the list type, such as List[int].
		/// </summary>
		/// <typeparam name="T">Type of values.</typeparam>
		/// <param name="valueList">The list of values.</param>
		/// <param name="separatorString">The string to insert between values.</param>
		/// <param name="maxElts">Maximum elements to output.</param>
		/// <returns></returns>
		public static string ConcatenateToString<T>(IEnumerable<T> valueList, string separatorString, int maxElts = int.MaxValue)
		{
			DebuggingNoTranslate.AlwaysAssertArgNotNull(valueList, "valueList should not be null");
			StringBuilder result=new StringBuilder();
			int numElts = 0;
			foreach (T value in valueList)
			{
				object obj=value;
				// The separator precedes every element after the first, nulls included, and a null
				// adds nothing itself. So {1, null, 2} with "," gives "1,,2".
				if (numElts > 0)
				{
					result.Append(separatorString);
				}
				if (obj != null)
				{
					// The cap is checked only on non-null values. With maxElts 2, {1, 2, 3} gives
					// "1,2,...".
					if (numElts == maxElts)
					{
						result.Append("...");
						break;
					}
					result.Append(obj.ToString());
				}
				numElts++;
			}
			return result.ToString();
		}
		#endregion

		#region IsNullOrEmpty
		/// <summary>
		/// Determine if the string is null or empty.
		/// </summary>
		/// <param name="val">String.</param>
		/// <returns>True if string is null or empty.</returns>
		public static bool IsNullOrEmpty(this string val)
		{
			return string.IsNullOrEmpty(val);
		}
		#endregion
		#region IsNullOrWhiteSpace
		/// <summary>
		/// Determine if the string is null or contains all whitespace characters.
		/// </summary>
		/// <param name="val">String.</param>
		/// <returns>True if string is null or all whitespace.</returns>
		public static bool IsNullOrWhiteSpace(this string val)
		{
			return string.IsNullOrWhiteSpace(val);
		}
		#endregion

		#region UnicodeToAscii
		/// <summary>
		/// Converts a unicode string (where character each two-byte characters) to an ASCII string.
		/// </summary>
		/// <param name="unicodeString">Input Unicode string</param>
		/// <returns>Resulting Ascii string</returns>
		/// <remarks>
		/// This is useful for converting unicode strings read from the registry to strings that can use for native string functions.
		/// </remarks>
		public static string UnicodeToAscii(this string unicodeString)
		{
			byte[] unicodeBytes = Encoding.Unicode.GetBytes(unicodeString);
			return System.Text.Encoding.ASCII.GetString(unicodeBytes);
		}
		#endregion
		#region AsciiToUnicode
		/// <summary>
		/// Converts an ascii string into a unicode string.
		/// </summary>
		/// <param name="asciiString">Ascii input.</param>
		/// <returns>unicode output.</returns>
		public static string AsciiToUnicode(this string asciiString)
		{
			return AsciiToUnicode(System.Text.ASCIIEncoding.ASCII.GetBytes(asciiString));
		}
		#endregion
		#region AsciiToUnicode
		/// <summary>
		/// Converts an array of ascii bytes to unicode.
		/// </summary>
		/// <param name="data">Input array of bytes.</param>
		/// <returns>Unicode output.</returns>
		public static string AsciiToUnicode(this byte[] data)
		{
			return System.Text.Encoding.Unicode.GetString(data);
		}
		#endregion

		#region GenerateHostName
		/// <summary>
		/// Generate a random host name.  First character is not a number.
		/// </summary>
		/// <param name="maxPrefixLength">Truncate prefix to this length.</param>
		/// <param name="hostNameLength">Result should be of this length.</param>
		/// <param name="prefix">Prefix to use for this host name.</param>
		/// <returns>Newly created host name.</returns>
		public static string GenerateHostName(string prefix=null, int maxPrefixLength=8, int hostNameLength=15) {
			// After trimming, a prefix at least hostNameLength long is returned as is, with
			// nothing added.
			prefix = prefix ?? "";
			if (prefix.Length > maxPrefixLength)
			{
				prefix = prefix.Substring(0, maxPrefixLength);
			}

			StringBuilder result=new StringBuilder();
			result.Append(prefix);
			while (result.Length < hostNameLength)
			{
				// The letter-first rule applies only when the prefix is empty. A prefix starting
				// with a digit keeps that digit.
				if (result.Length==0)
				{
					result.Append(ListUtilities.RandomElement(s_InitialChars));
				}
				else
				{
					result.Append(ListUtilities.RandomElement(s_RemaingChars));
				}
			}
			return result.ToString();
		}

		#region InitialAndRemaining chars.
		/// <summary>
		/// s_RemaingChars is built from this list, so this field must stay declared above it,
		/// because static initializers run in textual order. The list holds A to Z; the next adds 0
		/// to 9.
		/// </summary>
		static private List<char> s_InitialChars=Enumerable.Range(0, 26).Select(n => (char)(n + 65)).ToList();
		static private List<char> s_RemaingChars = s_InitialChars.Concat(Enumerable.Range(0, 10).Select(n => (char)(n + 48))).ToList();
		#endregion
		#endregion

		#region QuoteForTsagent
		/// <summary>
		/// Quote a user name or password that is being passed to tsagent on the command line.
		/// </summary>
		/// <param name="str">String input.</param>
		/// <returns>Quoted version appropriate for passing to TSAgent.</returns>
		public static string QuoteForTsagent(string str)
		{
			// "a;b" becomes "a\;b", and a newline becomes the two characters "\n". A CR is not
			// matched, so "\r\n" keeps its CR.
			string quotedStr=Regex.Replace(str, @"[;\n\\]", m => 
			{
				string val=m.Value;
				//We only match ; \ \n.
				if (val=="\\")
				{
					return @"\\";
				} else if (val==";") {
					return @"\;";
				} else {
					return @"\n";
				}
			});
			return quotedStr;
		}
		#endregion

		#region IsValidRegex
		/// <summary>
		/// Determine if a string contains a valid Regex.
		/// </summary>
		/// <param name="pattern">String pattern.</param>
		/// <returns>True if string is a valid regex pattern.</returns>
		public static bool IsValidRegex(string pattern)
		{
			// An empty pattern is reported invalid, even though Regex accepts it.
			if (string.IsNullOrEmpty(pattern))
			{
				return false;
			}
			try
			{
				// Matching compiles the pattern. Only a parse error (ArgumentException) counts as
				// invalid.
				Regex.Match("", pattern);
			}
			catch (ArgumentException)
			{
				return false;
			}
			return true;
		}
		#endregion

		#region GenRandomString
		/// <summary>
		/// Generate a random string of a given length.
		/// </summary>
		/// <param name="stringLength">The length of the string.</param>
		/// <returns>A random string.</returns>
		public static string GenRandomString(int stringLength)
		{
			const string allowedChars = "ABCDEFGHJKLMNOPQRSTUVWXYZabcdefghijkmnopqrstuvwxyz0123456789!@$?_-";
			char[] chars = new char[stringLength];
			byte[] randomBytes = new byte[4];

			using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
			{
				for (int i = 0; i < stringLength; i++)
				{
					rng.GetBytes(randomBytes);
					chars[i] = allowedChars[(int)(BitConverter.ToUInt32(randomBytes, 0) % (uint)allowedChars.Length)];
				}
			}
			return new string(chars);
		}
		#endregion

		#region CommandLine Parsing, eg. cmd.exe TokenizeCommandLine

		/// <summary>
		/// Parse a command line string into the tokens.
		/// </summary>
		/// <param name="cmdLine"></param>
		/// <returns></returns>
		public static List<string> TokenizeCommandLine(this string cmdLine)
		{
			List<string> tokens = new List<string>();
			for (int i = 0; i < cmdLine.Length; i++)
			{
				while (i < cmdLine.Length && char.IsWhiteSpace(cmdLine[i])) i++;
				if (i == cmdLine.Length) break;
				int start = i;
				while (i < cmdLine.Length && !char.IsWhiteSpace(cmdLine[i]))
				{
					// A quote groups whitespace into the token. An unterminated quote runs to the
					// end of the input.
					if (cmdLine[i] == '"')
					{
						i++;
						while (i < cmdLine.Length && cmdLine[i] != '"') i++;
						if (i < cmdLine.Length) i++;
					}
					else i++;
				}
				// Every quote character is dropped, and backslash is not an escape. So 'a "b c"d'
				// gives "a" and "b cd".
				tokens.Add(cmdLine.Substring(start, i - start).Replace("\"", ""));
			}
			return tokens;
		}
		#endregion

		#region ParseDistinguishedName

		///<summary>
		/// Parse a distingushed name for key/value pairs.
		///</summary>
		///<param name="distinguishedName"></param>
		/// <returns>List of key, value pairs, possibly doubled.</returns>
		public static List<Tuple<string, string>> ParseDistinguishedName(string distinguishedName)
		{
			List<Tuple<string, string>> result=new List<Tuple<string, string>>();
			int i = 0;
			while (i<distinguishedName.Length) {
				//Skip to non-white character
				while (i < distinguishedName.Length && char.IsWhiteSpace(distinguishedName[i]))
				{
					i++;
				}
				if (i == distinguishedName.Length)
				{
					break;
				}
				//find "="
				int equalPos = distinguishedName.IndexOf('=', i);
				// A missing '=' anywhere makes the whole result null, discarding pairs already
				// parsed.
				if (equalPos == -1)
				{
					return null;
				}

				// Names and unquoted values are not trimmed, so "CN =a" yields the name "CN ".
				string attributeName = distinguishedName.Substring(i, equalPos - i);

				i = equalPos + 1;
				// A trailing "foo=" adds no pair for foo.
				if (i == distinguishedName.Length)
				{
					break;
				}
				//End of string.  Worry: "foo=".

				int commaPos;
				// For a quoted value, the comma search starts at the closing quote, so commas
				// inside the quotes are kept.
				if (distinguishedName[i]=='"')
				{
					//Escaped value.
					int endQuotePos=distinguishedName.IndexOf('"', i+1);
					DebuggingNoTranslate.AlwaysAssert(endQuotePos != -1);
					commaPos = distinguishedName.IndexOf(',', endQuotePos);
				}
				else {
					commaPos = distinguishedName.IndexOf(',', i);
				}
				if (commaPos == -1)
				{
					commaPos = distinguishedName.Length;
				}
				string attributeValue = distinguishedName.Substring(i, commaPos - i);

				i = commaPos + 1; //Skip the comma.
				//Strings must be within quotes.
				if (attributeValue.Length > 0 && attributeValue[0] == '"')
				{
					// Drops the first and last characters, so "\"a,b\"" becomes a,b.
					attributeValue = attributeValue.Substring(1, attributeValue.Length - 2);
				}
				//attributeName and attributeValue now contain the attribute name, value pair.
				result.Add(Tuple.Create(attributeName, attributeValue));
			}
			return result;
		}
		#endregion

		#region DistinguishedNameComponent
		///<summary>
		/// Returns the first component value of the distinguished name or null if not
		///found.
		///</summary>
		///<param name="dn">distinguished name.</param>
		///<param name="fld">Component name, e.g. "CN".</param>
		/// <returns></returns>
		public static string DistinguishedNameComponent(string dn, string fld)
		{
			// The name match is ordinal and case-sensitive, so "cn" does not find "CN". A null
			// parse result makes FirstOrDefault throw ArgumentNullException.
			return ParseDistinguishedName(dn).FirstOrDefault(x => (x.Item1 == fld))?.Item2;
		}
		#endregion

		#region DistinguishedNameComponents
		///<summary>
		/// Returns all component values of the specified name from the distinguished name.
		///</summary>
		///<param name="dn">distinguished name.</param>
		///<param name="fld">Name of component.</param>
		/// <returns></returns>
		public static IEnumerable<string> DistinguishedNameComponents(string dn, string fld)
		{
			// Same matching rules. A null parse result makes Where throw ArgumentNullException
			// immediately.
			return ParseDistinguishedName(dn).Where(x => (x.Item1 == fld)).Select(x => x.Item2);
		}
		#endregion

		#region CSL Functions

		#region CslSplit
		/// <summary>
		/// Returns a list of csl items, split at commas and with trailing and leading spaces removed.
		/// </summary>
		/// <param name="csl">Comma separated list.</param>
		/// <returns>List of individual items.</returns>
		public static List<string> CslSplit(this string csl)
		{
			// Null gives an empty list, and empty items are dropped, so " a, ,b," gives "a" and
			// "b".
			return Regex.Split(csl ?? "", @", *").Select(s => s.Trim())
				.Where(s => !string.IsNullOrEmpty(s)).ToList();
		}
		#endregion
		#region SplitLinesToKeyAndValPairs
		/// <summary>
		/// Split a multi-line string into a dictionary of key/value pairs.  Each line is a separate key, value pair with trailing spaces
		/// removed.  Empty lines are ignored.  Abort on error.
		/// </summary>
		/// <param name="text">Input to parse.</param>
		/// <param name="seperator">Character that sepeartes each key, value.</param>
		/// <returns>Parsed dictionary or null if parse error.  Duplicate keynames("foo=1\r\nfoo=\"haha\"") overwrite one another.</returns>
		public static Dictionary<string, string> SplitLinesToKeyAndValPairs(string text, char seperator)
		{
			var result = new Dictionary<string, string>();
			// Null text gives an empty dictionary, not null.
			if (text == null)
			{
				return result;
			}
			foreach (string s in Regex.Split(text, @"\r?\n").Where(x => !x.IsNullOrWhiteSpace()))
			{
				// Splits at the first separator only, so "a=b=c" gives key "a" and value "b=c".
				var values = s.Split(new char[] { seperator }, 2);
				if (values.Length != 2)
				{
					// One line without the separator nulls the whole result, even after earlier
					// lines parsed.
					return null;
				}
				var key = values[0].Trim();
				var val = values[1].Trim();
				if (string.IsNullOrEmpty(key))
				{
					return null;
				}
				// A later duplicate key overwrites the earlier one.
				result[key] = val;
			}
			return result;
		}
		#endregion

		#region IsValidCslInt
		/// <summary>
		/// Determine if the input string is a CSL of hex ints, e.g. "0xf32313,0x3F58F89C,3".
		/// </summary>
		/// <param name="csl">String input.</param>
		/// <returns>True string is a CSL of hex ints or ints.</returns>
		public static bool IsValidCslInt(string csl)
		{
			var values = CslSplit(csl);
			//Any val that is not a hex or int? (e.g. 0x0, 8, ...)
			return !values.Any(v =>
			{
				bool isInt = int.TryParse(v, out _);
				// Only a lowercase "0x" prefix is recognised. Hex takes the full 32 bits, so
				// "0xFFFFFFFF" is valid. Null or empty input gives true.
				bool isHex = v.StartsWith("0x") && int.TryParse(v.Substring(2), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out _);
				return !isInt && !isHex;
			});
		}
		#endregion

		#endregion

		#region Md5Hash
		/// <summary>
		/// Create an MD5 Hash of a string and return it as a string.
		/// </summary>
		/// <param name="data">A string to hash.</param>
		/// <param name="emptyAsEmpty">When true, "" is a valid output, when false, "" is a valid input.</param>
		/// <param name="toLower">When true, the output is converted to lower case.</param>
		/// <param name="removeHyphens">When true, the output has hyphens removed.</param>
		/// <returns></returns>
		public static string Md5Hash(string data, bool emptyAsEmpty=true, bool toLower=true, bool removeHyphens=true)
		{
			// Both operands are plain tests, so the non-short-circuit & behaves like &&. With
			// emptyAsEmpty false, null and "" both hash empty input.
			if (string.IsNullOrEmpty(data) & emptyAsEmpty)
			{
				return "";
			}
			return Md5Hash(Encoding.UTF8.GetBytes(data ?? ""), true, toLower, removeHyphens);
		}

		/// <summary>
		/// Create an MD5 Hash of a string and return it as a string.
		/// </summary>
		/// <param name="data">An array of bytes to hash.</param>
		/// <param name="emptyAsEmpty">When true, "" is a valid output, when false, "" is a valid input.</param>
		/// <param name="toLower">When true, the output is converted to lower case.</param>
		/// <param name="removeHyphens">When true, the output has hyphens removed.</param>
		/// <returns></returns>
		public static string Md5Hash(byte[] data, bool emptyAsEmpty = true, bool toLower = true, bool removeHyphens = true)
		{
			// The emptyAsEmpty parameter is unused here. ComputeIsFipsOnly relies on MD5 throwing
			// under a FIPS-only policy.
			using (HashAlgorithm h = MD5.Create())
			{
				// The defaults give 32 lowercase hex characters.
				return h.ComputeHash(data).ToHexString(toLower, removeHyphens);
			}
		}
		/// <summary>
		/// Create an MD5 Hash of a string and return it as a string.
		/// </summary>
		/// <param name="data">A stream of bytes to hash.</param>
		/// <param name="emptyAsEmpty">When true, "" is a valid output, when false, "" is a valid input.</param>
		/// <param name="toLower">When true, the output is converted to lower case.</param>
		/// <param name="removeHyphens">When true, the output has hyphens removed.</param>
		/// <returns></returns>
		public static string Md5Hash(Stream data, bool emptyAsEmpty = true, bool toLower = true, bool removeHyphens = true)
		{
			using (HashAlgorithm h = MD5.Create())
			{
				// The stream is read from its current position to the end and is not rewound.
				return h.ComputeHash(data).ToHexString(toLower, removeHyphens);
			}
		}

		/// <summary>
		/// Create an MD5 Hash of a string and return it as an array of bytes.
		/// </summary>
		/// <param name="data">A stream of bytes to hash.</param>
		/// <returns></returns>
		public static byte[] Md5HashBytes(byte[] data)
		{
			using (HashAlgorithm h = MD5.Create())
			{
				return h.ComputeHash(data);
			}
		}

		/// <summary>
		/// Create an MD5 Hash of a string and return it as a string.
		/// </summary>
		/// <param name="data">A string to hash.</param>
		/// <returns></returns>
		public static byte[] Md5HashBytes(string data)
		{
			// A null string throws ArgumentNullException from GetBytes.
			return Md5HashBytes(Encoding.UTF8.GetBytes(data));
		}

		#endregion

		#region FipsHash

		/// <summary>
		/// Whether or not this program is running in FIPS-Only mode.
		/// </summary>
		//This property value is tested frequently but where it can be trivially computed, we compute it directly.
		public static bool IsFipsOnly = ComputeIsFipsOnly();

		private static bool ComputeIsFipsOnly()
		{
			try
			{
				// Runs once, when the type is initialized. Any exception, not only a policy error,
				// is read as FIPS-only mode.
				Md5Hash("hello");
				return false; // MD5 was allowed
			}
			catch
			{
				// MD5 not allowed, this is Fips only mode
				return true;
			}
		}

		/// <summary>
		/// Create a SHA 256 Hash of a string and return it as a string.
		/// </summary>
		/// <param name="data">A string to hash.</param>
		/// <param name="emptyAsEmpty">When true, "" is a valid output, when false, "" is a valid input.</param>
		/// <param name="toLower">When true, the output is converted to lower case.</param>
		/// <param name="removeHyphens">When true, the output has hyphens removed.</param>
		/// <returns></returns>
		public static string FipsHash(string data, bool emptyAsEmpty = true, bool toLower = true, bool removeHyphens = true)
		{
			if (string.IsNullOrEmpty(data) & emptyAsEmpty)
			{
				return "";
			}
			// Same empty-input rules as Md5Hash. The defaults give 64 lowercase hex characters.
			return FipsHash(Encoding.UTF8.GetBytes(data ?? ""), true, toLower, removeHyphens);
		}

		/// <summary>
		/// Create a SHA 256 Hash of a string and return it as a string.
		/// </summary>
		/// <param name="data">An array of bytes to hash.</param>
		/// <param name="emptyAsEmpty">When true, "" is a valid output, when false, "" is a valid input.</param>
		/// <param name="toLower">When true, the output is converted to lower case.</param>
		/// <param name="removeHyphens">When true, the output has hyphens removed.</param>
		/// <returns></returns>
		public static string FipsHash(byte[] data, bool emptyAsEmpty = true, bool toLower = true, bool removeHyphens = true)
		{
			using (HashAlgorithm h = SHA256.Create())
			{
				return h.ComputeHash(data).ToHexString(toLower, removeHyphens);
			}
		}
		/// <summary>
		/// Create a SHA 256 Hash of a string and return it as a string.
		/// </summary>
		/// <param name="data">A stream of bytes to hash.</param>
		/// <param name="emptyAsEmpty">When true, "" is a valid output, when false, "" is a valid input.</param>
		/// <param name="toLower">When true, the output is converted to lower case.</param>
		/// <param name="removeHyphens">When true, the output has hyphens removed.</param>
		/// <returns></returns>
		public static string FipsHash(Stream data, bool emptyAsEmpty = true, bool toLower = true, bool removeHyphens = true)
		{
			using (HashAlgorithm h = SHA256.Create())
			{
				return h.ComputeHash(data).ToHexString(toLower, removeHyphens);
			}
		}

		/// <summary>
		/// Create a SHA 256 Hash of a string and return it as an array of bytes.
		/// </summary>
		/// <param name="data">A stream of bytes to hash.</param>
		/// <returns></returns>
		public static byte[] FipsHashBytes(byte[] data)
		{
			using (HashAlgorithm h = SHA256.Create())
			{
				return h.ComputeHash(data);
			}
		}

		/// <summary>
		/// Create a SHA 256 Hash of a string and return it as a string.
		/// </summary>
		/// <param name="data">A string to hash.</param>
		/// <returns></returns>
		public static byte[] FipsHashBytes(string data)
		{
			return FipsHashBytes(Encoding.UTF8.GetBytes(data));
		}

		#endregion


		/// <summary>
		/// Returns string containing the longest common prefix of two strings(exact match is case sensitive).
		/// </summary>
		/// <param name="comparision">Exact match is case sensitive. CurrentCulture is equivalent of System.String.Compare(); for other options - https://docs.microsoft.com/en-us/dotnet/api/system.stringcomparison?view=netframework-4.8#remarks </param>
		public static string LongestCommonPrefix(string s1, string s2, System.StringComparison comparision = StringComparison.CurrentCulture)
		{
			// Null input throws. After the swap, s1 is the shorter string, so s2[i] stays in
			// range.
			if (s1.Length > s2.Length)
			{
				// make sure to iterate over lowest string first
				var s_temp = s1;
				s1 = s2;
				s2 = s_temp;
			}
			int i;
			for (i = 0; i < s1.Length; i++)
			{
				// Compares one UTF-16 char at a time. The result takes its casing from the shorter
				// input, so ("HELLO", "help") with OrdinalIgnoreCase gives "hel".
				String s1Sub = s1[i].ToString();
				String s2Sub = s2[i].ToString();
				if (!s1Sub.Equals(s2Sub, comparision))
				{
					return s1.Substring(0, i);
				}
			}
			// The whole shorter string matched. It is "" when either input is empty.
			return s1;
		}
	}
}
