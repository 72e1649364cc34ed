/*
 * Defines result-cache handlers. Each one hands BaseCacheHandler an XPath into a task's output
 * XML, two task names and a fixed Guid. Each overrides KeySelector with a function that turns one
 * selected XElement into a key string. Keys come from one attribute, or from several joined
 * together, read through GetAttributeValue, which yields an empty string rather than an exception
 * when an attribute or element is missing and logs only when asked to. Every KeySelector setter
 * throws, so the key rules are fixed per class, and Performance sets DoNotCache and has no key.
 * ObjectProperty holds a name, a maximum length and a value.
 */
using log4net;
using System;
using System.Linq;
using System.Xml.Linq;

namespace PolicyExecutionEngine.ResultsCache
{
    public class DomainControllerList : BaseCacheHandler
    {
        /// <summary>
        /// The base receives the XPath for the result elements, the two task-name strings and this
        /// handler's Guid; every handler below repeats this four-argument pattern with its own
        /// values.
        /// </summary>
        public DomainControllerList()
            : base(@"outputArgs/object", "ListDomainControllers", "DomainControllerList", new Guid("90EC3115-0D05-48CA-AC00-8D421AA3B737"))
        {
            
        }

        /// <summary>
        /// Each get returns a fresh delegate; assigning one throws NotSupportedException, so
        /// changing the key means editing this override.
        /// </summary>
        public override Func<XElement, string> KeySelector
        {
            get
            {
                // The try only guards creating the lambda; the attribute reads run later, when the
                // caller invokes it, and GetAttributeValue already maps their failures to an empty
                // string.
                try
                {
                    // Domain controllers are keyed by DistinguishedName alone; passing true makes
                    // a missing attribute get logged, and that element then gets the empty string
                    // as its key.
                    return item => item.GetAttributeValue("DistinguishedName", true);
                }
                catch (Exception exception)
                {
                    logger.ErrorFormat("KeySelector: {0}", exception.Message);
                    throw;
                }
            }
            set { throw new NotSupportedException(); }
        }
    }

    public class GetWindowsAvailableUpdates : BaseCacheHandler
    {
        public GetWindowsAvailableUpdates()
            : base(@"outputArgs/object", "GetAvailableWindowsUpdates", "GetWindowsAvailableUpdates",
                new Guid("01CD9E4C-DC99-4C0A-AF74-C55639B62669"))
        {

        }

        public override Func<XElement, string> KeySelector
        {
            get
            {
                try
                {
                    // Keyed by the update Title; two updates without a Title both map to the empty
                    // key, and each is logged as missing.
                    return item => item.GetAttributeValue("Title", true);
                }
                catch (Exception exception)
                {
                    logger.ErrorFormat("KeySelector: {0}", exception.Message);
                    throw;
                }
            }
            set
            {
                throw new NotSupportedException();
            }
           
        }
    }

    public class GetLocalGroups : BaseCacheHandler
    {
       
        public GetLocalGroups()
            : base(@"outputArgs/object", "GetLocalGroups", "GetLocalGroups",new Guid("DB7985F8-5A80-4389-A46D-6D46F8D102FD"))
        {
           
        }

        public override Func<XElement, string> KeySelector
        {
            get
            {
                try
                {
                    // Groups are keyed by Sid, which GetLocalUsers below uses too; only the task
                    // names and Guid passed to the base tell the two apart.
                    return item => item.GetAttributeValue("Sid", true);
                }
                catch (Exception exception)
                {
                    logger.ErrorFormat("KeySelector: {0}", exception.Message);
                    throw;
                }
            }
            set { throw new NotSupportedException(); }
        }
    }

    public class GetLocalUsers : BaseCacheHandler
    {
        public GetLocalUsers()
            : base(@"outputArgs/object", "GetLocalUsers", "GetLocalUsers", new Guid("27F198D0-7685-4B08-BC8A-667E96E0F2A1"))
        {
            
        }

        public override Func<XElement, string> KeySelector
        {
            get
            {
                try
                {
                    // Same Sid key rule as GetLocalGroups.
                    return item => item.GetAttributeValue("Sid", true);
                }
                catch (Exception exception)
                {
                    logger.ErrorFormat("KeySelector: {0}", exception.Message);
                    throw;
                }
            }
            set { throw new NotSupportedException(); }
        }
    }

    public class GetLocalUsersInGroup : BaseCacheHandler
    {
       
       
        public GetLocalUsersInGroup()
            : base(@"outputArgs/object", "GetLocalUsersInGroup", "GetLocalUsersInGroup", new Guid("083A2F76-2986-4561-B3A0-26C486AB7702"))
        {
            

        }

