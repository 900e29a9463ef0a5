/*
 * Opens a compiled help file through the native HtmlHelpW entry point of hhctrl.ocx, either at its
 * table of contents or at a numbered context topic. The path is the running executable's directory
 * joined with HelpFile, which falls back to a fixed .chm name unless CoreHelp or SetCoreHelp
 * supplies one. When the native call returns a zero window handle, DisplayErrorBox asks the help
 * control for its last error and shows it in a message alert. COM sees the class only through
 * IHtmlHelp, under a fixed GUID.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.IO;

namespace com.CyviVia.ManagementSuite.SLM.Console.View
{
	[ClassInterfaceAttribute(ClassInterfaceType.None), 
	Guid("6DBCC31A-61F4-46e3-AA16-487536DFDD89")]
	public class HtmlHelp : IHtmlHelp
	{
		#region private constants / structs

		/// <summary>
		/// Both imports bind the same native function; the second passes a struct by reference so
		/// the HH_GET_LAST_ERROR command can fill it.
		/// </summary>
		[DllImport("hhctrl.ocx", EntryPoint = "HtmlHelpW", CharSet=CharSet.Unicode, SetLastError = true)]
		private static extern IntPtr Win32HtmlHelp( 
			IntPtr handle, 
			[MarshalAs(UnmanagedType.LPWStr)] string file,
			uint command, 
			uint data);
		
		[DllImport("hhctrl.ocx", EntryPoint = "HtmlHelpW", CharSet=CharSet.Unicode, SetLastError = true)]
		private static extern IntPtr Win32HtmlHelp_GetLastError( 
			IntPtr handle, 
			[MarshalAs(UnmanagedType.LPWStr)] string file,
			uint command, 
			ref HtmlHelpError data);

		/// <summary>
		/// The field order must match the native error structure: a size field, an HRESULT, and a
		/// description marshalled from a BSTR.
		/// </summary>
		private struct HtmlHelpError
		{
			public int cbStruct;
			public int hresult;			
			[MarshalAs(UnmanagedType.BStr)] public string description;
		}

		/// <summary>
		/// These are command codes of the HTML Help API: show a topic by context number, show the
		/// contents, and fetch the last error.
		/// </summary>
		private const int HH_HELP_CONTEXT = 0x000F;
		private const int HH_DISPLAY_TOC = 0x0001;
		private const int HH_GET_LAST_ERROR = 0x0014;

		[DllImport("user32.dll")] private static extern IntPtr GetDesktopWindow ();

		[DllImport("kernel32", CharSet=CharSet.Auto)]
		static extern int GetLastError();

		#endregion
		
		#region private members

		private string _coreHelp = string.Empty;

		/// <summary>
		/// Path.GetDirectoryName returns the directory without a trailing separator, which is why
		/// file names appended to it must start with a backslash.
		/// </summary>
		private string _FullPathHelpFile = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);

		private string HelpFile
		{
			get
			{
				// An empty CoreHelp selects the default name. A supplied name is appended
				// unchanged, so it needs its own leading backslash to form a valid path.
				if(_coreHelp == string.Empty)
				{
					return @"\DALSALOR.chm";
				}
				else
				{
					return _coreHelp;
				}
			}
		}

		#endregion

		#region public Members...

		public string CoreHelp
		{
			get
			{
				return _coreHelp;
			}
			set
			{
				_coreHelp = value;
			}
		}
		
		public string FullPathHelpFile
		{
			get
			{
				// Example: with an empty CoreHelp, the executable's directory followed by the
				// default "\" file name gives the full .chm path.
				return this._FullPathHelpFile + this.HelpFile;
			}
		}

		#endregion

		#region constructor

		public HtmlHelp()
		{ }

		#endregion

		#region implementation of IHtmlHelp

		public void ShowTableOfContents()
		{
			this.ShowHelp();
		}

		public void ShowHelp()
		{
			// The desktop window is passed as owner. A zero return means the viewer did not open,
			// and only then is the error lookup made.
			if (IntPtr.Zero == Win32HtmlHelp(GetDesktopWindow(), this.FullPathHelpFile , HH_DISPLAY_TOC, 0))
			{
				DisplayErrorBox();
			}
		}

		public void SetCoreHelp(string helpFile)
		{
			this._coreHelp = helpFile;
		}


		public void ShowHelp(HelpIDs topicID)
		{
			// The enum value is cast to the context number that HH_HELP_CONTEXT looks up in the
			// file's topic map.
			if (IntPtr.Zero == Win32HtmlHelp(GetDesktopWindow(), this.FullPathHelpFile, HH_HELP_CONTEXT, (uint)topicID))
			{
				DisplayErrorBox();
			}
		}

		public void ExtShowHelp(uint topicID)
		{
			// Same as ShowHelp(HelpIDs), but takes a raw context number for callers outside the
			// HelpIDs enum.
			if (IntPtr.Zero == Win32HtmlHelp(GetDesktopWindow(), this.FullPathHelpFile, HH_HELP_CONTEXT, (uint)topicID))
			{
				DisplayErrorBox();
			}
		}
		#endregion

		#region private methods

		private void DisplayErrorBox()
		{
			HtmlHelpError htmlHelpError = new HtmlHelpError();
			htmlHelpError.cbStruct = Marshal.SizeOf(typeof(HtmlHelpError));

			// If the error query itself fails, the struct keeps its zeroed hresult, so only this
			// generic alert appears.
			if (IntPtr.Zero == Win32HtmlHelp_GetLastError(IntPtr.Zero, this.FullPathHelpFile,
				HH_GET_LAST_ERROR, ref htmlHelpError))
			{
				Message_Alert.Show(Properties.Resources.HelpSeriousError);
			}
			// Only a negative HRESULT marks a failure, and only then is the control's own
			// description shown.
			if (htmlHelpError.hresult < 0)
			{
				Message_Alert.Show(htmlHelpError.description);
			}
		}

		#endregion
	}
}
