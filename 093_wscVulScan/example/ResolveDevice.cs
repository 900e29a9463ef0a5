// Example caller of wscVulScan, doing the vulnerability-scan web service's part for one scanning device:
// read the duplicate rules, resolve the device to its COMPUTER row (updating it) and list its patches.
// Usage: mono ResolveDevice.exe <device id> <device name> <host name> <ip address> <mac address>
using System;
using CyviVia.ManagementSuite.WSVulnerabilityCore;

static class ResolveDevice
{
	static int Main(string[] args)
	{
		if (args.Length < 5)
		{
			Console.Error.WriteLine("usage: ResolveDevice <device id> <device name> <host name> <ip address> <mac address>");
			return 2;
		}
		ComputerManager.ReadDupSwitchesFromReg();
		DeviceIDDataEx did = new DeviceIDDataEx { deviceID = args[0], deviceName = args[1], hostname = args[2], ipAddress = args[3], macAddress = args[4] };
		int idn = ComputerManager.ResolveDeviceID(did);
		Console.WriteLine("Computer_Idn: {0}", idn);
		if (idn > 0)
		{
			Console.WriteLine("Patches: {0}", ComputerManager.GetAllPatches(idn, "").Count);
			Console.WriteLine("Compliant: {0}", ComputerManager.IsCompliant(idn));
		}
		return idn > 0 ? 0 : 1;
	}
}