        public override Func<XElement, string> KeySelector
        {
            get
            {
                try
                {
                    // Name and Group are joined with no separator, so Name "User1" in Group
                    // "Administrators" gives the key "User1Administrators", and the same user in
                    // two groups yields two keys.
                    return item => item.GetAttributeValue("Name", true) + item.GetAttributeValue("Group", true);
                }
                catch (Exception exception)
                {
                    logger.ErrorFormat("KeySelector: {0}", exception.Message);
                    throw;
                }
            }
            set { throw new NotSupportedException(); }
        }
    }

    public class GetMappedDrives : BaseCacheHandler

    {
        
        
        public GetMappedDrives()
            : base(@"outputArgs/object", "GetMappedDrives", "GetMappedDrives", new Guid("96F56128-51E7-4C7B-B8C5-C6542E1AA0F8"))
        {
           

        }

        public override Func<XElement, string> KeySelector
        {
            get
            {
                try
                {
                    // Drives are keyed by the Name attribute alone, logged when missing.
                    return item => item.GetAttributeValue("Name", true);
                }
                catch (Exception exception)
                {
                    logger.ErrorFormat("KeySelector: {0}", exception.Message);
                    throw;
                }
            }
            set { throw new NotSupportedException(); }
        }
    }

    public class GetServices : BaseCacheHandler
    {
        
        
        public GetServices()
            : base(@"outputArgs/object", "GetServices", "GetServices", new Guid("954CE197-CB0D-48DE-A198-C4BE5FCE7600"))
        {
           

        }

        public override Func<XElement, string> KeySelector
        {
            get
            {
                try
                {
                    // Services use the same single Name key; an element lacking Name is logged and
                    // keyed as the empty string.
                    return item => item.GetAttributeValue("Name", true);
                }
                catch (Exception exception)
                {
                    logger.ErrorFormat("KeySelector: {0}", exception.Message);
                    throw;
                }
            }
            set { throw new NotSupportedException(); }
        }
    }

    public class GetWindowsFeatures : BaseCacheHandler
    {
        
       
        public GetWindowsFeatures()
            : base(@"outputArgs/object", "GetWindowsFeatures", "GetWindowsFeatures", new Guid("545E8F0C-96BD-4BC0-89D6-F1812DBAC98B"))
        {
           

        }

        public override Func<XElement, string> KeySelector
        {
            get
            {
                try
                {
                    // Features are keyed by Name, like services and mapped drives.
                    return item => item.GetAttributeValue("Name", true);
                }
                catch (Exception exception)
                {
                    logger.ErrorFormat("KeySelector: {0}", exception.Message);
                    throw;
                }
            }
            set { throw new NotSupportedException(); }
        }
    }

    public class ListSqlDatabases : BaseCacheHandler
    {
        public ListSqlDatabases()
            : base(@"outputArgs/object", "ListSQLDatabases", "ListSqlDatabases", new Guid("C44DE8F0-1F28-4F2C-B2FD-B515E9476EE3"))
        {
          

        }

        public override Func<XElement, string> KeySelector
        {
            get
            {
                try
                {
                    // Instance and Database are concatenated, so database Sales on instance SRV\A
                    // becomes "SRV\ASales", and equal database names on different instances stay
                    // distinct.
                    return item => item.GetAttributeValue("Instance", true) + item.GetAttributeValue("Database", true);
                }
                catch (Exception exception)
                {
                    logger.ErrorFormat("KeySelector: {0}", exception.Message);
                    throw;
                }
            }
            set { throw new NotSupportedException(); }
        }
    }

    public class NetworkShares : BaseCacheHandler
    {
        public NetworkShares()
            : base(@"outputArgs/object", "NetworkShares", "NetworkShares", new Guid("BA29F2E9-E3E3-4EAE-850E-F6828185FF7D"))
        {
        
        }

        public override Func<XElement, string> KeySelector
        {
            get
            {
                try
                {
                    // Shares are keyed by Name only.
                    return item => item.GetAttributeValue("Name", true);
                }
                catch (Exception exception)
                {
                    logger.ErrorFormat("KeySelector: {0}", exception.Message);
                    throw;
                }
            }
            set { throw new NotSupportedException(); }
        }
    }

    public class ObjectProperty
    {
         public string Name { get; set; }
        public int MaxLength { get; set; }
        public string Value { get; set; }
    }

    public class Performance : BaseCacheHandler
    {
        /// <summary>
        /// Selects GVAlert elements instead of object elements; it is the only handler here with a
        /// different XPath.
        /// </summary>
        public Performance()
            : base(@"outputArgs/GVAlert", "Performance", "Performance", new Guid("3B38BA5B-F15D-4530-AC8C-BD664335D8EC"))
        {
            // No other handler here sets DoNotCache; it pairs with the throwing KeySelector below.
            DoNotCache = true;

        }



        public override Func<XElement, string> KeySelector
        {
            get
            {
                // These alerts have no key rule, so any caller reading KeySelector on this handler
                // gets NotSupportedException.
                throw new NotSupportedException();
            }
            set { throw new NotSupportedException(); }
        }
    }

