/*
 * Supplies string helpers, most as extension methods: slicing around marker substrings, listing
 * match positions, trimming a prefix, cleaning file names, and checking e-mail addresses and drive
 * letters. The slicing helpers return an empty string rather than throwing when a marker is
 * missing. IsValidEmail first rewrites the domain part to its ASCII form through DomainMapper,
 * then checks the whole address against one pattern.
 */
using System;
using System.Text.RegularExpressions;
using System.Text;
using System.IO;
using System.Collections.Generic;
using System.Globalization;


namespace PolicyExecutor
{
    public static class StringUtils
    {
        /// <summary>
        /// Takes the text between the first a and the last b, so nested markers stay inside:
        /// f(a(b)c) with ( and ) gives a(b)c. Returns empty when either marker is missing or b does
        /// not start after a ends.
        /// </summary>
        public static string SubstringBetween(this string value, string a, string b)
        {
            int startIndex = value.IndexOf(a);
            int nextBracketIndex = value.LastIndexOf(b);

            if (startIndex == -1)
            {
                return "";
            }

            if (nextBracketIndex == -1)
            {
                return "";
            }

            int endIndex = startIndex + a.Length;
            if (endIndex >= nextBracketIndex)
            {
                return "";
            }

            return value.Substring(endIndex, nextBracketIndex - endIndex);
        }
        /// <summary>
        /// Cuts at the first occurrence: a.b.c before . gives a.
        /// </summary>
        public static string SubstringBefore(this string value, string a)
        {
            int Index = value.IndexOf(a);

            if (Index == -1)
            {
                return "";
            }

            return value.Substring(0, Index);
        }

        /// <summary>
        /// Cuts at the last occurrence: a.b.c after . gives c; empty if a is missing or ends the
        /// string.
        /// </summary>
        public static string SubstringAfter(this string value, string a)
        {
            int Index = value.LastIndexOf(a);
            if (Index == -1)
            {
                return "";
            }
            int endIndex = Index + a.Length;
            if (endIndex >= value.Length)
            {
                return "";
            }

            return value.Substring(endIndex);
        }

        /// <summary>
        /// Checks the string for illegal characters for a fileName and replaces the character with "_"
        /// </summary>
        /// <param name="strFileName">file name string</param>
        /// <returns>valid file name string</returns>
        public static string ValidFileName(string strFileName)
        {
            StringBuilder FinalString = new StringBuilder();

            // strFileName must not be null; each character found in the platform's invalid
            // file-name set becomes _, so a/b gives a_b.
            char[] chrCharacters = strFileName.ToCharArray();
            char[] chrInvalidChars = Path.GetInvalidFileNameChars();

            char chrCharacter = '_';

            foreach (char chr in chrCharacters)
            {
                chrCharacter = chr;
                foreach (char chrInvalid in chrInvalidChars)
                {
                    if (chr == chrInvalid)
                    {
                        chrCharacter = '_';
                    }
                }
                FinalString.Append(chrCharacter);
            }

            return FinalString.ToString();
        }

        /// <summary>
        /// Yields start indexes of non-overlapping matches lazily: each hit cuts the haystack past
        /// the match and offset maps back to the original, so aaaa with aa gives 0 and 2, not 1. An
        /// empty needle yields nothing.
        /// </summary>
        public static IEnumerable<int> IndexOfAll(this string haystack, string needle)
        {
            int offset = 0;
            while (true)
            {
                int index = haystack.IndexOf(needle);
                if (index >= 0 && needle.Length > 0)
                {
                    haystack = haystack.Substring(index + needle.Length);
                    offset += index;
                    yield return offset;
                    offset += needle.Length;
                }
                else break;
            }
        }

        public static string RemoveLeadingString(this string str, string prefix)
        {
            // The whole-string test ignores case but the prefix test does not: PREFIX with Prefix
            // gives empty, while PREFIXrest with Prefix comes back unchanged.
            if (str.Equals(prefix, StringComparison.CurrentCultureIgnoreCase))
            {
                return "";
            }
            else if (str.StartsWith(prefix))
            {
                return str.Substring(str.IndexOf(prefix) + prefix.Length);
            }

            return str;
        }

        /// <summary>
        /// Lets callers write text.Replace(regex, replacement) in the same style as string.Replace.
        /// </summary>
        public static string Replace(this string str, Regex regEx, string Replacement)
        {
            return regEx.Replace(str, Replacement);
        }

        public static bool IsValidEmail(string strIn)
        {
            // Return true if strIn is in valid e-mail format.
            // https://msdn.microsoft.com/en-us/library/01escwtf(v=vs.110).aspx
            bool invalid = false;
            if (String.IsNullOrEmpty(strIn))
                return false;

            // Use IdnMapping class to convert Unicode domain names.
            try
            {
                // The pattern runs from the first @ to the end, so DomainMapper receives
                // everything after it; IdnMapping throws on a domain it cannot convert, which
                // yields false.
                strIn = Regex.Replace(strIn, @"(@)(.+)$", DomainMapper, RegexOptions.None);
            }
            catch (Exception)
            {

                return false;
            }

            if (invalid)
                return false;

            // Return true if strIn is in valid e-mail format.
            try
            {
                // The local part is either quoted, or starts and ends with a letter or digit and
                // has no consecutive dots; the domain is a bracketed dotted quad or dot-separated
                // labels ending in a 2-17 character final label.
                return Regex.IsMatch(strIn,
                      @"^(?(\"")(\""[^\""]+?\""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" +
                      @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9]{2,17}))$",
                      RegexOptions.IgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool IsDriveLetter(string input)
        {
            bool ValidSmartDiskID = false;
            if (!(string.IsNullOrEmpty(input)))
            {
                // Anchored at both ends, so only a letter plus colon passes: C: is true, C:\ is
                // false.
                Regex DriveLetterMatch = new Regex("^[a-zA-z]:$");
                if (DriveLetterMatch.IsMatch(input))
                {
                    ValidSmartDiskID = true;
                }
            }
            return ValidSmartDiskID;
        }

        private static string DomainMapper(Match match)
        {
            // IdnMapping class with default property values.
            IdnMapping idn = new IdnMapping();

            // Group 1 is the @ and group 2 the domain; only the domain is converted.
            string domainName = match.Groups[2].Value;
            domainName = idn.GetAscii(domainName);
            return match.Groups[1].Value + domainName;
        }

    }

}
