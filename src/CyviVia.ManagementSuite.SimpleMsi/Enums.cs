using System;

namespace CyviVia.ManagementSuite.SimpleMsi
{
	/// <summary>The Windows family an installer entry applies to (the condition of its component or action).</summary>
	public enum OSType
	{
		All = 0,
		AllPlatforms = All,
		Independent = All,
		winAll = All,
		Windows = All,
		WinNT = 1,
		Nt = WinNT,
		Win9x = 2
	}

	/// <summary>
	/// When a program runs (install, first install, uninstall) and how (hidden, elevated in the system
	/// account, as the user). A value without a time runs at install.
	/// </summary>
	[Flags]
	public enum RunType
	{
		Initialize = 0x1,
		OnInstall = Initialize,
		Register = Initialize,
		Now = Initialize,
		New = 0x2,
		Remove = 0x4,
		OnUninstall = Remove,
		Both = Initialize | Remove,
		Hidden = 0x10,
		HIDDEN = Hidden,
		SIMPLEMSI_RUNSILENT = Hidden,
		SHOWN = 0x20,
		Elevated = 0x40,
		RunSystemAccount = Elevated,
		RunSystemAccountAtUser = 0x80,
		SIMPLEMSI_RUNUSECURRENT = RunSystemAccountAtUser,
		locally = 0x100
	}
}