    public class SoftwareInventory : BaseCacheHandler
    {
        
        
        public SoftwareInventory()
            : base(@"outputArgs/object", "SoftwareInventory", "SoftwareInventory", new Guid("9A8D24CF-9129-4208-8A06-6E1008F17C5C"))
        {
           

        }

        public override Func<XElement, string> KeySelector
        {
            get
            {
                try
                {
                    // Only a missing Name is reported; Version and Publisher pass false, so Name
                    // "Editor", Version "2.1" and no Publisher give "Editor2.1" with no log entry.
                    return item => item.GetAttributeValue("Name", true) + item.GetAttributeValue("Version", false) + item.GetAttributeValue("Publisher", false);
                }
                catch (Exception exception)
                {
                    logger.ErrorFormat("KeySelector: {0}", exception.Message);
                    throw;
                }
            }
            set { throw new NotSupportedException(); }
        }
    }

    public class StartupApplications : BaseCacheHandler
    {
        
        
        public StartupApplications()
            : base(@"outputArgs/object", "ListStartupApplications", "StartupApplications", new Guid("8D66EBAA-E7CC-4687-A81C-C64E526797FE"))
        {
           

        }

        public override Func<XElement, string> KeySelector
        {
            get
            {
                try
                {
                    // Startup entries are keyed by Name alone.
                    return item => item.GetAttributeValue("Name", true);
                }
                catch (Exception exception)
                {
                    logger.ErrorFormat("KeySelector: {0}", exception.Message);
                    throw;
                }
            }
            set { throw new NotSupportedException(); }
        }
    }

    public class TrustList : BaseCacheHandler
    {
        
        
        public TrustList()
            : base(@"outputArgs/object", "TrustList", "TrustList", new Guid("EB7E9177-0374-45DF-BAFD-8D037367948C"))
        {
           

        }

        public override Func<XElement, string> KeySelector
        {
            get
            {
                try
                {
                    // Trusts are keyed by Source and Target, as the trusts of one domain share their Source.
                    return item => item.GetAttributeValue("Source", true) + item.GetAttributeValue("Target", true);
                }
                catch (Exception exception)
                {
                    logger.ErrorFormat("KeySelector: {0}", exception.Message);
                    throw;
                }
            }
            set { throw new NotSupportedException(); }
        }
    }

    public class UninstallSoftware : BaseCacheHandler
    {
        public UninstallSoftware()
            : base(@"outputArgs/object", "UninstallSoftware", "UninstallSoftware", new Guid("BD0C1196-CC3E-4187-B81E-727D2C8BD735"))
        {
         

        }

        public override Func<XElement, string> KeySelector
        {
            get
            {
                try
                {
                    // Unlike SoftwareInventory, a missing Name or Publisher is logged, and Version
                    // is not part of the key, so two versions of one product share a key.
                    return item => item.GetAttributeValue("Name", true) + item.GetAttributeValue("Publisher", true);
                }
                catch (Exception exception)
                {
                    logger.ErrorFormat("KeySelector: {0}", exception.Message);
                    throw;
                }
            }
            set { throw new NotSupportedException(); }
        }
    }

    public static class XElementExtensionMethod
    {
        /// <summary>
        /// The logger is named after XElementExtensionMethod, the type that declares this static
        /// initializer.
        /// </summary>
        private static readonly ILog logger =
            LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Returns the attribute's value or an empty string, never null on the shown paths; source
        /// only feeds the log message, and no caller in this file passes it, so that part of the
        /// message is empty.
        /// </summary>
        public static string GetAttributeValue(this XElement element, string name,
            bool reportNonExistentAttribute = false, string source = "")
        {
            try
            {
                // An element with no attributes goes straight to the missing-attribute path; a
                // null element throws here instead, lands in the catch below and gets an empty
                // string back.
                if (element.HasAttributes)
                {
                    var attributes = element.Attributes();
                    // The string converts to an XName with no namespace, so the match is exact and
                    // case-sensitive: "Name" finds Name="Spooler" but not name="Spooler" or an
                    // attribute in a namespace.
                    if (attributes.Where(attribute => attribute.Name == name).Count() > 0)
                    {
                        return element.Attribute(name).Value;
                    }
                }
                if (reportNonExistentAttribute)
                    logger.ErrorFormat("Attribute {0} does not exist in type {1} - {2}", name, source, element.ToString());
                // A missing attribute yields an empty string rather than null, so callers can
                // concatenate results into keys without null checks.
                return string.Empty;
            }
            catch(Exception exception)
            {
                // Any other failure is logged with the attribute name and also answered with an
                // empty string, so key functions built on this carry on past a bad element.
                logger.ErrorFormat("GetAttributeValue: {0} - {1}", name, exception.Message);
                return string.Empty;
            }

        }
    }
}
