/*
 * Holds a numbered command for one device: a platform code, a command number and its argument
 * strings, with no checks.
 */
namespace Selmelin.CommandClassLibrary
{
    public class DemandCommand_2
    {
        public int PlatformType { get; set; }
        public string DeviceId { get; set; }
        public int CommandId { get; set; }
        public string[] Args { get; set; }

        public DemandCommand_2()
        { }

        public DemandCommand_2(int platformtype, string deviceid,int commandid,string[] args)
        {
            this.PlatformType = platformtype;
            this.DeviceId = deviceid;
            this.CommandId = commandid;
            // Stores the caller's array reference, so later changes to that array show through
            // Args.
            this.Args = args;
        }

    }
}
