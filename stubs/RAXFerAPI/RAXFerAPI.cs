/*
 * Stand-in for RAXFerAPI, the remote execution API of 013's LDRemoteManageAccount: it runs a program on the
 * agent at hostIP and hands back the program's output and the transfer's status (RAXferStatus). It hands on
 * to 023's RAXfer (and so to the raxfer.dll stand-in, stubs/RAXfer), which reaches this machine's agent only:
 * the program runs here; any other address answers IOError.
 */
using System.Net;
using CyviVia.Shared.RAXfer;

public class RAXFerAPI
{
	public IPAddress hostIP;

	/// <summary>timeout in milliseconds.</summary>
	public int remoteExecute(string command, string args, bool waitForFinish, int timeout, out string output)
	{
		int exitCode;
		RAXfer.Initialize();
		try
		{
			RAXfer.ExecuteTimeout = timeout / 1000;
			return RAXfer.RemoteExeucte(hostIP.ToString(), "", command, args, waitForFinish, out exitCode, out output);
		}
		finally
		{
			RAXfer.Terminate();
		}
	}
}
