using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using DIRMANLib;

namespace ConsoleActiveX
{
    /// <summary>
    /// The directory manager ActiveX behind 055's DirManClass (which creates it, see 055's
    /// DirManStandIn.cs): its calls through _DDirMan, and its events raised on the sinks advised at
    /// its connection point for _DDirManEvents. When the host first updates it, it asks the host for
    /// the database (GetDatabasePointer) and reports its status; when the network map selection
    /// changes, it asks for the map's browser object. It shows no window and has no menu of its own.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class DirManControl : _DDirMan, IConnectionPointContainer, IConnectionPoint
    {
        private readonly Dictionary<int, _DDirManEvents> _sinks = new Dictionary<int, _DDirManEvents>();
        private int _cookie;

        /// <summary>The database the host handed over at the first update.</summary>
        public int DatabasePointer { get; private set; }

        /// <summary>The network map browser object the host gave for the last selection.</summary>
        public object NetmapBrowser { get; private set; }

        public bool IsAdministrator { get; private set; }

        public bool AllowsAddDrop { get; private set; }

        public int GetSharedMenu() { return 0; }

        public void OnUpdateCommandUI(int pCmdUI) { }

        public void OnCommand(int nID) { }

        /// <summary>It has no messages of its own: the host's text stays.</summary>
        public void GetMessageString(int nID, ref string pMessage) { }

        public void OnInitialUpdate(int lParam)
        {
            int database = 0;
            foreach (_DDirManEvents sink in Sinks()) sink.GetDatabasePointer(ref database);
            DatabasePointer = database;
            foreach (_DDirManEvents sink in Sinks()) sink.Status("Directory manager ready");
        }

        public void OnNetmapSelChange()
        {
            object browser = null;
            foreach (_DDirManEvents sink in Sinks()) sink.GetNetmapBrowserObject(ref browser);
            NetmapBrowser = browser;
        }

        /// <summary>It consumes no message.</summary>
        public int AxPreTranslateMessage(uint hwnd, uint message, uint wParam, uint lParam) { return 0; }

        public void IsCyviViaAdmin(int isAdmin) { IsAdministrator = isAdmin != 0; }

        public void EnableDirectoryAddDrop(uint bAllowAddDrop) { AllowsAddDrop = bAllowAddDrop != 0; }

        private List<_DDirManEvents> Sinks()
        {
            return new List<_DDirManEvents>(_sinks.Values);
        }

        public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
        {
            if (riid != typeof(_DDirManEvents).GUID) throw new COMException("No connection point for " + riid, unchecked((int)0x80040200));
            ppCP = this;
        }

        public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum) { throw new NotImplementedException(); }

        public void GetConnectionInterface(out Guid pIID) { pIID = typeof(_DDirManEvents).GUID; }

        public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC) { ppCPC = this; }

        public void Advise(object pUnkSink, out int pdwCookie)
        {
            pdwCookie = ++_cookie;
            _sinks[pdwCookie] = (_DDirManEvents)pUnkSink;
        }

        public void Unadvise(int dwCookie) { _sinks.Remove(dwCookie); }

        public void EnumConnections(out IEnumConnections ppEnum) { throw new NotImplementedException(); }
    }
}
