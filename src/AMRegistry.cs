using System;
using System.Collections.Generic;
using System.Security;
using Microsoft.Win32;
using System.Reflection;
using System.IO;

namespace PolicyExecutor
{
    /// <summary>
    /// Static helpers for reading, writing, clearing and deleting registry keys and values in an
    /// explicit 32- or 64-bit view, plus an installed-application check.
    /// </summary>
    public class AMRegistry
    {
        // AGENT REGISTRY KEYS AND VALUES
        private const string AGENT_INSTALLDIR_VAL = "WorkingDir";
        private const string AGENT_INSTALLDIR_KEY = @"SOFTWARE\Branovik Technologies\Windows Agent";

        /// <summary>
        /// return the path of the Agent BranovikBin folder
        /// </summary>
        /// <returns></returns>
        public static string GetBranovikBinDirectory()
        {
            // The agent key is read from the 32-bit view of HKLM; GetHive maps any name other than
            // HKCU to LocalMachine, so the long hive name works too.
            object dir = GetRegistryValue(@"HKEY_LOCAL_MACHINE", AGENT_INSTALLDIR_KEY, AGENT_INSTALLDIR_VAL, false);
            if (dir != null)
            {
                String dirString = (String)dir;
                // Any "Syslog" text is removed before "bin" is appended, so the stored path must
                // end in a separator; for example "C:\Agent\Syslog\" becomes "C:\Agent\bin".
                return dirString.Replace("Syslog", "") + @"bin";
            }
            else
            {
                // if the key can't be found in reg, return the current folder as a fallback
                return System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }
        }

        #region private methods
        //
        // DESCRIPTION: Gets the correct RegistryHive
        //
        // PARAMETERS Hive: the short name of the hive
        // RETURNS: the RegistryHive
        static private RegistryHive GetHive(string hive)
        {
            // Only "HKCU", in any letter case, selects CurrentUser; every other string, including
            // "HKEY_CURRENT_USER" or null, selects LocalMachine.
            if (0 == string.Compare("HKCU", hive, true))
                return RegistryHive.CurrentUser;
            else
                return RegistryHive.LocalMachine;
        }

        //
        // Description: Gets an array of bytes representing the value from a string variable
        // Parameters:	value to convert
        // Returns:		byte array
        //
        private static byte[] GetBytes(string str)
        {
            // Copies the raw UTF-16 code units, two bytes per char, with no terminator; for
            // example "AB" becomes the four bytes 41 00 42 00.
            byte[] bytes = new byte[str.Length * sizeof(char)];
            System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
            return bytes;
        }

        //
        // Description: Sets a registry value under a registry key
        // Parameters: regkey: registry key
        //		regValueName: name of the value
        //		strValue: desired value (string)
        //		regValueType:  type of value
        // Returns:		nothing
        //
        public static void SetValue(RegistryKey key, string ValueName, string Value, string ValueType)
        {
            // An empty name, value or type makes this a silent no-op, so the default value cannot
            // be set and a value cannot be set to an empty string. An unmatched type string is
            // ignored as well.
            if (!String.IsNullOrEmpty(ValueName) && !String.IsNullOrEmpty(Value) && !String.IsNullOrEmpty(ValueType))
            {
                // Type names are compared with exact case, so "string" or "dword" match nothing
                // and nothing is written.
                if ("String".Equals(ValueType))
                    key.SetValue(ValueName, Value, RegistryValueKind.String);
                else if ("ExpandString".Equals(ValueType))
                    key.SetValue(ValueName, Value, RegistryValueKind.ExpandString);
                else if ("DWord".Equals(ValueType))
                    key.SetValue(ValueName, Convert.ToUInt32(Value), RegistryValueKind.DWord);
                else if ("Binary".Equals(ValueType))
                    key.SetValue(ValueName, GetBytes(Value), RegistryValueKind.Binary);
                else if ("MultiString".Equals(ValueType))
                {
                    // Items are split on commas with no trimming and no escaping, so "a, b" stores
                    // "a" and " b", and an item cannot contain a comma.
                    String[] regStringVals = Value.Split(',');
                    key.SetValue(ValueName, regStringVals, RegistryValueKind.MultiString);
                }
                else if ("QWord".Equals(ValueType))
                    key.SetValue(ValueName, Convert.ToInt64(Value), RegistryValueKind.QWord);
                else if ("Unknown".Equals(ValueType))
                    key.SetValue(ValueName, Value, RegistryValueKind.Unknown);
            }
        }

