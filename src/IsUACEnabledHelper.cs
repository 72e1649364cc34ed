/*
 * Reports whether the EnableLUA policy value under HKLM's Policies\System key equals 1, reading
 * the 64-bit registry view first and using the 32-bit view only when the key cannot be opened
 * there.
 */
using System;
using Microsoft.Win32;

namespace PolicyExecutor
{    
    public class IsUACEnabledHelper
    {
        public static bool IsUACEnabled()
        {
            string sValue = string.Empty;
            RegistryKey rkPolicies = RegistryKey.OpenBaseKey( RegistryHive.LocalMachine, RegistryView.Registry64);
            rkPolicies = rkPolicies.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System");
            
            // if rkPolicies is null, then the previous OpenSubKey likely returned null because we're on a 32-bit machine
            // so we need to get the Registry32 reg key instead and look there instead
            if(rkPolicies != null)
            {
                sValue = Convert.ToString(rkPolicies.GetValue("EnableLUA"));
            }
            else
            {
                RegistryKey rkPolicies32Bit = RegistryKey.OpenBaseKey( RegistryHive.LocalMachine, RegistryView.Registry32);
                rkPolicies32Bit = rkPolicies32Bit.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System");
                if (rkPolicies32Bit != null)
                {
                    sValue = Convert.ToString(rkPolicies32Bit.GetValue("EnableLUA"));
                }
            }
            int nVal = 0;
            // A missing key or value leaves sValue empty, so TryParse fails and the result is
            // false; data "1" gives true, while "0" or any other number gives false.
            return (Int32.TryParse(sValue, out nVal)) ? (1 == nVal) : false;
        }
    }
}
