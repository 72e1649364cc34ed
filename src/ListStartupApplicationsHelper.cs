/*
 * Collects programs set to start at logon into one flat list of StartupEntry records. GetEntries
 * first adds machine-wide sources, which are the HKLM Run keys in both registry views and the
 * common Startup folder, all tagged with the All Users label. It then walks each hive under
 * HKEY_USERS, skipping the well-known SIDs and _Classes hives, and adds that account's Run keys
 * and its own Startup folder. Every source appends to the same list in that order, and each
 * registry or folder read catches its own errors, so one unreadable location never stops the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.IO;
using System.Security;
using Microsoft.Win32;

namespace PolicyExecutor
{    
    /// <summary>
    /// One startup item. account is the display name it is attributed to, location is the folder
    /// path or an HKLM/HKCU-style label of the Run key, name is the file or value name, and command
    /// is the value data or the shortcut's resolved target.
    /// </summary>
    public class StartupEntry
    {
        public string account;
        public string command;
        public string name;
        public string location;
    }
        
    public class ListStartupProgramsHelper
    {
        // All the way at the bottom these are the programs listed under "Startup" on the Start Menu of Windows Vista-era OS'es.
        // For reference the Run Keys that come up on WinXP are listed here as well:
        /*
         *  Common:  HKLM\Software\Microsoft\Windows\CurrentVersion\Run
         *           HKLM\Software\Wow6432Node\Microsoft\Windows\CurrentVersion\Run
         *           HKLM\Software\Microsoft\Windows\CurrentVersion\Runonce
         *           HKLM\Software\Wow6432Node\Microsoft\Windows\CurrentVersion\Runonce
         *  Current User:  HKEY_Users\SID_S-1-5-21-...-1009\Software\Microsoft\Windows\CurrentVersion\Run
         *                 HKEY_Users\SID_S-1-5-21-...-1009\Software\Microsoft\Windows\CurrentVersion\Runonce
         *  All other profiles have Run and RunOnce keys for each profile
         */

        public static string AllUsers = "All Users";
        /// <summary>
        /// Hive names under HKEY_USERS that are skipped when enumerating accounts; matching is
        /// case-insensitive, so a hive named ".DEFAULT" is also skipped.
        /// </summary>
        private static string[] WellKnownSids = new string[] { ".default", "S-1-0", "S-1-5-18", "S-1-5-19", "S-1-5-20" };

        public static IEnumerable<StartupEntry> GetEntries()
        {
            IList<StartupEntry> results = new List<StartupEntry>();
            GetAllEntries(results);
            return results;
        }

        private static void GetEntriesFromFileSystem(IList<StartupEntry> results)
        {
            GetEntriesFromFileSystem(results, Environment.GetFolderPath(Environment.SpecialFolder.Startup), "Test");
            return;
        }

        private static void GetAllEntries(IList<StartupEntry> results)
        {
            GetCommonEntries(results);

            // Only hives currently present under HKEY_USERS are enumerated, and each subkey name
            // is treated as a SID.
            string[] userSids = Microsoft.Win32.Registry.Users.GetSubKeyNames();
            
            foreach (string sid in userSids)
            {
                bool isWellKnownSid = false;
                foreach (string wellKnownSid in WellKnownSids)
                {
                    if (wellKnownSid.Equals(sid, StringComparison.OrdinalIgnoreCase))
                    {
                        isWellKnownSid = true;
                    }
                }

                // Hives ending in _Classes, such as S-1-5-21-...-1001_Classes, are skipped so each
                // account is processed only once, from its main hive.
                if (!isWellKnownSid && !sid.EndsWith("_Classes"))
                {
                    string sAccountName = string.Empty;
                    // The constructor throws on a malformed SID and Translate throws when the SID
                    // maps to no account. In either case the entries are still listed, labelled
                    // "Unknown. SID: " followed by the raw SID.
                    try
                    {
                        SecurityIdentifier secSid = new SecurityIdentifier(sid);
                        sAccountName = secSid.Translate(typeof(NTAccount)).ToString();
                    }
                    catch (Exception)
                    {
                        sAccountName = "Unknown. SID: " + sid;
                    }

                    GetEntriesFromRegistry(sid, results, sAccountName);

                    string sStartupPath = string.Empty;
                    using(RegistryKey key = RegistryKey.OpenBaseKey( RegistryHive.Users, RegistryView.Registry64 ))
                    {                        
                        // The Startup path is read from this account's own Shell Folders values,
                        // because Environment.SpecialFolder.Startup would give the running
                        // process's folder, not this account's.
                        using(RegistryKey subKey = key.OpenSubKey( string.Format( @"{0}\Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", sid ), false ) )
                        {
                            if (subKey != null)
                            {
                                object obStartupPath = subKey.GetValue("Startup") ;
                                if (obStartupPath != null)
                                {
                                    // The as cast yields null for non-string data, and the
                                    // IsNullOrEmpty check below then skips the folder scan.
                                    sStartupPath = obStartupPath as string;
                                    
                                }
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(sStartupPath))
                    {
                        GetEntriesFromFileSystem(results, sStartupPath, sAccountName);
                    }
                }
            }
        }
        
        private static void GetCommonEntries(IList<StartupEntry> results)
        {
            // Common Run Keys
            using (RegistryKey commonRunKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            {
                // The first argument is the path actually opened under HKLM; the second is only
                // the label stored in each entry's location.
                GetEntriesFromRegistry(@"Software\Microsoft\Windows\CurrentVersion\Run", @"HKLM\Software\Microsoft\Windows\CurrentVersion\Run",
                    results, AllUsers, commonRunKey);
            }
            // The Wow6432Node key is opened through the 32-bit view, and its values are appended
            // after those read from the 64-bit view.
            using (RegistryKey commonRunKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            {
                GetEntriesFromRegistry(@"Software\Wow6432Node\Microsoft\Windows\CurrentVersion\Run", @"HKLM\Software\Wow6432Node\Microsoft\Windows\CurrentVersion\Run",
                    results, AllUsers, commonRunKey);
            }

            // Common enties from the Startup folder on Disk
            GetEntriesFromFileSystem(results, Environment.GetFolderPath(Environment.SpecialFolder.CommonStartup), AllUsers);
        }

        public static void GetEntriesFromFileSystem(IList<StartupEntry> results, string location, string accountDisplay)
        {
            string[] files;
            try
            {
                // GetFiles is not recursive, so only files directly inside the folder are listed.
                files = Directory.GetFiles(location);
            }
            catch (Exception)
            {
                // The folder may be missing or unreadable; skip it and keep reading the other locations
                return;
            }
            foreach (string file in files)
            {
                // Ignore desktop.ini
                if (!file.EndsWith("desktop.ini", StringComparison.OrdinalIgnoreCase))
                {
                    string targetPath = file;
                    // when it is .lnk, we can read that lnk.
                    if (Path.GetExtension(file).Equals(".lnk", StringComparison.OrdinalIgnoreCase))
                    {
                        // For a shortcut, command becomes the target returned by
                        // LinkResolution.ResolveShortcut, while name keeps the .lnk file name; any
                        // other file uses its own path as the command.
                        targetPath = LinkResolution.ResolveShortcut(targetPath);
                    }


                    results.Add(new StartupEntry() { name = Path.GetFileName(file), command = targetPath, account = accountDisplay, location = location });
                }
            }
        }

        private static void GetEntriesFromRegistry(string userSID, IList<StartupEntry> results, string accountName)
        {
            using (RegistryKey curUserKeyRun = RegistryKey.OpenBaseKey(RegistryHive.Users, RegistryView.Registry64))
            {
                // The stored location is the HKCU label even though the key is read through
                // HKEY_USERS\<sid>, so only the account field tells different users' entries
                // apart.
                GetEntriesFromRegistry(string.Format(@"{0}\Software\Microsoft\Windows\CurrentVersion\Run", userSID), @"HKCU\Software\Microsoft\Windows\CurrentVersion\Run",
                    results, accountName, curUserKeyRun);
            }
            using (RegistryKey commonRunKey = RegistryKey.OpenBaseKey(RegistryHive.Users, RegistryView.Registry32))
            {
                GetEntriesFromRegistry(string.Format(@"{0}\Software\Wow6432Node\Microsoft\Windows\CurrentVersion\Run", userSID), @"HKCU\Software\Wow6432Node\Microsoft\Windows\CurrentVersion\Run",
                    results, accountName, commonRunKey);
            }
            
        }

        private static void GetEntriesFromRegistry(string registryKeyPath, string location, IList<StartupEntry> results, string accountName, RegistryKey usersKey)
        {
            try
            {
                // The key is opened read-only. A missing key returns null and adds nothing, while
                // access errors fall through to the catch below.
                using (RegistryKey key = usersKey.OpenSubKey(registryKeyPath, false))
                {
                    if (key != null)
                    {
                        foreach (var name in key.GetValueNames())
                        {
                            // Non-string data, such as a DWORD value, gives a null command, but
                            // the entry is still added.
                            var command = key.GetValue(name) as string;
                            results.Add(new StartupEntry { account = accountName, name = name, location = location, command = command });
                        }
                    }                
                }
            }
            catch (Exception) { 
                // In case access to this key is denied, we should not fail the whole execution, but just silently read the other locations
                // when coming from a User SID, also possible that we just don't have the SID on the system
            }
        }

    }
}