        private static string FormatKey(string Key)
        {
            // Only one leading backslash is removed; "\\Software" keeps its second one. Only the
            // Set and Create methods pass keys through this; the read, exists and delete methods
            // use the key as given.
            if (!String.IsNullOrEmpty(Key) && Key.StartsWith(@"\"))
                return Key.Substring(1);

            return Key;
        }
        #endregion

        #region public methods
        /// <summary>
        /// Sets a value in the 32-bit registry.
        /// </summary>
        /// <param name="Hive">A string containing the name of the hive ex. HKLM</param>
        /// <param name="Key">The path to the key you wish to set a value in.</param>
        /// <param name="ValueName">The name of the value.</param>
        /// <param name="Value">The value you wish to set.</param>
        /// <param name="ValueType">The type of registra value you wish to add.</param>
        /// <returns>True if the operation was successful. False otherwise</returns>
        public static bool Set32BitRegValue(string Hive, string Key, string ValueName, string Value, string ValueType)
        {
            try
            {
                RegistryKey rkBase = RegistryKey.OpenBaseKey(GetHive(Hive), RegistryView.Registry32);                
                // OpenSubKey returns null when the key is missing; SetValue then throws on the
                // null key, and the catch turns that into false. A missing key is not created
                // here.
                RegistryKey rkSubKey = rkBase.OpenSubKey(FormatKey(Key), true);
                SetValue(rkSubKey, ValueName, Value, ValueType);

                // True is also returned when SetValue wrote nothing because an argument was empty
                // or the type was not recognised.
                return true;
            }
            catch (Exception)
            {
                return false;
            } 
        }

        /// <summary>
        /// 64-bit view counterpart of Set32BitRegValue, with the same silent cases and the same
        /// false on any exception.
        /// </summary>
        public static bool Set64BitRegValue(string Hive, string Key, string ValueName, string Value, string ValueType)
        {
            try
            {
                RegistryKey rkBase = RegistryKey.OpenBaseKey(GetHive(Hive), RegistryView.Registry64);
                RegistryKey rkSubKey = rkBase.OpenSubKey(FormatKey(Key), true);
                SetValue(rkSubKey, ValueName, Value, ValueType);

                return true;
            }
            catch (Exception)
            {
                return false;
            } 
        }

        /// <summary>
        /// Create a new registry key in the 32-bit registry
        /// </summary>
        /// <param name="Hive">A string containing the name of the hive ex. HKLM</param>
        /// <param name="Key">The path to the key you wish to set a value in.</param>
        /// <param name="ValueName">The name of the value.</param>
        /// <param name="Value">The value you wish to set.</param>
        /// <param name="ValueType">The type of registra value you wish to add.</param>
        public static void Create32BitRegKey(string Hive, string Key, string ValueName, string Value, string ValueType)
        {
            RegistryKey rkBase = RegistryKey.OpenBaseKey(GetHive(Hive), RegistryView.Registry32);
            // CreateSubKey opens the key if it already exists, so calling this on an existing key
            // only sets the value. Exceptions are not caught here.
            RegistryKey rkSubKey = rkBase.CreateSubKey(FormatKey(Key), RegistryKeyPermissionCheck.ReadWriteSubTree);
            SetValue(rkSubKey, ValueName, Value, ValueType);
        }

        /// <summary>
        /// Create a new registry key in the 64-bit registry
        /// </summary>
        /// <param name="Hive">A string containing the name of the hive ex. HKLM</param>
        /// <param name="Key">The path to the key you wish to set a value in.</param>
        /// <param name="ValueName">The name of the value.</param>
        /// <param name="Value">The value you wish to set.</param>
        /// <param name="ValueType">The type of registra value you wish to add.</param>
        public static void Create64BitRegKey(string Hive, string Key, string ValueName, string Value, string ValueType)
        {
            RegistryKey rkBase = RegistryKey.OpenBaseKey(GetHive(Hive), RegistryView.Registry64);
            RegistryKey rkSubKey = rkBase.CreateSubKey(FormatKey(Key), RegistryKeyPermissionCheck.ReadWriteSubTree);
            SetValue(rkSubKey, ValueName, Value, ValueType);
        }

        /// <summary>
        /// Check to determine whether or not a 64-bit registry Key exists.
        /// </summary>
        /// <param name="Hive">A string containing the hive short name ex. HKLM</param>
        /// <param name="SubKey">The path to the registry key to check</param>
        /// <returns >True if the subkey exists, false otherwise.</returns>
        public static bool Key64BitExists(string Hive, string SubKey)
        {
            RegistryKey rkBase = RegistryKey.OpenBaseKey(GetHive(Hive), RegistryView.Registry64);
            // A key that exists but cannot be read may throw SecurityException instead of
            // returning false.
            return (null == rkBase.OpenSubKey(SubKey)) ? false : true;
        }

        /// <summary>
        /// Check to determine whether or not a 32-bit registry Key exists.
        /// </summary>
        /// <param name="Hive">A string containing the hive short name ex. HKLM</param>
        /// <param name="SubKey">The path to the registry key to check</param>
        /// <returns >True if the subkey exists, false otherwise.</returns>
        public static bool Key32BitExists(string Hive, string SubKey)
        {
            RegistryKey rkBase = RegistryKey.OpenBaseKey(GetHive(Hive), RegistryView.Registry32);
            return (null == rkBase.OpenSubKey(SubKey)) ? false : true;
        }

        /// <summary>
        /// Read the value of a multi-string value in the 64-bit registry.
        /// </summary>
        /// <param name="Hive">A string represnting the hive short name ex. HKLM</param>
        /// <param name="SubKey">The name of the subkey</param>
        /// <param name="Value">The name of the value to be read</param>
        /// <returns>A multi-string containg the return value as an array of string</returns>
        public static string[] Read64BitMultiStringValue(string Hive, string SubKey, string Value)
        {
            RegistryKey rkBase = RegistryKey.OpenBaseKey(GetHive(Hive), RegistryView.Registry64);
            RegistryKey rkSubKey = rkBase.OpenSubKey(SubKey);
            // Throws NullReferenceException if the key is missing and InvalidCastException if the
            // value is not a multi-string; a missing value returns null.
            return (string[])rkSubKey.GetValue(Value);
        }

        /// <summary>
        /// Read the value of a multi-string value in the 32-bit registry.
        /// </summary>
        /// <param name="Hive">A string represnting the hive short name ex. HKLM</param>
        /// <param name="SubKey">The name of the subkey</param>
        /// <param name="Value">The name of the value to be read</param>
        /// <returns>A multi-string containg the return value as an array of string</returns>
        public static string[] Read32BitMultiStringValue(string Hive, string SubKey, string Value)
        {
            RegistryKey rkBase = RegistryKey.OpenBaseKey(GetHive(Hive), RegistryView.Registry32);
            RegistryKey rkSubKey = rkBase.OpenSubKey(SubKey);
            return (string[])rkSubKey.GetValue(Value);
        }

        /// <summary>
        /// Read the value of a string value in the 64-bit registry.
        /// </summary>
        /// <param name="Hive">A string represnting the hive short name ex. HKLM</param>
        /// <param name="SubKey">The name of the subkey</param>
        /// <param name="Value">The name of the value to be read</param>
        /// <returns>A string value representing the return value</returns>
        public static string Read64BitStringValue(string Hive, string SubKey, string Value)
        {
            RegistryKey rkBase = RegistryKey.OpenBaseKey(GetHive(Hive), RegistryView.Registry64);
            RegistryKey rkSubKey = rkBase.OpenSubKey(SubKey);
            // The cast throws if the value is stored as a DWord, binary or multi-string.
            return (string)rkSubKey.GetValue(Value);
        }

        /// <summary>
        /// Read the value of a string value in the 32-bit registry.
        /// </summary>
        /// <param name="Hive">A string represnting the hive short name ex. HKLM</param>
        /// <param name="SubKey">The name of the subkey</param>
        /// <param name="Value">The name of the value to be read</param>
        /// <returns>A string value representing the return value</returns>
        public static string Read32BitStringValue(string Hive, string SubKey, string Value)
        {
            RegistryKey rkBase = RegistryKey.OpenBaseKey(GetHive(Hive), RegistryView.Registry32);
            RegistryKey rkSubKey = rkBase.OpenSubKey(SubKey);
            return (string)rkSubKey.GetValue(Value);
        }

        /// <summary>
        /// Add a registry value of type string in the 32-bit registry
        /// </summary>
        /// <param name="Hive">A string indicating which registry hive to manipulate</param>
        /// <param name="Key">The name of the subkey</param>
        /// <param name="ValueName">The name of the value to add</param>
        /// <param name="Value">The value to be set</param>
        public static void Set32BitStringValue(string Hive, string Key, string ValueName, string Value)
        {
            RegistryKey rkBase = RegistryKey.OpenBaseKey(GetHive(Hive), RegistryView.Registry32);
            // No try block: a missing key gives a null key, and SetValue then throws to the
            // caller.
            RegistryKey rkSubKey = rkBase.OpenSubKey(FormatKey(Key), true);
            SetValue(rkSubKey, ValueName, Value, "String");
        }

        /// <summary>
        /// Add a registry value of type string in the 64-bit registry
        /// </summary>
        /// <param name="Hive">A string indicating which registry hive to manipulate</param>
        /// <param name="Key">The name of the subkey</param>
        /// <param name="ValueName">The name of the value to add</param>
        /// <param name="Value">The value to be set</param>
        public static void Set64BitStringValue(string Hive, string Key, string ValueName, string Value)
        {
            RegistryKey rkBase = RegistryKey.OpenBaseKey(GetHive(Hive), RegistryView.Registry64);
            RegistryKey rkSubKey = rkBase.OpenSubKey(FormatKey(Key), true);
            SetValue(rkSubKey, ValueName, Value, "String");
        }

        /// <summary>
         /// Checks to see if a registry value exists
         /// </summary>
         /// <param name="strHive">The registry hive.</param>
         /// <param name="strSubKey">The registry sub key.</param>
         /// <param name="strValue">The name of the registry value.</param>
         /// <param name="b64bit">Flag used to determine whether or not to use the 64 bit registry.</param>
         /// <returns>True if the value exists, false otherwise</returns>
        public static bool RegistryValueExists(string strHive, string strSubKey, string strValue, bool b64bit)
        {
            RegistryKey rkBase = null;
            if (b64bit)
                rkBase = RegistryKey.OpenBaseKey(GetHive(strHive), RegistryView.Registry64);
            else
                rkBase = RegistryKey.OpenBaseKey(GetHive(strHive), RegistryView.Registry32);

            RegistryKey rkSubKey = rkBase.OpenSubKey(strSubKey);
            // A value that exists with a null result from GetValue counts as missing; the default
            // value can be checked by passing an empty name.
            return (rkSubKey != null && null != rkSubKey.GetValue(strValue) ) ? true : false;
        }

        /// <summary>
        /// Delete a registry key
        /// </summary>
        /// <param name="strHive">The registry hive.</param>
        /// <param name="strSubKey">The registry sub key.</param>
        /// <param name="b64bit">Flag used to determine whether or not the key is 64 bit ( mainly used for Is64BitOperatingSystem)</param>
        /// <returns>True if key was successfully deleted, false otherwise.</returns>
        public static bool DeleteRegistryKey(string strHive, string strSubKey, bool b64bit)
        {
            RegistryKey rkBase = null;
            if (b64bit)
                rkBase = RegistryKey.OpenBaseKey(GetHive(strHive), RegistryView.Registry64);
            else
                rkBase = RegistryKey.OpenBaseKey(GetHive(strHive), RegistryView.Registry32);

            if (rkBase != null)
            {
                try
                {
                    // The true flag makes a missing key throw, which is reported as false.
                    // DeleteSubKey also fails when the key has subkeys.
                    rkBase.DeleteSubKey(strSubKey, true);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }

            // OpenBaseKey does not return null for these hives, so this line is only a fallback.
            return false;                  
        }

        /// <summary>
        /// Delete a registry key
        /// </summary>
        /// <param name="strHive">The registry hive.</param>
        /// <param name="strSubKey">The registry sub key.</param>
        /// <param name="b64bit">Flag used to determine whether or not the key is 64 bit ( mainly used for Is64BitOperatingSystem)</param>
        /// <returns>Success if key was successfully deleted, other error message strings otherwise.</returns>
        public static string DeleteRegistryKeyWithErrorString(string strHive, string strSubKey, bool b64bit)
        {
            RegistryKey rkBase = null;
            if (b64bit)
                rkBase = RegistryKey.OpenBaseKey(GetHive(strHive), RegistryView.Registry64);
            else
                rkBase = RegistryKey.OpenBaseKey(GetHive(strHive), RegistryView.Registry32);

            if (rkBase != null)
            {
                try
                {
                    rkBase.DeleteSubKey(strSubKey, true);
                    return "Success";
                }
                catch (Exception e)
                {
                    // The exception message goes back to the caller as text, so callers must
                    // compare the result with "Success" and not test for an empty string.
                    return e.Message;
                }
            }

            return "Failed";
        }

        /// <summary>
        /// Retrieve the value of a registry item.
        /// </summary>
        /// <param name="strHive">The registry hive.</param>
        /// <param name="strSubKey">The registry sub key.</param>
        /// <param name="strValue">The registry value to be retrieved.</param>
        /// <param name="b64bit">Flag used to determine whether or not the key is 64 bit ( mainly used for Is64BitOperatingSystem)</param>
        /// <returns>The value as an object</returns>
        public static object GetRegistryValue(string strHive, string strSubKey, string strValue, bool b64bit)
        {
            RegistryKey rkBase = null;
            if (b64bit)
                rkBase = RegistryKey.OpenBaseKey(GetHive(strHive), RegistryView.Registry64);
            else
                rkBase = RegistryKey.OpenBaseKey(GetHive(strHive), RegistryView.Registry32);
         
            RegistryKey rkSubKey = rkBase.OpenSubKey(strSubKey);
            if (rkSubKey != null)
                return rkSubKey.GetValue(strValue);

            return null;
        }

        /// <summary>
        /// Delete a registry value
        /// </summary>
        /// <param name="strHive">The registry hive.</param>
        /// <param name="strSubKey">The registry sub key.</param>
        /// <param name="strValue">The registry value to be deleted.</param>
        /// <param name="b64bit">Flag used to determine whether or not the key is 64 bit ( mainly used for Is64BitOperatingSystem)</param>
        public static bool DeleteRegistryValue(string strHive, string strSubKey, string strValue, bool b64bit)
        {
            RegistryKey rkBase = null;
            if (b64bit)
                rkBase = RegistryKey.OpenBaseKey(GetHive(strHive), RegistryView.Registry64);
            else
                rkBase = RegistryKey.OpenBaseKey(GetHive(strHive), RegistryView.Registry32);
         
            RegistryKey rkSubKey = rkBase.OpenSubKey(strSubKey, true);
            if (rkSubKey != null)
            {
                try
                {
                    // The true flag turns a missing value into an exception, so deleting an absent
                    // value returns false.
                    rkSubKey.DeleteValue(strValue, true);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Clear a registry value
        /// </summary>
        /// <param name="strHive">The registry hive.</param>
        /// <param name="strSubKey">The registry sub key.</param>
        /// <param name="strValue">The registry value to be cleared.</param>
        /// <param name="b64bit">Flag used to determine whether or not the key is 64 bit (mainly used for Is64BitOperatingSystem)</param>
        /// <returns >True if clear was successful, false otherwise.</returns>
        public static bool ClearRegistryValue(string strHive, string strSubKey, string strValue, bool b64bit)
        {
            RegistryKey rkBase = null;
            if (b64bit)
                rkBase = RegistryKey.OpenBaseKey(GetHive(strHive), RegistryView.Registry64);
            else
                rkBase = RegistryKey.OpenBaseKey(GetHive(strHive), RegistryView.Registry32);

            RegistryKey rkSubKey = rkBase.OpenSubKey(strSubKey, true);
            if (rkSubKey != null)
            {
                try
                {
                    return ClearRegistryProperty(rkSubKey, strValue);
                }
                catch (Exception)
                {
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Retrieve a dictionary containing the name and value of each registry item for a specific key.
        /// </summary>
        /// <param name="strHive">The registry hive.</param>
        /// <param name="strSubKey">The registry sub key.</param>
        /// <param name="b64bit">Flag used to determine whether or not the key is 64 bit (mainly used for Is64BitOperatingSystem)</param>
        /// <returns></returns>
        public static Dictionary<string, Object> GetRegistryValues(string strHive, string strSubKey, bool b64bit)
        {
            RegistryKey rkBase = null;
            Dictionary<string, Object> dictValues = new Dictionary<string, object>();
            if (b64bit)
                rkBase = RegistryKey.OpenBaseKey(GetHive(strHive), RegistryView.Registry64);
            else
                rkBase = RegistryKey.OpenBaseKey(GetHive(strHive), RegistryView.Registry32);

            RegistryKey rkSubKey = rkBase.OpenSubKey(strSubKey);
            if (rkSubKey != null)
            {
                // GetValueNames includes an empty name for the default value when one is set; it
                // is skipped here, so the default value never appears in the result.
                String[] stringValues = rkSubKey.GetValueNames();
                foreach (String value in stringValues)
                {
                    if (!String.IsNullOrEmpty(value))
                        dictValues.Add(value, rkSubKey.GetValue(value));
                }
            }

            return dictValues;
        }

        //
        // PURPOSE: Clears the value of a string. This method will leave the value blank, but not delete it.
        // INPUT: String hive, String sub key, String value to reset
        // OUTPUT: True if value was removed, false otherwise.
        //
        public static bool ClearRegistryProperty(RegistryKey rkSubKey, String strValueName)
        {
            try
            {
                // The value is read before its kind only because the Binary case writes the
                // existing bytes back.
                Object oValue = rkSubKey.GetValue(strValueName);
                switch (rkSubKey.GetValueKind(strValueName))
                {
                    case RegistryValueKind.String:
                        rkSubKey.SetValue(strValueName, "");
                        return true;
                    case RegistryValueKind.ExpandString:
                        rkSubKey.SetValue(strValueName, "", RegistryValueKind.ExpandString);
                        return true;
                    // Binary data is written back unchanged, so the value is not emptied and true
                    // is still returned.
                    case RegistryValueKind.Binary:
                        rkSubKey.SetValue(strValueName, (byte[])oValue);
                        return true;
                    case RegistryValueKind.DWord:
                        // DWord and QWord are both set to 0 of their own kind.
                        rkSubKey.SetValue(strValueName, 0);
                        return true;
                    case RegistryValueKind.QWord:
                        rkSubKey.SetValue(strValueName, 0L, RegistryValueKind.QWord);
                        return true;
                    case RegistryValueKind.MultiString:
                        // An empty array is stored with the MultiString kind, so the value keeps
                        // its type when cleared.
                        rkSubKey.SetValue(strValueName, new string[0], RegistryValueKind.MultiString);
                        return true;
                    default:
                        // A missing value raises from GetValueKind and lands in the catch below,
                        // giving false.
                        return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        //
        // PURPOSE: Reads a registry property as a string value
        // INPUT: Registry sub key, registry value to read from
        // OUTPUT: A string representing the property read
        //
        public static string ReadRegistryString(String strSubKey, String strValueName)
        {
            try
            {
                // This always reads HKLM in the default view of the running process, not an
                // explicit 32- or 64-bit view.
                RegistryKey rkSubKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(strSubKey, false);
                Object oValue = rkSubKey.GetValue(strValueName);
                switch (rkSubKey.GetValueKind(strValueName))
                {
                    case RegistryValueKind.String:
                    case RegistryValueKind.ExpandString:
                        return oValue as String;
                    case RegistryValueKind.Binary:
                        return "Binary Not Implemented";
                    case RegistryValueKind.DWord:
                        // The int cast means a DWord above int.MaxValue is shown as a negative
                        // number.
                        return Convert.ToString((Int32)oValue);
                    case RegistryValueKind.QWord:
                        return Convert.ToString((Int64)oValue);
                    case RegistryValueKind.MultiString:
                        return "MultiString Not Implemented";
                    default:
                        return "Value = (Unknown)";
                }
            }
            catch (Exception e)
            {
                // Rethrowing with "throw e" resets the stack trace; a missing key shows up here as
                // a NullReferenceException.
                throw e;
            }
        }

        private static bool IsApplicationInstalledImpl(String AppName, Microsoft.Win32.RegistryView View) {
            
            String strName = AppName.ToUpper();
            String strRegName = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";           
            
            using(RegistryKey keyBase = RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, View))
            {
                if (keyBase == null)
                {
                    return false;
                }
                
                // If the Uninstall key cannot be opened, keySub is null and GetSubKeyNames throws;
                // nothing in this method catches it.
                using(RegistryKey keySub = keyBase.OpenSubKey(strRegName))
                {
                
                    foreach(String subKeyName in keySub.GetSubKeyNames()) {
                        // These subkeys are not disposed, so one handle stays open for every entry
                        // scanned until it is finalized.
                        Microsoft.Win32.RegistryKey keyTemp = keySub.OpenSubKey(subKeyName);
                        if (keyTemp != null && keyTemp.GetValue("DisplayName") != null) {
                            // Matches the whole display name ignoring case, using the current
                            // culture's ToUpper; partial names do not match.
                            if (strName.Equals(keyTemp.GetValue("DisplayName").ToString().ToUpper()))
                                return true;
                        }

                    }             
                } 
            }

            return false;   

        }

        public static bool IsApplicationInstalled(String strName)
        {
              // first check the 32 bit registry
            bool appFound = IsApplicationInstalledImpl(strName, Microsoft.Win32.RegistryView.Registry32);
            
            // The 64-bit view is only searched when the 32-bit one found nothing, and on a 32-bit
            // system both views are the same.
            if (!appFound && Environment.Is64BitOperatingSystem)
            {
                // now the 64 bit registry if we need too
                appFound = IsApplicationInstalledImpl(strName, Microsoft.Win32.RegistryView.Registry64);
            }

            return appFound;
        }
        #endregion
    }
}
