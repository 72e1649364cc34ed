/*
 * Reads the current Active Directory domain over LDAP and turns it into PowerShell objects: one
 * for the domain, one per user, one per group, and flat rows that link each group to its user and
 * group members by GUID. CollectADDetails drives the whole run. It reads the domain first, because
 * the domain's name scopes both the user and group searches and its GUID is then stamped on every
 * row. Users and groups each pass through two steps: a search step fills plain ADUser or ADGroup
 * objects one attribute at a time, and a second step copies them into PSObjects. The
 * userParameters attribute is parsed as a binary header followed by variable-length records, to
 * extract one terminal-services value. Failures are logged and swallowed at several levels, so
 * callers receive whatever was gathered before an error.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.DirectoryServices.ActiveDirectory;
using System.Management.Automation;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;

using Domain = System.DirectoryServices.ActiveDirectory.Domain;
using Forest = System.DirectoryServices.ActiveDirectory.Forest;

/// <summary>
/// Collect user details supporting scenario: Direct group membership and Multi-layer groups
///  Wofkrflow for Multi-Layer Groups:
/// 1. Collect user AD Details from different scenario
/// 2. Collect member group details from different scenario.
///    Ref: https://stackoverflow.com/questions/4486916/how-to-search-recursively-in-adsi-with-primarygroupid-and-memberof
/// </summary>
namespace PolicyExecutor
{
    /// <summary>
    /// Helper class used to collect AD domain, user, group details
    /// </summary>
    public static class CollectADUsersHelper
    {
        /// <summary>
        /// A single log4net logger, named after the declaring type, shared by every static method
        /// in the class.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Collects AD related information for AD Manager.
        /// </summary>
        /// <returns>Result Helper object containing AD details</returns>
        public static ADResultHelper CollectADDetails()
        {
            logger.Info("Entered CollectADDetails");

            //Prepare resultHelper
            ADResultHelper resultHelper = new ADResultHelper();
            // Domain is replaced with an empty PSObject before any lookup, so the caller gets a
            // non-null object even if reading the domain fails, rather than the null the
            // ADResultHelper constructor leaves.
            resultHelper.Domain = new PSObject();

            // Any exception in this block is logged and swallowed. The result keeps whatever was
            // filled in, and every stage after the failing one keeps its empty arrays from the
            // constructor.
            try
            {
                Guid domainGuid = Guid.Empty;
                // description stays empty when the attribute is absent or empty, so the
                // Description property is always added.
                string description = string.Empty;
                string domain = string.Empty;
                //
                // First, collect information about the domain
                //

                using (var ctxDomain = System.DirectoryServices.ActiveDirectory.Domain.GetCurrentDomain())
                {
                    // The DNS name is kept outside the using blocks because the user and group
                    // searches need it after the Domain object has been disposed.
                    domain = ctxDomain.Name;

                    // The directory entry for the domain root is where objectGuid and description
                    // are read from.
                    using (var rootDirectoryEntry = ctxDomain.GetDirectoryEntry())
                    {
                        resultHelper.Domain.Properties.Add(new PSNoteProperty("Name", ctxDomain.Name));
                        // DomainMode and ForestMode are stored as the integer value of the enum,
                        // written as a string, rather than as the enum name.
                        resultHelper.Domain.Properties.Add(new PSNoteProperty("Mode", ((int)ctxDomain.DomainMode).ToString()));
                        resultHelper.Domain.Properties.Add(new PSNoteProperty("ForestMode", ((int)ctxDomain.Forest.ForestMode).ToString()));

                        // objectGuid comes back as a 16-byte array. If it is missing, the cast
                        // yields null, the Guid constructor throws, and the outer catch ends the
                        // run before any users are read.
                        domainGuid = new Guid(rootDirectoryEntry.Properties["objectGuid"].Value as Byte[]);
                        resultHelper.Domain.Properties.Add(new PSNoteProperty("ObjectGuid", domainGuid ));

                        if (!String.IsNullOrEmpty(rootDirectoryEntry.Properties["description"].Value as string))
                        {
                            description = rootDirectoryEntry.Properties["description"].Value as string;
                        }
                        resultHelper.Domain.Properties.Add(new PSNoteProperty("Description", description));
                    }
                }

                // The name is read back through Members from the PSObject just built, because the
                // Domain object has already been disposed at this point.
                logger.InfoFormat("Collected domain details. Name: {0}, Desc: {1}.", resultHelper.Domain.Members["Name"].Value as string, description);

                //
                // Next, collect information about the User accounts.
                //
                resultHelper.Users = CollectADUsers(domain);
                // The domain GUID is added after the users are built, because CollectADUsers does
                // not receive it; every user row carries it as DomainGuid.
                foreach (PSObject userResult in resultHelper.Users)
                {
                    userResult.Properties.Add(new PSNoteProperty("DomainGuid", domainGuid));
                }

                logger.InfoFormat("Finished collecting user details. {0} user(s).", resultHelper.Users.Length.ToString());

                //
                // Next, collect Group details
                //
                CollectADGroups(resultHelper, domain);

                // By now CollectADGroups has filled Groups, Group_Groups and Group_Users, and each
                // of the three tables gets the same DomainGuid column.
                foreach (PSObject groupResult in resultHelper.Groups)
                {
                    groupResult.Properties.Add(new PSNoteProperty("DomainGuid", domainGuid));
                }

                foreach (PSObject group_Group_Result in resultHelper.Group_Groups)
                {
                    group_Group_Result.Properties.Add(new PSNoteProperty("DomainGuid", domainGuid));
                }

                foreach (PSObject group_User_Result in resultHelper.Group_Users)
                {
                    group_User_Result.Properties.Add(new PSNoteProperty("DomainGuid", domainGuid));
                }


                logger.InfoFormat("Finished Collecting AD Group Details. {0} group(s).", resultHelper.Groups.Length.ToString());
            }
            catch (Exception ex)
            {
                logger.Error("Failed to execute CollectADDetails.", ex);
            }

            // Returned even after a failure; Users, Groups and the link tables are then empty or
            // partial.
            return resultHelper;
        }

        /// <summary>
        /// Adds one note property but drops values that mean unset: null, a DateTime on or before
        /// 1900-01-01, and Guid.Empty. Strings, DateTimes and Guids keep their type. Any other
        /// value, such as the int UserAccountControl or the uint CtxShadow, is stored as its
        /// ToString text, so 512 becomes "512". An empty string is kept. If Add throws, the failure
        /// is logged as a warning and the object simply lacks that property.
        /// </summary>
        private static void AddProperty(PSMemberInfoCollection<PSPropertyInfo> properties, string propertyName, object value)
        {
            if (value == null)
            {
                return;
            }

            try
            {
                if (value is string)
                {
                    properties.Add(new PSNoteProperty(propertyName, value));
                }
                else if (value is DateTime)
                {
                    DateTime _res = (DateTime)value;
                    // CompareTo greater than zero means strictly after midnight on 1900-01-01, so
                    // both DateTime.MinValue and a date near the 1601 file-time epoch are dropped.
                    if (_res.CompareTo(new DateTime(1900, 1, 1)) > 0)
                    {
                        properties.Add(new PSNoteProperty(propertyName, _res));
                    }
                }
                else if (value is Guid)
                {
                    // Guid.Empty is the default for a GUID that was never read, so it is left out
                    // instead of being stored.
                    if (Guid.Empty != (Guid)value)
                    {
                        properties.Add(new PSNoteProperty(propertyName, value));
                    }
                }
                else
                {
                    properties.Add(new PSNoteProperty(propertyName, value.ToString()));
                }
            }
            catch (Exception ex)
            {
                logger.Warn(string.Format("Unable to add property {0}. Value: {1}", propertyName, value.ToString()), ex);
            }
        }

        /// <summary>
        /// Collects AD User details
        /// </summary>
        /// <param name="domain">domain for which to collect user details</param>
        /// <returns></returns>
        private static PSObject[] CollectADUsers(string domain)
        {
            // Maps each ADUser to a PSObject whose property names are the output column names. A
            // value that was never read shows up as an absent property, not as a null one.
            List<PSObject> results = new List<PSObject>();

            // Comes back empty rather than null when the search fails with one of the exception
            // types CollectADUsersInternal handles.
            ICollection<ADUser> _users = CollectADUsersInternal(domain);

            foreach (var user in _users)
            {
                PSObject userResult = new PSObject();
                AddProperty(userResult.Properties, "SAMAccountName", user.SAMAccountName);
                AddProperty(userResult.Properties, "DistinguishedName", user.DistinguishedName);
                AddProperty(userResult.Properties, "DisplayName", user.DisplayName);
                AddProperty(userResult.Properties, "CN", user.CN);
                AddProperty(userResult.Properties, "PhoneNumber", user.PhoneNumber);
                AddProperty(userResult.Properties, "Email", user.Email);
                AddProperty(userResult.Properties, "WebPage", user.WebPage);

                AddProperty(userResult.Properties, "ObjectCategory", user.ObjectCategory);
                // ObjectSID is already the string form built in PopulateUserProperty.
                AddProperty(userResult.Properties, "ObjectSID", user.ObjectSID);
                AddProperty(userResult.Properties, "ObjectGuid", user.ObjectGuid);

                AddProperty(userResult.Properties, "JobTitle", user.JobTitle);
                AddProperty(userResult.Properties, "Company", user.Company);
                AddProperty(userResult.Properties, "Department", user.Department);

                AddProperty(userResult.Properties, "ProfilePath", user.ProfilePath);
                AddProperty(userResult.Properties, "LogonScript", user.LogonScript);
                AddProperty(userResult.Properties, "HomeFolder", user.HomeFolder);

                // ManagerGuid stays Guid.Empty for a user with no manager attribute or whose
                // manager lookup failed.
                if (Guid.Empty != user.ManagerGuid)
                {
                    AddProperty(userResult.Properties, "ManagerGuid", user.ManagerGuid);
                }

                // DateTime.MinValue is the ADUser default, meaning the attribute was absent or
                // held long.MaxValue, so such dates are not emitted. Dates that were read still
                // have to pass AddProperty's 1900 cutoff, so a zero file time is dropped there.
                if (DateTime.MinValue != user.LastLogon)
                {
                    AddProperty(userResult.Properties, "LastLogon", user.LastLogon);
                }
                if (DateTime.MinValue != user.PasswordLastSet)
                {
                    AddProperty(userResult.Properties, "PasswordLastSet", user.PasswordLastSet);
                }
                if (DateTime.MinValue != user.AccountExpires)
                {
                    AddProperty(userResult.Properties, "AccountExpires", user.AccountExpires);
                }

                // Both account-control values are ints, so they are emitted as text and are always
                // present, as "0" when the attribute was not returned.
                AddProperty(userResult.Properties, "UserAccountControl", user.UserAccountControl);
                AddProperty(userResult.Properties, "msDS-User-Account-Control-Computed", user.UserAccountControlComputed);

                // UserAddress is created by the ADUser constructor, so these reads never meet a
                // null address; address parts that were not set are null and get skipped.
                AddProperty(userResult.Properties, "City", user.UserAddress.City);
                AddProperty(userResult.Properties, "Country", user.UserAddress.Country);
                AddProperty(userResult.Properties, "PostalBox", user.UserAddress.PostalBox);
                AddProperty(userResult.Properties, "PostalCode", user.UserAddress.PostalCode);
                AddProperty(userResult.Properties, "State", user.UserAddress.State);
                AddProperty(userResult.Properties, "StreetAddress", user.UserAddress.StreetAddress);

                // CtxShadow is 0 unless the userParameters blob held a ctxshadow record, and a 0
                // is still emitted as "0".
                AddProperty(userResult.Properties, "CtxShadow", user.CtxShadow);

                results.Add(userResult);
            }

            return results.ToArray();
        }

        /// <summary>
        /// Actual Implementation to collect AD User details
        /// </summary>
        /// <param name="domain">The domain to search against</param>
        /// <returns>Collection of the users found in the domain</returns>
        private static ICollection<ADUser> CollectADUsersInternal(string domain)
        {
            // Runs one paged LDAP search for person objects of class user and converts each hit to
            // an ADUser. A property that fails is logged and skipped, so the rest of that user
            // still loads.
            IList<ADUser> results = new List<ADUser>();

            SearchResultCollection searchResult = null;
            try
            {
                logger.DebugFormat("Domain is: {0}", domain);

                // The domain's DNS name serves as the LDAP path, so the search binds to the domain
                // root as the current security context.
                string _adPath = string.Format("LDAP://{0}", domain);
                DirectoryEntry de = new DirectoryEntry(_adPath);

                // Only the listed attributes are returned, and only those that hold a value.
                // PageSize turns on paged retrieval, so result sets larger than one server page
                // are still fetched in full, while SizeLimit caps the total at 50000 entries.
                searchResult = new DirectorySearcher(de)
                {
                    PropertiesToLoad = {"samAccountName",
                        "displayName",
                        "cn",
                        "distinguishedName",
                        "objectCategory",
                        "objectSID",
                        "objectGUID",
                        "manager",
                        "accountExpires",
                        "lastLogonTimestamp",
                        "pwdLastSet",
                        "userAccountControl",
                        "msDS-User-Account-Control-Computed",
                        "mail",
                        "telephoneNumber",
                        "wWWHomePage",
                        //user address
                        "l",
                        "co",
                        "postalCode",
                        "st",
                        "streetAddress",
                        "postOfficeBox",
                        //user job details
                        "company",
                        "department",
                        "title",
                        //logon detals
                        "profilePath",
                        "scriptPath",
                        "homeDirectory",
                        "userParameters"
                    },
                    Filter = "(&(objectCategory=person)(objectClass=user))",
                    SearchScope = SearchScope.Subtree,
                    SizeLimit = 50000,
                    PageSize = 1000

                }.FindAll();

                logger.DebugFormat("Found {0} users", searchResult.Count);

                // Each SearchResult becomes exactly one ADUser, even if every one of its
                // properties failed to populate.
                foreach (SearchResult user in searchResult)
                {
                    Console.WriteLine("\r\nNext");
                    ADUser aduser = new ADUser();

                    // PropertyNames holds the names as the server returns them, which may differ
                    // in case from the names requested; that is why matching downstream ignores
                    // case. Names with no matching branch are ignored.
                    foreach (string propertyName in user.Properties.PropertyNames)
                    {
                        try
                        {
                            PopulateUserProperty(aduser, propertyName, user.Properties[propertyName]);
                        }
                        catch (Exception ex)
                        {
                            logger.Error(string.Format("Unable to populate user property '{0}' for path '{1}'.", propertyName, user.Path), ex);
                        }
                    }

                    results.Add(aduser);
                }
            }
            catch (System.InvalidOperationException ex)
            {
                // Only these two exception types are handled here. Any other exception propagates
                // to CollectADDetails, which logs it and stops the collection.
                logger.Error(ex);
            }
            catch (System.NotSupportedException ex)
            {
                logger.Error(ex);
            }
            finally
            {
                // Disposed in finally so the result collection's resources are released even when
                // conversion throws.
                if (searchResult != null)
                {
                    searchResult.Dispose();
                }
            }

            // Users converted before a handled exception are still returned.
            return results;
        }

        /// <summary>
        /// Copies the first value of one LDAP attribute into the matching ADUser field; a
        /// multi-valued attribute contributes only index 0. A missing or empty value returns early
        /// and leaves the constructor default in place. Any exception during conversion is caught
        /// here and logged with the attribute name and its raw value.
        /// </summary>
        private static void PopulateUserProperty(ADUser user, string propertyName, ResultPropertyValueCollection propertyValue)
        {
            try
            {
                if (propertyValue == null || propertyValue.Count == 0)
                {
                    return;
                }

                if (propertyName.Equals("displayName", StringComparison.OrdinalIgnoreCase))
                {
                    user.DisplayName = propertyValue[0].ToString();
                }
                else if (propertyName.Equals("CN", StringComparison.OrdinalIgnoreCase))
                {
                    user.CN = propertyValue[0].ToString();
                }
                else if (propertyName.Equals("objectCategory", StringComparison.OrdinalIgnoreCase))
                {
                    user.ObjectCategory = propertyValue[0].ToString();
                }
                else if (propertyName.Equals("DistinguishedName", StringComparison.OrdinalIgnoreCase))
                {
                    user.DistinguishedName = propertyValue[0].ToString();
                }
                else if (propertyName.Equals("samAccountName", StringComparison.OrdinalIgnoreCase))
                {
                    user.SAMAccountName = propertyValue[0].ToString();
                }
                else if (propertyName.Equals("lastLogonTimeStamp", StringComparison.OrdinalIgnoreCase))
                {
                    // lastLogonTimestamp, pwdLastSet and accountExpires arrive as a boxed long
                    // counting 100-ns ticks since 1601-01-01 UTC, and FromFileTime converts that
                    // to local time. long.MaxValue is skipped and leaves DateTime.MinValue, which
                    // CollectADUsers omits. A stored 0 converts to a date around 1601, which
                    // AddProperty later drops.
                    long _ticks = (long)(propertyValue[0]);
                    if (!_ticks.Equals(long.MaxValue))
                    {
                        user.LastLogon = DateTime.FromFileTime(_ticks);
                    }
                }
                else if (propertyName.Equals("pwdLastSet", StringComparison.OrdinalIgnoreCase))
                {
                    long _ticks = (long)(propertyValue[0]);
                    if (!_ticks.Equals(long.MaxValue))
                    {
                        user.PasswordLastSet = DateTime.FromFileTime(_ticks);
                    }
                }
                else if (propertyName.Equals("accountExpires", StringComparison.OrdinalIgnoreCase))
                {
                    long _ticks = (long)(propertyValue[0]);
                    if (!_ticks.Equals(long.MaxValue))
                    {
                        user.AccountExpires = DateTime.FromFileTime(_ticks);
                    }
                }
                else if (propertyName.Equals("objectGuid", StringComparison.OrdinalIgnoreCase))
                {
                    // objectGUID is a 16-byte array, which the Guid(byte[]) constructor takes
                    // directly.
                    user.ObjectGuid = new Guid(propertyValue[0] as byte[]);
                }
                else if (propertyName.Equals("manager", StringComparison.OrdinalIgnoreCase))
                {
                    string _ldapPath = string.Format("LDAP://{0}", propertyValue[0].ToString());
                    using (var _managerDe = new DirectoryEntry(_ldapPath))
                    {
                        user.ManagerGuid = new Guid(_managerDe.Properties["objectGUID"][0] as byte[]);
                    }
                }
                else if (propertyName.Equals("objectSID", StringComparison.OrdinalIgnoreCase))
                {
                    // The binary SID is parsed starting at offset 0 and stored in its S-1-...
                    // string form.
                    byte[] _SIDbyte = propertyValue[0] as byte[];
                    SecurityIdentifier _SID = new SecurityIdentifier(_SIDbyte, 0);
                    user.ObjectSID = _SID.ToString();
                }
                else if (propertyName.Equals("userAccountControl", StringComparison.OrdinalIgnoreCase))
                {
                    // The boxed value is unboxed as int; a value of any other type throws and is
                    // logged by the catch below.
                    user.UserAccountControl = (int)propertyValue[0];
                }
                else if (propertyName.Equals("msDS-User-Account-Control-Computed", StringComparison.OrdinalIgnoreCase))
                {
                    user.UserAccountControlComputed = (int)propertyValue[0];
                }
                else if (propertyName.Equals("mail", StringComparison.OrdinalIgnoreCase))
                {
                    user.Email = propertyValue[0].ToString();
                }
                else if (propertyName.Equals("telephoneNumber", StringComparison.OrdinalIgnoreCase))
                {
                    user.PhoneNumber = propertyValue[0].ToString();
                }
                else if (propertyName.Equals("wWWHomePage", StringComparison.OrdinalIgnoreCase))
                {
                    user.WebPage = propertyValue[0].ToString();
                }
                else if (propertyName.Equals("l", StringComparison.OrdinalIgnoreCase))
                {
                    user.UserAddress.City = propertyValue[0].ToString();
                }
                else if (propertyName.Equals("co", StringComparison.OrdinalIgnoreCase))
                {
                    user.UserAddress.Country = propertyValue[0].ToString();
                }
                else if (propertyName.Equals("postalCode", StringComparison.OrdinalIgnoreCase))
                {
                    user.UserAddress.PostalCode = propertyValue[0].ToString();
                }
                else if (propertyName.Equals("st", StringComparison.OrdinalIgnoreCase))
                {
                    user.UserAddress.State = propertyValue[0].ToString();
                }
                else if (propertyName.Equals("streetAddress", StringComparison.OrdinalIgnoreCase))
                {
                    user.UserAddress.StreetAddress = propertyValue[0].ToString();
                }
                else if (propertyName.Equals("postOfficeBox", StringComparison.OrdinalIgnoreCase))
                {
                    user.UserAddress.PostalBox = propertyValue[0].ToString();
                }
                else if (propertyName.Equals("title", StringComparison.OrdinalIgnoreCase))
                {
                    user.JobTitle = propertyValue[0].ToString();
                }
                else if (propertyName.Equals("company", StringComparison.OrdinalIgnoreCase))
                {
                    user.Company = propertyValue[0].ToString();
                }
                else if (propertyName.Equals("department", StringComparison.OrdinalIgnoreCase))
                {
                    user.Department = propertyValue[0].ToString();
                }
                else if (propertyName.Equals("profilePath", StringComparison.OrdinalIgnoreCase))
                {
                    user.ProfilePath = propertyValue[0].ToString();
                }
                else if (propertyName.Equals("scriptPath", StringComparison.OrdinalIgnoreCase))
                {
                    user.LogonScript = propertyValue[0].ToString();
                }
                else if (propertyName.Equals("homeDirectory", StringComparison.OrdinalIgnoreCase))
                {
                    user.HomeFolder = propertyValue[0].ToString();
                }
                else if (propertyName.Equals("userParameters", StringComparison.OrdinalIgnoreCase))
                {
                    // userParameters arrives as a string. Encoding.Unicode turns each char back
                    // into two little-endian bytes, so the byte offsets that
                    // PopulateUserParameters reads line up with the stored layout.
                    PopulateUserParameters(user, Encoding.Unicode.GetBytes(propertyValue[0] as string));
                }
            }
            catch
            {
                logger.ErrorFormat("Unable to determine value for {0} - {1}", propertyName, propertyValue[0]);
            }
        }

        /// <summary>
        /// Walks the userParameters blob. It starts with a fixed header whose last field is the
        /// record count. That many records follow, each a 6-byte TSProperty header, then nameLength
        /// bytes of UTF-16 name, then valueLength bytes of value. Only the ctxshadow value is
        /// stored. Any out-of-range read throws out of this method; PopulateUserProperty logs it,
        /// and values set before the failure are kept.
        /// </summary>
        private static void PopulateUserParameters(ADUser user, byte[] userParameterBytes)
        {
            // A blob shorter than the 100-byte header makes ByteArrayToStructure throw
            // ArgumentOutOfRangeException.
            UserParameters userParameters = ByteArrayToStructure<UserParameters>(userParameterBytes, 0);

            int count = userParameters.TSPropertyCount;
            // 100 is the marshalled size of UserParameters (96 reserved bytes, 2 signature bytes
            // and 2 count bytes), so the first record starts right after the header.
            int position = 100;

            TSProperty tsProperty;
            // The increment runs after the body has read the current record, so it steps past that
            // record. For example, at position 100 with nameLength 20 and valueLength 8, the next
            // record starts at 100 + 6 + 20 + 8 = 134.
            for (Int32 i = 0; i < count; position += (Marshal.SizeOf(tsProperty) + tsProperty.nameLength + tsProperty.valueLength), i++)
            {
                tsProperty = ByteArrayToStructure<TSProperty>(userParameterBytes, position);
                Console.WriteLine("Property {0}. NameLength: {1}. ValueLength: {2}. Type: {3}", i, tsProperty.nameLength, tsProperty.valueLength, tsProperty.type);

                UInt32 value;

                // nameLength is a byte count, so a 20-byte name decodes to 10 UTF-16 characters.
                String name = Encoding.Unicode.GetString(userParameterBytes, position + Marshal.SizeOf(tsProperty), tsProperty.nameLength);
                Console.WriteLine("Property name is: {0} ({1})", name, name.Length.ToString());
                // Names are compared in lower case. An unknown name falls through and the loop
                // moves on to the next record; only ctxshadow is written into the ADUser.
                switch (name.ToLowerInvariant())
                {
                    case "ctxcfgpresent":
                        {
                            value = TSPropDecodeUInt32(userParameterBytes, position, ref tsProperty);
                            Console.WriteLine("Done2: {0}", value);
                            Console.WriteLine("Expec: {0}", 0xB00B1E55);

                            break;
                        }
                    case "ctxcfgflags1":
                        {
                            value = TSPropDecodeUInt32(userParameterBytes, position, ref tsProperty);
                            break;
                        }
                    case "ctxshadow":
                        {
                            value = TSPropDecodeUInt32(userParameterBytes, position, ref tsProperty);

                            user.CtxShadow = value;

                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Turns the ADGroup list into three tables: one row per group, one row per group-to-user
        /// link and one row per group-to-group link. Each link row pairs GroupGuid with MemberGuid.
        /// The arrays are assigned to resultHelper together at the end.
        /// </summary>
        private static void CollectADGroups(ADResultHelper resultHelper, string domain)
        {
            List<PSObject> results = new List<PSObject>();
            List<PSObject> group_user_results = new List<PSObject>();
            List<PSObject> group_group_results = new List<PSObject>();



            ICollection<ADGroup> _groups = CollectADGroupsInternal(domain);
            foreach (var group in _groups)
            {
                //
                // Groups table
                //
                PSObject groupResult = new PSObject();
                // These values are added directly, not through AddProperty, so a missing name or
                // CN appears as a null-valued property and a missing GUID appears as Guid.Empty.
                groupResult.Properties.Add(new PSNoteProperty("Name", group.Name));
                groupResult.Properties.Add(new PSNoteProperty("SAMAccountName", group.SAMAccountName));
                groupResult.Properties.Add(new PSNoteProperty("DistinguishedName", group.DistinguishedName));
                groupResult.Properties.Add(new PSNoteProperty("CN", group.CN));
                groupResult.Properties.Add(new PSNoteProperty("ObjectGuid", group.ObjectGuid));

                results.Add(groupResult);


                //
                // Group_User table
                //
                foreach (Guid userMember in group.UserMembers)
                {
                    // UserMembers comes from the recursive expansion, so a user inside a nested
                    // group also gets a row for the outer group.
                    PSObject group_user_result = new PSObject();
                    group_user_result.Properties.Add(new PSNoteProperty("GroupGuid", group.ObjectGuid));
                    group_user_result.Properties.Add(new PSNoteProperty("MemberGuid", userMember));

                    group_user_results.Add(group_user_result);
                }

                //
                // Group_Group table
                //
                foreach (Guid groupMember in group.GroupMembers)
                {
                    // A group that is a member of several groups gets one row for each group that
                    // contains it.
                    PSObject group_group_result = new PSObject();
                    group_group_result.Properties.Add(new PSNoteProperty("GroupGuid", group.ObjectGuid));
                    group_group_result.Properties.Add(new PSNoteProperty("MemberGuid", groupMember));

                    group_group_results.Add(group_group_result);
                }
            }

            resultHelper.Groups = results.ToArray();
            resultHelper.Group_Groups = group_group_results.ToArray();
            resultHelper.Group_Users = group_user_results.ToArray();
        }

        /// <summary>
        /// Actual Implementation to collect AD Group details
        /// </summary>
        /// <param name="domain">The domain to search against</param>
        /// <returns>Collection of the groups found in the domain</returns>
        private static ICollection<ADGroup> CollectADGroupsInternal(string domain)
        {
            // Lists every object with objectClass=group under the domain root, fills an ADGroup
            // from the search attributes, then asks the AccountManagement API for its members.
            // Membership errors are logged per group and the group is still returned. Any other
            // error stops the loop, and the groups read so far are returned.
            IList<ADGroup> results = new List<ADGroup>();

            SearchResultCollection searchResult = null;
            try
            {
                // The PrincipalContext binds to the same domain name and is reused for every
                // FindByIdentity call in the loop.
                PrincipalContext _principalContext = new PrincipalContext(System.DirectoryServices.AccountManagement.ContextType.Domain, domain);
                Console.WriteLine("Domain is: {0}", domain);

                string _adPath = string.Format("LDAP://{0}", domain);
                DirectoryEntry de = new DirectoryEntry(_adPath);

                // The filter wraps a single condition in (&...), so it matches the same objects as
                // (objectClass=group) alone; paging and the size cap work as in the user search.
                searchResult = new DirectorySearcher(de)
                {
                    PropertiesToLoad = {"samAccountName",
                        "name",
                        "cn",
                        "distinguishedName",
                        "objectGUID"
                    },
                    Filter = "(&(objectClass=group))",
                    SearchScope = SearchScope.Subtree,
                    SizeLimit = 50000,
                    PageSize = 1000

                }.FindAll();

                foreach (SearchResult group in searchResult)
                {
                    ADGroup _adgroup = new ADGroup();
                    // A property that fails to populate is logged and skipped; the other
                    // attributes of the group still load.
                    foreach (string propertyName in group.Properties.PropertyNames)
                    {
                        try
                        {
                            PopulateGroupProperty(_adgroup, propertyName, group.Properties[propertyName]);
                        }
                        catch (Exception ex)
                        {
                            logger.Error(string.Format("Unable to populate group property '{0}' for path '{1}'.", propertyName, group.Path), ex);
                        }
                    }

                    try
                    {
                        // The group is looked up again by the distinguished name just read. A
                        // group the lookup cannot find returns null and keeps empty member lists.
                        GroupPrincipal _groupPrincipal = GroupPrincipal.FindByIdentity(_principalContext, IdentityType.DistinguishedName, _adgroup.DistinguishedName);

                        if (_groupPrincipal != null)
                        {
                            // GetMembers(true) expands nested groups. Each member is sorted by
                            // StructuralObjectClass into a user GUID or a group GUID; members of
                            // any other class, or without a GUID, are skipped.
                            PrincipalSearchResult<Principal> groupMembers = _groupPrincipal.GetMembers(true);

                            if (groupMembers != null)
                            {
                                foreach (Principal groupMemberPrincipal in groupMembers)
                                {
                                    if (groupMemberPrincipal.Guid.HasValue)
                                    {
                                        if (groupMemberPrincipal.StructuralObjectClass.Equals("user", StringComparison.OrdinalIgnoreCase))
                                        {
                                            _adgroup.UserMembers.Add(groupMemberPrincipal.Guid.Value);
                                        }
                                        else if (groupMemberPrincipal.StructuralObjectClass.Equals("group", StringComparison.OrdinalIgnoreCase))
                                        {
                                            _adgroup.GroupMembers.Add(groupMemberPrincipal.Guid.Value);
                                        }
                                    }
                                }
                            }

                            // Recursive expansion lists only leaf members, so nested groups are
                            // taken from the direct membership.
                            foreach (Principal directMemberPrincipal in _groupPrincipal.GetMembers(false))
                            {
                                // Only direct members that are groups are taken here; direct users
                                // are already included in the recursive result.
                                if (directMemberPrincipal.Guid.HasValue && "group".Equals(directMemberPrincipal.StructuralObjectClass, StringComparison.OrdinalIgnoreCase))
                                {
                                    _adgroup.GroupMembers.Add(directMemberPrincipal.Guid.Value);
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // The group keeps whatever members were added before the failure and is
                        // still returned.
                        logger.ErrorFormat("Unable to determine group memberships for {0}", _adgroup.DistinguishedName);
                    }

                    results.Add(_adgroup);
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged; groups added before the error are returned.
                logger.ErrorFormat("Error in CollectADGroupsInternal: {0}", ex.Message);
            }
            finally
            {
                if (searchResult != null)
                {
                    searchResult.Dispose();
                }
            }

            return results;
        }

        ///
        /// Collect group details
        /// 
        private static void PopulateGroupProperty(ADGroup group, string propertyName, ResultPropertyValueCollection propertyValue)
        {
            // Follows the same first-value rule as for users. Exceptions here are not caught
            // locally but by the per-property catch in CollectADGroupsInternal.
            if (propertyValue == null || propertyValue.Count == 0)
            {
                return;
            }

            if (propertyName.Equals("name", StringComparison.OrdinalIgnoreCase))
            {
                group.Name = propertyValue[0].ToString();
            }
            else if (propertyName.Equals("CN", StringComparison.OrdinalIgnoreCase))
            {
                group.CN = propertyValue[0].ToString();
            }
            else if (propertyName.Equals("DistinguishedName", StringComparison.OrdinalIgnoreCase))
            {
                group.DistinguishedName = propertyValue[0].ToString();
            }
            else if (propertyName.Equals("samAccountName", StringComparison.OrdinalIgnoreCase))
            {
                group.SAMAccountName = propertyValue[0].ToString();
            }
            else if (propertyName.Equals("objectGuid", StringComparison.OrdinalIgnoreCase))
            {
                group.ObjectGuid = new Guid(propertyValue[0] as byte[]);
            }
        }

        /// <summary>
        /// Copies size bytes, starting at position, into unmanaged memory and marshals them into T
        /// according to the struct's layout attributes. The bounds test rejects a null array, a
        /// negative position, or a position that would read past the end. For example, for
        /// TSProperty (6 bytes) in a 120-byte array, positions 0 through 114 are allowed.
        /// </summary>
        static T ByteArrayToStructure<T>(byte[] bytearray, int position)
        where T : struct
        {
            T structure = new T();
            int size = Marshal.SizeOf(structure);
            if (bytearray == null || position < 0 || position > bytearray.Length - size)
            {
                throw new ArgumentOutOfRangeException("position");
            }

            IntPtr ptr = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.Copy(bytearray, position, ptr, size);

                structure = (T)Marshal.PtrToStructure(ptr, structure.GetType());
            }
            finally
            {
                // Freed in finally so the unmanaged buffer is released even when PtrToStructure
                // throws.
                Marshal.FreeHGlobal(ptr);
            }

            return structure;
        }
        /// <summary>
        /// Reads the value bytes as ASCII hex text and uses only the first eight characters. It
        /// reverses the four two-character pairs to build a big-endian hex string: "78563412"
        /// becomes "12345678", which parses to 0x12345678. Fewer than eight characters, or text
        /// that is not hex, throws, and the caller's catch logs it.
        /// </summary>
        private static UInt32 TSPropDecodeUInt32(Byte[] userParameterBytes, Int32 propertyOffset, ref TSProperty tsProperty)
        {
            char[] chars = Encoding.ASCII.GetChars(userParameterBytes, propertyOffset + Marshal.SizeOf(tsProperty) + tsProperty.nameLength, tsProperty.valueLength);
            string bigEndional = new string(chars, 6, 2) + new string(chars, 4, 2) + new string(chars, 2, 2) + new string(chars, 0, 2);
            UInt32 i = UInt32.Parse(bigEndional, System.Globalization.NumberStyles.HexNumber);
            return i;
        }

        /// <summary>
        /// Postal address of an AD user
        /// </summary>
        public class Address
        {
            /// <summary>
            /// Filled from l, co, postalCode, st, streetAddress and postOfficeBox; a part stays
            /// null when its attribute is not returned.
            /// </summary>
            public string Country { get; set; }
            public string State { get; set; }
            public string StreetAddress { get; set; }
            public string City { get; set; }
            public string PostalBox { get; set; }
            public string PostalCode { get; set; }
        }

        /// <summary>
        /// AD user details
        /// </summary>
        public class ADUser
        {
            public string SAMAccountName { get; set; }
            public string DistinguishedName { get; set; }
            public string DisplayName { get; set; }
            public string CN { get; set; }
            public string PhoneNumber { get; set; }
            public string Email { get; set; }
            public string WebPage { get; set; }
            public string ObjectCategory { get; set; }
            public string ObjectSID { get; set; }
            public Guid ObjectGuid { get; set; }
            public Guid DomainGuid { get; set; }
            public Guid ManagerGuid { get; set; }
            public DateTime LastLogon { get; set; }
            public DateTime PasswordLastSet { get; set; }
            public DateTime AccountExpires { get; set; }
            public int UserAccountControl { get; set; }
            public int UserAccountControlComputed { get; set; }
            public Address UserAddress { get; set; }
            public string JobTitle { get; set; }
            public string Department { get; set; }
            public string Company { get; set; }
            public string ProfilePath { get; set; }
            public string LogonScript { get; set; }
            public string HomeFolder { get; set; }
            public uint CtxShadow { get; set; }

            /// <summary>
            /// Sets the unset markers that CollectADUsers and AddProperty test for (Guid.Empty and
            /// DateTime.MinValue) and allocates an Address, so the address setters never meet a
            /// null.
            /// </summary>
            public ADUser()
            {
                ObjectGuid = Guid.Empty;
                SAMAccountName = null;
                DisplayName = null;
                DistinguishedName = null;
                ObjectSID = null;
                CN = null;
                LastLogon = DateTime.MinValue;
                PasswordLastSet = DateTime.MinValue;
                AccountExpires = DateTime.MinValue;
                UserAddress = new Address();
                CtxShadow = 0;
            }
        }

        /// <summary>
        /// AD group details with its direct and nested members
        /// </summary>
        public class ADGroup
        {
            public string Name { get; set; }
            public string DistinguishedName { get; set; }
            public string Description { get; set; }
            public string SAMAccountName { get; set; }
            public string CN { get; set; }
            public Guid ObjectGuid { get; set; }
            public Guid DomainGuid { get; set; }
            public List<Guid> UserMembers { get; set; }
            public List<Guid> GroupMembers { get; set; }

            public ADGroup()
            {
                // Both lists start empty, so the membership code can call Add without null checks,
                // and a group whose lookup fails yields zero link rows.
                UserMembers = new List<Guid>();
                GroupMembers = new List<Guid>();
            }
        }

        /// <summary>
        /// Result of the AD collection
        /// </summary>
        public class ADResultHelper
        {
            public PSObject Domain { get; set; }
            public PSObject[] Users { get; set; }
            public PSObject[] Groups { get; set; }
            public PSObject[] Group_Users { get; set; }
            public PSObject[] Group_Groups { get; set; }

            /// <summary>
            /// The arrays start empty so CollectADDetails and its callers can iterate them even
            /// when a stage fails; Domain stays null until CollectADDetails replaces it.
            /// </summary>
            public ADResultHelper()
            {
                Domain = null;
                Users = new PSObject[0];
                Groups = new PSObject[0];
                Group_Users = new PSObject[0];
                Group_Groups = new PSObject[0];
            }
        }

        /// <summary>
        /// AD's strcuture for Terminal Services Properties associated with an AD Object
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct TSProperty
        {
            /// <summary>
            /// With Pack = 1, the three Int16 fields marshal to the 6-byte record header that the
            /// parser steps over. nameLength is the name's length in bytes and is used directly as
            /// the byte count when decoding the UTF-16 name.
            /// </summary>
            [MarshalAs(UnmanagedType.I2)]
            public Int16 nameLength;

            // Length of property's value, in bytes.
            [MarshalAs(UnmanagedType.I2)]
            public Int16 valueLength;

            // Type of property: 0 = Binary, 1 = String, 2 = Unsigned Int32
            [MarshalAs(UnmanagedType.I2)]
            public Int16 type;
        }

        /// <summary>
        /// Header of the userParameters blob. Pack = 1 keeps it at exactly 100 bytes, the offset at
        /// which PopulateUserParameters starts reading records.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct UserParameters
        {
            /// <summary>
            /// These bytes are skipped; only their size matters to the parser.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 96)]
            public Byte[] reservedData;
            /// <summary>
            /// RDP client required to send USERPARAMSINFOREQUESTPDU packet.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public Byte[] signature;
            /// <summary>
            /// Number of TSProperty records that follow the header; it bounds the parsing loop.
            /// </summary>
            [MarshalAs(UnmanagedType.I2)]
            public Int16 TSPropertyCount;
        }
    }
}
