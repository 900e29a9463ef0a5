/*
 * What one NetBIOS lookup is given: the target address and the wait of each receive in
 * microseconds. A struct, so that CNetBIOSUtils fills the fields of its own copy in place.
 */
namespace IPUtil
{
    public struct NetBIOSParameter
    {
        public string target;
        public int nWaitTimeOut;
    }
}
