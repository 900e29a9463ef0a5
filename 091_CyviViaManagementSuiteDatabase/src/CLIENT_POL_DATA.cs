/*
 * Declares CLIENT_POL_DATA, the record that IAPMDBAPI's FindFirstPolicyFor and FindNextPolicyFor
 * methods return. Its name, info and command-line strings are marshaled as BSTRs.
 */
using System.Runtime.InteropServices;

namespace CyviVia.ManagementSuite.Database
{

    [ComVisible(true)]
    public struct CLIENT_POL_DATA
    {
        /* APM policy codes (APMAPI_FREQUENCY and APMAPI_POLICY_TYPE enumerations) */
        public int poltype;
        public int polfrequency;

        public int polinterval;

        public int apmTgPoliciesIdn;

        public int apmPolicyCfgIdn;
        [MarshalAs(UnmanagedType.BStr)]
        public string polCfgName;

        [MarshalAs(UnmanagedType.BStr)]
        public string polCfgInfo;

        [MarshalAs(UnmanagedType.BStr)]
        public string cmdLineData;
    }
}
