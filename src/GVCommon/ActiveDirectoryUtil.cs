using System;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Validation;
using System.Text;
using System.Text.RegularExpressions;

namespace GVCommon
{
    /// <summary>
    /// Checks and tidies the domain names and distinguished names that Active Directory steps pass
    /// to their scripts. A domain may be written as a DNS name (contoso.com) or as a distinguished
    /// name (DC=contoso,DC=com, or a naming context such as CN=Configuration,DC=contoso,DC=com).
    /// </summary>
    public static class ActiveDirectoryUtil
    {
        const string DNS_LABEL = @"[\p{L}\p{N}](?:[\p{L}\p{N}-]{0,61}[\p{L}\p{N}])?";
        static readonly Regex DnsName = new Regex(@"^(?=.{1,253}\.?$)" + DNS_LABEL + @"(?:\." + DNS_LABEL + @")*\.?$");

        // RFC 4514: attribute type (name or OID) = value, where the value is #hex or text in which
        // " + , ; < > \ appear only escaped (\c or \hh); RDNs are joined by ',' and AVAs by '+'.
        const string ATTR = @"(?:[A-Za-z][A-Za-z0-9-]*|\d+(?:\.\d+)*)";
        const string VALUE = @"(?:#(?:[0-9A-Fa-f]{2})+|(?:[^,+""\\<>;]|\\(?:[ ,+""\\<>;=#]|[0-9A-Fa-f]{2}))+)";
        const string RDN = ATTR + "=" + VALUE + @"(?:\+" + ATTR + "=" + VALUE + ")*";
        static readonly Regex DistinguishedName = new Regex("^" + RDN + "(?:," + RDN + ")*$");

        /// <summary>
        /// Removes the spaces that carry no meaning: at both ends and around the ',', '+' and '='
        /// separators of a distinguished name (escaped spaces stay), or around the dots of a DNS
        /// name. "DC=contoso, DC=com" becomes "DC=contoso,DC=com". Null stays null.
        /// </summary>
        public static string CleanDNSpaces(string name)
        {
            if (string.IsNullOrEmpty(name))
                return name;
            if (name.IndexOf('=') < 0)
                return Regex.Replace(name.Trim(), @"\s*\.\s*", ".");

            StringBuilder sb = new StringBuilder(name.Length);
            int keep = 0;           // text before this index was escaped or is a separator: never trimmed
            bool inValue = false;   // after the '=' of the current attribute, where '=' is plain text
            for (int i = 0; i < name.Length; i++)
            {
                char c = name[i];
                if (c == '\\' && i + 1 < name.Length)
                {
                    sb.Append(c).Append(name[++i]);
                    keep = sb.Length;
                }
                else if (c == ',' || c == '+' || (c == '=' && !inValue))
                {
                    TrimEnd(sb, keep);
                    sb.Append(c);
                    inValue = c == '=';
                    while (i + 1 < name.Length && char.IsWhiteSpace(name[i + 1]))
                        i++;
                    keep = sb.Length;
                }
                else if (sb.Length > 0 || !char.IsWhiteSpace(c))
                {
                    sb.Append(c);
                }
            }
            TrimEnd(sb, keep);
            return sb.ToString();
        }

        static void TrimEnd(StringBuilder sb, int keep)
        {
            while (sb.Length > keep && char.IsWhiteSpace(sb[sb.Length - 1]))
                sb.Length--;
        }

        /// <summary>
        /// Adds a validation error when the argument holds literal text that is neither a DNS
        /// domain name nor a distinguished name. Bound and empty arguments are not checked.
        /// </summary>
        public static void ValidateDomainNameArgument(NativeActivityMetadata metadata, InArgument<string> argument, string displayName)
        {
            string value = LiteralText(argument);
            if (value == null)
                return;
            bool valid = value.IndexOf('=') >= 0 ? DistinguishedName.IsMatch(value) : DnsName.IsMatch(value);
            if (!valid)
                metadata.AddValidationError(new ValidationError(string.Format("{0}: '{1}' is not a valid domain name", displayName, value)));
        }

        /// <summary>
        /// Adds a validation error when the argument holds literal text that is not an LDAP
        /// distinguished name. Bound and empty arguments are not checked.
        /// </summary>
        public static void ValidateDistinguishedNameArgument(NativeActivityMetadata metadata, InArgument<string> argument, string displayName)
        {
            string value = LiteralText(argument);
            if (value != null && !DistinguishedName.IsMatch(value))
                metadata.AddValidationError(new ValidationError(string.Format("{0}: '{1}' is not a valid distinguished name", displayName, value)));
        }

        /// <summary>The cleaned literal text of the argument, or null when it is bound or empty.</summary>
        static string LiteralText(InArgument<string> argument)
        {
            Literal<string> literal = argument == null ? null : argument.Expression as Literal<string>;
            if (literal == null || string.IsNullOrWhiteSpace(literal.Value))
                return null;
            return CleanDNSpaces(literal.Value);
        }
    }
}
