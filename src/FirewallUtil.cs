using System;
using NetFwTypeLib;

namespace PolicyExecutor {
    public class FirewallUtil {
        public static Boolean getFirewallStatus() {
            // With throwOnError false, an unregistered ProgID gives a null type rather than an
            // exception, so Activator.CreateInstance then throws ArgumentNullException instead.
            Type type = Type.GetTypeFromProgID("HNetCfg.FwMgr", false);
            INetFwMgr fwMgr = (INetFwMgr)Activator.CreateInstance(type);
            // Reports only the profile that is current when called, not every profile.
            return fwMgr.LocalPolicy.CurrentProfile.FirewallEnabled;
        }
    }
}

namespace NetFwTypeLib {
    /// <summary>
    /// These are embedded interop declarations matched to the COM interfaces by GUID, so the GUIDs
    /// must stay unchanged.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute]
    [System.Runtime.InteropServices.GuidAttribute("F7898AF5-CAC4-4632-A2EC-DA06E5111AF2")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute]
    public interface INetFwMgr
    {

        INetFwPolicy LocalPolicy
        {
            [System.Runtime.InteropServices.DispId(1)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }

    }

    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("D46D2478-9AC9-4008-9DC7-5563CE5536CC")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    public interface INetFwPolicy
    {

        INetFwProfile CurrentProfile
        {
            [System.Runtime.InteropServices.DispId(1)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }

    }

    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("174A0DDA-E9F9-449D-993B-21AB667CA456")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    public interface INetFwProfile
    {

        /// <summary>
        /// DispId 2 must match the COM property.
        /// </summary>
        bool FirewallEnabled { [System.Runtime.InteropServices.DispId(2)] get; [System.Runtime.InteropServices.DispId(2)] [param: System.Runtime.InteropServices.In] set; }

    }
}
