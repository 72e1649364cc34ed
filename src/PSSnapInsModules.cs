/*
 * Detects which PowerShell modules and snap-ins are installed and turns that into a set of
 * Capabilities flags. Module names are the subfolder names of the Windows PowerShell Modules
 * folders, and snap-in names are the subkey names under the PowerShellSnapIns registry keys in
 * HKEY_LOCAL_MACHINE. GetAllSnapInsAndModules joins these into one comma-separated string, reading
 * both the native and the WOW64 locations on a 64-bit OS, and GetCapabilities splits that string
 * and maps known names to flags. Lookup failures are swallowed, so a missing folder or key just
 * contributes no names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using System.IO;

namespace PolicyExecutor
{
    /// <summary>
    /// Holds a snap-in's registry subkey name plus its Version and PowerShellVersion values when
    /// those values exist.
    /// </summary>
    public class PSSnapInDetails
    {
        public string Name
        {
            get;
            set;
        }
        public string Version
        {
            get;
            set;
        }
        public string PSVersion
        {
            get;
            set;
        }
    }

    /// <summary>
    /// The module scan here fills only Name; Version and Guid stay null.
    /// </summary>
    public class PSModuleDetails
    {
        public string Name
        {
            get;
            set;
        }
        public string Version
        {
            get;
            set;
        }
        public string Guid
        {
            get;
            set;
        }
    }

    public class PSSnapInsAndModules
    {
        /// <summary>
        /// The three module paths are built once from the windir environment variable; system32 and
        /// SysWOW64 are the real folders, and sysnative is the alias a 32-bit process uses to reach
        /// the 64-bit system32.
        /// </summary>
        public static string PSMODULE_PATH = System.Environment.GetEnvironmentVariable("windir") + "\\system32\\windowspowershell\\v1.0\\Modules";
        public static string PSMODULE_SYSNATIVE_PATH = System.Environment.GetEnvironmentVariable("windir") + "\\sysnative\\windowspowershell\\v1.0\\Modules";
        public static string PSMODULE_WOW_PATH = System.Environment.GetEnvironmentVariable("windir") + "\\SysWOW64\\windowspowershell\\v1.0\\Modules";
        public const string PSSNAPIN_REGKEY = @"SOFTWARE\Microsoft\PowerShell\1\PowerShellSnapIns";
        public const string PSSNAPIN_WOW_REGKEY = @"SOFTWARE\WOW6432Node\Microsoft\PowerShell\1\PowerShellSnapIns";

        /// <summary>
        /// Value names a snap-in registry key may hold; getPSSnapInDetails copies only Version and
        /// PowerShellVersion and skips the rest.
        /// </summary>
        public const string PSSNAPIN_AppName = "ApplicationBase";
        public const string PSSNAPIN_AssName = "AssemblyName";
        public const string PSSNAPIN_Desc = "Description";
        public const string PSSNAPIN_DescIndir = "DescriptionIndirect";
        public const string PSSNAPIN_ModuleName = "ModuleName";
        public const string PSSNAPIN_PSVersion = "PowerShellVersion";
        public const string PSSNAPIN_Vendor = "Vendor";
        public const string PSSNAPIN_VendorIdir = "VendorIndirect";
        public const string PSSNAPIN_Version = "Version";        

        /// <summary>
        /// Starts from SSH, TELNET and WOL regardless of what is installed, then adds a flag for
        /// each token naming a known module or snap-in. For an empty list Split yields one empty
        /// token that matches nothing, so the result is just those three flags.
        /// </summary>
        public static Capabilities GetCapabilities()
        {
            string listAll = GetAllSnapInsAndModules();
            string[] listTokens = listAll.Split(',');

            /* always have 'ssh', 'telnet', and 'wol' */
            Capabilities capabilities = Capabilities.SSH;
            capabilities |= Capabilities.TELNET;
            capabilities |= Capabilities.WOL;

            // The else-if chain means one token adds at most one flag and the first matching test
            // wins. Contains is case-sensitive while the IndexOf tests ignore case: 'Hyper-V' sets
            // HYPERV, but 'vmware' would not set VMWARE.
            foreach (string token in listTokens)
            {
                if (token.Contains("MSOnline"))
                {
                    capabilities |= Capabilities.OFFICE365;
                }
                else if (token.IndexOf("Microsoft.Exchange.Management.Powershell.E2010", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    capabilities |= Capabilities.EXCHANGE_64;
                }
                else if (token.IndexOf("Microsoft.Exchange.Management.Powershell.Admin", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    capabilities |= Capabilities.EXCHANGE_32;
                }
                else if (token.Contains("Microsoft.SharePoint.PowerShell"))
                {
                    capabilities |= Capabilities.SHAREPOINT;
                }
                else if (token.IndexOf("HYPER-V", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    capabilities |= Capabilities.HYPERV;
                }
                else if (token.Contains("WebSphereMQ"))
                {
                    capabilities |= Capabilities.WEBSPHEREMQ;
                }
                else if (token.Contains("VMware"))
                {
                    capabilities |= Capabilities.VMWARE;
                }
                else if (token.Contains("WebAdministration"))
                {
                    capabilities |= Capabilities.IIS;
                }
            }

            return capabilities;
        }

        //Gets all the Powershellsnapins and modules installed on the system
        public static string GetAllSnapInsAndModules()
        {
            // The result accumulates as a comma-separated list; if the first module scan yields
            // nothing, later parts are still prefixed with a comma, so the string can start with
            // an empty token.
            string powershellSnapinsAndModules = String.Empty;

            string partialSnapInAndModuleList = String.Empty;

            if(Environment.Is64BitOperatingSystem)
            {
                // When Redirection.RequiresRedirection is true, file-system redirection is
                // switched off just around the system32 read and reverted right after, so only
                // that scan sees the 64-bit folder; if switching off fails, that folder is
                // skipped.
                if(Redirection.RequiresRedirection())
                {
                    IntPtr wow64Value = new IntPtr();

                    if(Redirection.Wow64DisableWow64FsRedirection(ref wow64Value))
                    {
                        partialSnapInAndModuleList = GetListModules(PSMODULE_PATH);

                        if (!String.IsNullOrEmpty(partialSnapInAndModuleList))
                        {
                            powershellSnapinsAndModules = partialSnapInAndModuleList;
                        }

                        Redirection.RevertRedirection(ref wow64Value);
                    }
                }
                else
                {
                    // Without redirection a 64-bit process reads system32 directly; otherwise the
                    // sysnative alias is used to reach the 64-bit modules folder.
                    partialSnapInAndModuleList = GetListModules(Environment.Is64BitProcess ? PSMODULE_PATH : PSMODULE_SYSNATIVE_PATH);

                    if (!String.IsNullOrEmpty(partialSnapInAndModuleList))
                    {
                        powershellSnapinsAndModules = partialSnapInAndModuleList;
                    }
                }
                
                // The native registry key, the SysWOW64 modules and the WOW6432Node registry key
                // follow, each appended only when non-empty.
                partialSnapInAndModuleList = GetListPSSnapIns(PSSNAPIN_REGKEY);

                if(!String.IsNullOrEmpty(partialSnapInAndModuleList))
                {
                    powershellSnapinsAndModules = powershellSnapinsAndModules + "," + partialSnapInAndModuleList;
                }

                partialSnapInAndModuleList = GetListModules(PSMODULE_WOW_PATH);

                if(!String.IsNullOrEmpty(partialSnapInAndModuleList))
                {
                    powershellSnapinsAndModules = powershellSnapinsAndModules + "," + partialSnapInAndModuleList;
                }

                partialSnapInAndModuleList = GetListPSSnapIns(PSSNAPIN_WOW_REGKEY);

                if(!String.IsNullOrEmpty(partialSnapInAndModuleList))
                {
                    powershellSnapinsAndModules = powershellSnapinsAndModules + "," + partialSnapInAndModuleList;
                }
            }
            else
            {
                // On a 32-bit OS there is only one modules folder and one registry key to read.
                partialSnapInAndModuleList = GetListModules(PSMODULE_PATH);

                if (!String.IsNullOrEmpty(partialSnapInAndModuleList))
                {
                    powershellSnapinsAndModules = partialSnapInAndModuleList;
                }

                partialSnapInAndModuleList = GetListPSSnapIns(PSSNAPIN_REGKEY);

                if (!String.IsNullOrEmpty(partialSnapInAndModuleList))
                {
                    powershellSnapinsAndModules = powershellSnapinsAndModules + "," + partialSnapInAndModuleList;
                }
            }

            return powershellSnapinsAndModules;
        }

        /// <summary>
        /// Returns the module names under strPath joined by commas, or an empty string when there
        /// are none. Each name is followed by a comma and the last one is trimmed: modules A and B
        /// build 'A,B,' of length 4, and Remove(3, 1) leaves 'A,B'.
        /// </summary>
        public static string GetListModules(string strPath)
        {
            StringBuilder strbuilderAll = new StringBuilder();

            IList<PSModuleDetails> listPSModuleDetails = getModuleDetails(strPath);

            foreach(PSModuleDetails moduleDetails in listPSModuleDetails)
            {
                strbuilderAll.Append(moduleDetails.Name);
                strbuilderAll.Append(",");
            }

            if(0 < strbuilderAll.Length)
            {
                return strbuilderAll.ToString().Remove(strbuilderAll.Length - 1, 1);
            }

            return String.Empty;
        }

        /// <summary>
        /// Same joining as GetListModules, applied to the snap-in subkeys of strKey. Any exception
        /// from the registry reads, such as a version value that is not a string, makes the whole
        /// key contribute an empty string.
        /// </summary>
        public static string GetListPSSnapIns(string strKey)
        {
            StringBuilder strbuilderAll = new StringBuilder();
            try
            {
                IList<PSSnapInDetails> listPSSnapInDetails = getPSSnapInDetails(strKey);

                foreach (PSSnapInDetails psSnapInDetails in listPSSnapInDetails)
                {
                    strbuilderAll.Append(psSnapInDetails.Name);
                    strbuilderAll.Append(",");
                }
                if (0 < strbuilderAll.Length)
                {

                    return strbuilderAll.ToString().Remove(strbuilderAll.Length - 1, 1);
                }
            }
            catch (Exception)
            {
            }

            return String.Empty;
        }

        /// <summary>
        /// Lists the immediate subfolders of strModulePath, taking each folder name as a module
        /// name. Enumeration is lazy, so a missing or unreadable folder throws inside the loop; the
        /// catch then returns whatever was added before the failure, often an empty list.
        /// </summary>
        private static IList<PSModuleDetails> getModuleDetails(string strModulePath)
        {
            IList<PSModuleDetails> listModuleDetails = new List<PSModuleDetails>();

            try
            {
                var moduleDirInfo = new DirectoryInfo(strModulePath);

                if (moduleDirInfo != null)
                {
                    var results = from dir in moduleDirInfo.EnumerateDirectories()
                                  select new
                                  {
                                      ModDir = dir
                                  };

                    PSModuleDetails psmDetails;

                    foreach (var result in results)
                    {
                        psmDetails = new PSModuleDetails();
                        psmDetails.Name = result.ModDir.Name;
                        listModuleDetails.Add(psmDetails);
                    }
                }

                
            }
            catch (Exception)
            {
            }


            return listModuleDetails;
        }

        private static IList<PSSnapInDetails> getPSSnapInDetails(string strPSSnapInKey)
        {
            IList<PSSnapInDetails> listSnapInDetails = new List<PSSnapInDetails>();

            // OpenSubKey returns null when the key is absent, which yields an empty list rather
            // than an error.
            RegistryKey rkPSSnapInKey = Registry.LocalMachine.OpenSubKey(strPSSnapInKey);
            
            if (rkPSSnapInKey != null)
            {
                foreach (var SnapInName in rkPSSnapInKey.GetSubKeyNames())
                {
                    PSSnapInDetails psSnapInDetails = new PSSnapInDetails();

                    psSnapInDetails.Name = SnapInName;

                    using (RegistryKey rkSnapInDetails = rkPSSnapInKey.OpenSubKey(SnapInName))
                    {
                        // String switch cases compare exactly, so value names in other casing are
                        // ignored; the cast to string throws when a Version or PowerShellVersion
                        // value is stored as another registry type.
                        foreach (var SnapInValueName in rkSnapInDetails.GetValueNames())
                        {
                            switch (SnapInValueName)
                            {
                                case PSSNAPIN_AppName:
                                    break;
                                case PSSNAPIN_AssName:
                                    break;
                                case PSSNAPIN_Desc:
                                    break;
                                case PSSNAPIN_DescIndir:
                                    break;
                                case PSSNAPIN_ModuleName:
                                    break;
                                case PSSNAPIN_PSVersion:
                                    psSnapInDetails.PSVersion = (string)rkSnapInDetails.GetValue(SnapInValueName);
                                    break;
                                case PSSNAPIN_Vendor:
                                    break;
                                case PSSNAPIN_VendorIdir:
                                    break;
                                case PSSNAPIN_Version:
                                    psSnapInDetails.Version = (string)rkSnapInDetails.GetValue(SnapInValueName);
                                    break;
                            }
                        }

                        // Each snap-in is added even when it has neither value, leaving Version
                        // and PSVersion null.
                        listSnapInDetails.Add(psSnapInDetails);
                    }
                }
            }

            return listSnapInDetails;
        }
    }
}
