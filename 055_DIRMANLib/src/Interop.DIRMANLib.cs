/*
 * Bridges a COM directory-management component to .NET in both directions. DirManClass and the
 * _DDirMan dispatch interface carry the host's calls into the component by dispatch ID.
 * _DDirManEvents, the sink helper and the event provider carry the component's callbacks back out
 * to .NET delegates. Subscribing a handler makes the provider look up the component's connection
 * point for _DDirManEvents once, wrap the handler in a new sink helper and Advise that helper,
 * keeping its cookie. When the component raises an event every advised helper is called, and each
 * forwards only the event whose delegate it holds. Unsubscribing Unadvises the first matching
 * helper and releases the connection point once no helpers remain.
 */
namespace DIRMANLib {
    using System.Runtime.InteropServices;

    /// <summary>
    /// Receives the component's events for exactly one subscription. The provider fills only one
    /// delegate field per helper, so every event reaches every helper and each passes on just its
    /// own. ClassInterfaceType.None means COM sees this class only through _DDirManEvents.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public sealed class _DDirManEvents_SinkHelper : _DDirManEvents
    {
        /// <summary>
        /// Public so the provider can assign it right after creating the helper; a null field means
        /// this helper ignores CreateWindow.
        /// </summary>
        public _DDirManEvents_CreateWindowEventHandler m_CreateWindowDelegate = null;
        public _DDirManEvents_StatusEventHandler m_StatusDelegate = null;
        public _DDirManEvents_GetClassInterfaceEventHandler m_GetClassInterfaceDelegate = null;
        public _DDirManEvents_GetDatabasePointerEventHandler m_GetDatabasePointerDelegate = null;
        public _DDirManEvents_GetNetmapBrowserObjectEventHandler m_GetNetmapBrowserObjectDelegate = null;
        public _DDirManEvents_RequestActivationEventHandler m_RequestActivationDelegate = null;
        public _DDirManEvents_NoLogStatusEventHandler m_NoLogStatusDelegate = null;
        public _DDirManEvents_ShowAPMPlugEventHandler m_ShowAPMPlugDelegate = null;
        /// <summary>
        /// Connection cookie written by Advise; the remove_ methods hand it back to Unadvise to cut
        /// exactly this helper's connection.
        /// </summary>
        public int m_dwCookie = 0;

        /// <summary>
        /// Internal, so helpers can only be created inside this assembly, as the provider's add_
        /// methods do.
        /// </summary>
        internal _DDirManEvents_SinkHelper()
        {
        }

        public void CreateWindow(int ClsID, string Caption, int lParam)
        {
            // Arguments pass through unchanged; with no delegate set the call returns at once, the
            // normal case for helpers made for other events.
            if (null != m_CreateWindowDelegate) m_CreateWindowDelegate(ClsID, Caption, lParam);
        }

        public void Status(string StatusText)
        {
            // Ignored unless this helper was created by add_Status.
            if (null != m_StatusDelegate) m_StatusDelegate(StatusText);
        }

        public void GetClassInterface(ref int lpClassID, object lpIUnknown, int lShow)
        {
            // lpClassID is by reference, so a value the handler assigns goes back to the component
            // when the call returns.
            if (null != m_GetClassInterfaceDelegate) m_GetClassInterfaceDelegate(ref lpClassID, lpIUnknown, lShow);
        }

        public void GetDatabasePointer(ref int dbptr)
        {
            // The handler fills dbptr; without a delegate the value goes back to the component
            // exactly as it came in.
            if (null != m_GetDatabasePointerDelegate) m_GetDatabasePointerDelegate(ref dbptr);
        }

        public void GetNetmapBrowserObject(ref object pBrowser)
        {
            // The handler may replace pBrowser with an object, which is marshalled back to the
            // component as an IUnknown.
            if (null != m_GetNetmapBrowserObjectDelegate) m_GetNetmapBrowserObjectDelegate(ref pBrowser);
        }

        public void RequestActivation(int lReserved)
        {
            // lReserved is passed through without being read here.
            if (null != m_RequestActivationDelegate) m_RequestActivationDelegate(lReserved);
        }

        public void NoLogStatus(string lpszStatus)
        {
            // Same forwarding as Status but through its own delegate, so a Status handler never
            // sees these texts.
            if (null != m_NoLogStatusDelegate) m_NoLogStatusDelegate(lpszStatus);
        }

        public void ShowAPMPlug()
        {
            // No arguments to forward; the handler only learns that the event fired.
            if (null != m_ShowAPMPlugDelegate) m_ShowAPMPlugDelegate();
        }
    }
}
namespace DIRMANLib {
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    using System.Collections;
    using System.Reflection;

    /// <summary>
    ///EventProvider _DDirManEvents_EventProvider for COM events.
    ///</summary>
    internal sealed partial class _DDirManEvents_EventProvider : _DDirManEvents_Event, IDisposable
    {
        /// <summary>
        /// The component cast to its connection-point container in the constructor and kept for the
        /// provider's whole life, so Init can look the connection point up again after a release.
        /// </summary>
        private IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// One sink helper per add_ call, shared by all eight events. It is null before the first
        /// subscription and after the last one is removed, which the remove_ methods treat as
        /// nothing subscribed.
        /// </summary>
        private ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// Null means either not looked up yet or already released; every add_ calls Init when it
        /// sees null.
        /// </summary>
        private IConnectionPoint m_ConnectionPoint;

        /// <summary>
        /// Runs lazily on the first subscription, and again after the last unsubscription has torn
        /// everything down.
        /// </summary>
        private void Init()
        {
            IConnectionPoint tmpConnectionPoint = null;
            // Same GUID as the Guid attribute on _DDirManEvents, so the lookup asks for the event
            // interface's connection point.
            Guid CLSID_DDirManEvents = new Guid("{981827FA-11C3-11D5-8B84-00C04F6BA4E9}");
            // A failing lookup throws out of Init, leaving m_ConnectionPoint null so the next add_
            // tries again.
            m_ConnectionPointContainer.FindConnectionPoint(ref CLSID_DDirManEvents, out tmpConnectionPoint);
            m_ConnectionPoint = (IConnectionPoint)tmpConnectionPoint;
            // A fresh list each time, because the teardown in remove_ sets it to null.
            m_aEventSinkHelpers = new System.Collections.ArrayList();
        }

        /// <summary>
        /// Each call advises a separate helper, so adding the same handler twice gives two
        /// connections. The handler then runs twice per event until it is removed twice.
        /// </summary>
        public void add_CreateWindow(_DDirManEvents_CreateWindowEventHandler handler)
        {
            // Locking on the provider serializes every add_ and remove_, so Init, the list and the
            // connection point always change together.
            lock (this)
            {
                if (null == m_ConnectionPoint) Init();
 
                _DDirManEvents_SinkHelper sinkHelper = new _DDirManEvents_SinkHelper();
                // Advise writes the cookie straight into the helper. If it throws, the helper
                // never reaches the list, so no entry is left that was never advised.
                m_ConnectionPoint.Advise(sinkHelper, out sinkHelper.m_dwCookie);
                // Set before the helper enters the list that remove_ searches, so a listed helper
                // always carries its handler.
                sinkHelper.m_CreateWindowDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }

        /// <summary>
        /// Removes only the first helper whose CreateWindow delegate equals the handler. Delegate
        /// equality compares target and method, so a separately created but equal delegate still
        /// matches; an unknown handler is ignored without error.
        /// </summary>
        public void remove_CreateWindow(_DDirManEvents_CreateWindowEventHandler handler)
        {
            lock (this)
            {
                // A null list means nothing is subscribed, so there is nothing to unadvise.
                if (null == m_aEventSinkHelpers) return;

                // Count taken before removal, so 1 means the helper about to go is the last one of
                // any event.
                int iLast = m_aEventSinkHelpers.Count;
                for (int i = 0; i < iLast; i++)
                {
                    _DDirManEvents_SinkHelper sinkHelper = (_DDirManEvents_SinkHelper)m_aEventSinkHelpers[i];
                    if (null != sinkHelper.m_CreateWindowDelegate && sinkHelper.m_CreateWindowDelegate.Equals(handler))
                    {
                        // Dropped from the list before Unadvise, and the loop breaks right after,
                        // so the indices shifted by RemoveAt are never visited.
                        m_aEventSinkHelpers.RemoveAt(i);
                        m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        // Example: with CreateWindow and Status each subscribed, iLast is 2 and
                        // the connection point stays. Removing the remaining one later sees iLast
                        // 1 and tears down.
                        if (1 >= iLast)
                        {
                            // Releases the runtime's reference to the connection point; nulling
                            // both fields then makes the next add_ run Init afresh.
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
                return;
            }
        }

        /// <summary>
        /// Same pattern as add_CreateWindow, with the handler stored in m_StatusDelegate.
        /// </summary>
        public void add_Status(_DDirManEvents_StatusEventHandler handler)
        {
            lock (this)
            {
                if (null == m_ConnectionPoint) Init();
 
                _DDirManEvents_SinkHelper sinkHelper = new _DDirManEvents_SinkHelper();
                m_ConnectionPoint.Advise(sinkHelper, out sinkHelper.m_dwCookie);
                sinkHelper.m_StatusDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }

        /// <summary>
        /// Matches only on m_StatusDelegate, so a handler subscribed to another event with the same
        /// delegate is left alone.
        /// </summary>
        public void remove_Status(_DDirManEvents_StatusEventHandler handler)
        {
            lock (this)
            {
                if (null == m_aEventSinkHelpers) return;

                int iLast = m_aEventSinkHelpers.Count;
                for (int i = 0; i < iLast; i++)
                {
                    _DDirManEvents_SinkHelper sinkHelper = (_DDirManEvents_SinkHelper)m_aEventSinkHelpers[i];
                    if (null != sinkHelper.m_StatusDelegate && sinkHelper.m_StatusDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(i);
                        m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        if (1 >= iLast)
                        {
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
                return;
            }
        }

        /// <summary>
        /// Same pattern, storing the handler in m_GetClassInterfaceDelegate.
        /// </summary>
        public void add_GetClassInterface(_DDirManEvents_GetClassInterfaceEventHandler handler)
        {
            lock (this)
            {
                if (null == m_ConnectionPoint) Init();
 
                _DDirManEvents_SinkHelper sinkHelper = new _DDirManEvents_SinkHelper();
                m_ConnectionPoint.Advise(sinkHelper, out sinkHelper.m_dwCookie);
                sinkHelper.m_GetClassInterfaceDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }

        /// <summary>
        /// Same search and teardown as remove_CreateWindow, keyed on m_GetClassInterfaceDelegate.
        /// </summary>
        public void remove_GetClassInterface(_DDirManEvents_GetClassInterfaceEventHandler handler)
        {
            lock (this)
            {
                if (null == m_aEventSinkHelpers) return;

                int iLast = m_aEventSinkHelpers.Count;
                for (int i = 0; i < iLast; i++)
                {
                    _DDirManEvents_SinkHelper sinkHelper = (_DDirManEvents_SinkHelper)m_aEventSinkHelpers[i];
                    if (null != sinkHelper.m_GetClassInterfaceDelegate && sinkHelper.m_GetClassInterfaceDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(i);
                        m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        if (1 >= iLast)
                        {
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
                return;
            }
        }

        /// <summary>
        /// Same pattern, storing the handler in m_GetDatabasePointerDelegate. With two such
        /// handlers both run, and the component receives whatever the last one wrote to dbptr.
        /// </summary>
        public void add_GetDatabasePointer(_DDirManEvents_GetDatabasePointerEventHandler handler)
        {
            lock (this)
            {
                if (null == m_ConnectionPoint) Init();
 
                _DDirManEvents_SinkHelper sinkHelper = new _DDirManEvents_SinkHelper();
                m_ConnectionPoint.Advise(sinkHelper, out sinkHelper.m_dwCookie);
                sinkHelper.m_GetDatabasePointerDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }

        /// <summary>
        /// Same search and teardown, keyed on m_GetDatabasePointerDelegate.
        /// </summary>
        public void remove_GetDatabasePointer(_DDirManEvents_GetDatabasePointerEventHandler handler)
        {
            lock (this)
            {
                if (null == m_aEventSinkHelpers) return;

                int iLast = m_aEventSinkHelpers.Count;
                for (int i = 0; i < iLast; i++)
                {
                    _DDirManEvents_SinkHelper sinkHelper = (_DDirManEvents_SinkHelper)m_aEventSinkHelpers[i];
                    if (null != sinkHelper.m_GetDatabasePointerDelegate && sinkHelper.m_GetDatabasePointerDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(i);
                        m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        if (1 >= iLast)
                        {
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
                return;
            }
        }

        /// <summary>
        /// Same pattern, storing the handler in m_GetNetmapBrowserObjectDelegate.
        /// </summary>
        public void add_GetNetmapBrowserObject(_DDirManEvents_GetNetmapBrowserObjectEventHandler handler)
        {
            lock (this)
            {
                if (null == m_ConnectionPoint) Init();
 
                _DDirManEvents_SinkHelper sinkHelper = new _DDirManEvents_SinkHelper();
                m_ConnectionPoint.Advise(sinkHelper, out sinkHelper.m_dwCookie);
                sinkHelper.m_GetNetmapBrowserObjectDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }

        /// <summary>
        /// Same search and teardown, keyed on m_GetNetmapBrowserObjectDelegate.
        /// </summary>
        public void remove_GetNetmapBrowserObject(_DDirManEvents_GetNetmapBrowserObjectEventHandler handler)
        {
            lock (this)
            {
                if (null == m_aEventSinkHelpers) return;

                int iLast = m_aEventSinkHelpers.Count;
                for (int i = 0; i < iLast; i++)
                {
                    _DDirManEvents_SinkHelper sinkHelper = (_DDirManEvents_SinkHelper)m_aEventSinkHelpers[i];
                    if (null != sinkHelper.m_GetNetmapBrowserObjectDelegate && sinkHelper.m_GetNetmapBrowserObjectDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(i);
                        m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        if (1 >= iLast)
                        {
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
                return;
            }
        }

        /// <summary>
        /// Same pattern, storing the handler in m_RequestActivationDelegate.
        /// </summary>
        public void add_RequestActivation(_DDirManEvents_RequestActivationEventHandler handler)
        {
            lock (this)
            {
                if (null == m_ConnectionPoint) Init();
 
                _DDirManEvents_SinkHelper sinkHelper = new _DDirManEvents_SinkHelper();
                m_ConnectionPoint.Advise(sinkHelper, out sinkHelper.m_dwCookie);
                sinkHelper.m_RequestActivationDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }

        /// <summary>
        /// Same search and teardown, keyed on m_RequestActivationDelegate.
        /// </summary>
        public void remove_RequestActivation(_DDirManEvents_RequestActivationEventHandler handler)
        {
            lock (this)
            {
                if (null == m_aEventSinkHelpers) return;

                int iLast = m_aEventSinkHelpers.Count;
                for (int i = 0; i < iLast; i++)
                {
                    _DDirManEvents_SinkHelper sinkHelper = (_DDirManEvents_SinkHelper)m_aEventSinkHelpers[i];
                    if (null != sinkHelper.m_RequestActivationDelegate && sinkHelper.m_RequestActivationDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(i);
                        m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        if (1 >= iLast)
                        {
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
                return;
            }
        }

        /// <summary>
        /// Same pattern, storing the handler in m_NoLogStatusDelegate.
        /// </summary>
        public void add_NoLogStatus(_DDirManEvents_NoLogStatusEventHandler handler)
        {
            lock (this)
            {
                if (null == m_ConnectionPoint) Init();
 
                _DDirManEvents_SinkHelper sinkHelper = new _DDirManEvents_SinkHelper();
                m_ConnectionPoint.Advise(sinkHelper, out sinkHelper.m_dwCookie);
                sinkHelper.m_NoLogStatusDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }

        /// <summary>
        /// Same search and teardown, keyed on m_NoLogStatusDelegate.
        /// </summary>
        public void remove_NoLogStatus(_DDirManEvents_NoLogStatusEventHandler handler)
        {
            lock (this)
            {
                if (null == m_aEventSinkHelpers) return;

                int iLast = m_aEventSinkHelpers.Count;
                for (int i = 0; i < iLast; i++)
                {
                    _DDirManEvents_SinkHelper sinkHelper = (_DDirManEvents_SinkHelper)m_aEventSinkHelpers[i];
                    if (null != sinkHelper.m_NoLogStatusDelegate && sinkHelper.m_NoLogStatusDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(i);
                        m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        if (1 >= iLast)
                        {
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
                return;
            }
        }

        /// <summary>
        /// Same pattern, storing the handler in m_ShowAPMPlugDelegate.
        /// </summary>
        public void add_ShowAPMPlug(_DDirManEvents_ShowAPMPlugEventHandler handler)
        {
            lock (this)
            {
                if (null == m_ConnectionPoint) Init();
 
                _DDirManEvents_SinkHelper sinkHelper = new _DDirManEvents_SinkHelper();
                m_ConnectionPoint.Advise(sinkHelper, out sinkHelper.m_dwCookie);
                sinkHelper.m_ShowAPMPlugDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }

        /// <summary>
        /// Same search and teardown, keyed on m_ShowAPMPlugDelegate; the teardown still depends on
        /// the count across all events.
        /// </summary>
        public void remove_ShowAPMPlug(_DDirManEvents_ShowAPMPlugEventHandler handler)
        {
            lock (this)
            {
                if (null == m_aEventSinkHelpers) return;

                int iLast = m_aEventSinkHelpers.Count;
                for (int i = 0; i < iLast; i++)
                {
                    _DDirManEvents_SinkHelper sinkHelper = (_DDirManEvents_SinkHelper)m_aEventSinkHelpers[i];
                    if (null != sinkHelper.m_ShowAPMPlugDelegate && sinkHelper.m_ShowAPMPlugDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(i);
                        m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        if (1 >= iLast)
                        {
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
                return;
            }
        }

        /// <summary>
        /// Takes the component object itself; no COM call happens here, and the lookup waits for
        /// the first add_.
        /// </summary>
        public _DDirManEvents_EventProvider(Object objectWithConnectionPoints)
        {
            // Throws InvalidCastException if the object does not implement
            // IConnectionPointContainer.
            m_ConnectionPointContainer = (IConnectionPointContainer)objectWithConnectionPoints;
        }

        public void Dispose()
        {
            // Calls the non-public Finalize method found by reflection, so the provider's cleanup
            // runs now rather than at collection.
            typeof(_DDirManEvents_EventProvider).GetMethod("Finalize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, null);
            // Keeps the collector from running that same cleanup a second time.
            GC.SuppressFinalize(this);
        }

    }
}
namespace DIRMANLib {
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Creatable COM class for the component. The runtime creates it from the Guid attribute and
    /// carries each extern method to the component. ComSourceInterfaces names _DDirManEvents as its
    /// outgoing event interface.
    /// </summary>
    [ComImport]
    [Guid("981827FB-11C3-11D5-8B84-00C04F6BA4E9")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FControl)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces("DIRMANLib._DDirManEvents\0\0")]
    public partial class DirManClass : _DDirMan, DirMan, _DDirManEvents_Event {
        /// <summary>
        /// These DispIds must match both _DDirMan and the component, because dispatch calls are
        /// resolved by ID, not by method name.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(1)]
        public virtual extern int GetSharedMenu();
    
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(2)]
        public virtual extern void OnUpdateCommandUI(int pCmdUI);
    
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(3)]
        public virtual extern void OnCommand(int nID);
    
        /// <summary>
        /// pMessage is a by-reference BSTR, so a string the component assigns comes back in the
        /// caller's variable.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(4)]
        public virtual extern void GetMessageString(int nID, [MarshalAs(UnmanagedType.BStr)] ref string pMessage);
    
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(5)]
        public virtual extern void OnInitialUpdate(int lParam);
    
        /// <summary>
        /// Takes no arguments, so the component must get any selection details some other way.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(6)]
        public virtual extern void OnNetmapSelChange();
    
        /// <summary>
        /// Four 32-bit unsigned values go in, and the component's int result is returned as is.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(7)]
        public virtual extern int AxPreTranslateMessage(uint hwnd, uint message, uint wParam, uint lParam);
    
        /// <summary>
        /// The name is used as the component exposes it; only DispId 8 ties it to the component's
        /// method.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(8)]
        public virtual extern void IsCyviViaAdmin(int isAdmin);
    
        /// <summary>
        /// Last of the nine dispatch IDs, matching DispId 9 on _DDirMan.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(9)]
        public virtual extern void EnableDirectoryAddDrop(uint bAllowAddDrop);
    }
}
namespace DIRMANLib {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Dispatch interface through which the host calls the component. With InterfaceIsIDispatch
    /// each call goes through IDispatch by its DispId, so renumbering or reusing an ID sends the
    /// call to a different method.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("981827F9-11C3-11D5-8B84-00C04F6BA4E9")]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDispatchable)]
    public interface _DDirMan {
        /// <summary>
        /// Signatures here must stay in step with DirManClass, which implements this interface.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(1)]
        int GetSharedMenu();
    
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(2)]
        void OnUpdateCommandUI(int pCmdUI);
    
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(3)]
        void OnCommand(int nID);
    
        /// <summary>
        /// Same by-reference BSTR as on DirManClass; the caller may pass an initial string, and the
        /// component may replace it.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(4)]
        void GetMessageString(int nID, [MarshalAs(UnmanagedType.BStr)] ref string pMessage);
    
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(5)]
        void OnInitialUpdate(int lParam);
    
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(6)]
        void OnNetmapSelChange();
    
        /// <summary>
        /// The int result reaches the caller unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(7)]
        int AxPreTranslateMessage(uint hwnd, uint message, uint wParam, uint lParam);
    
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(8)]
        void IsCyviViaAdmin(int isAdmin);

        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(9)]
        void EnableDirectoryAddDrop(uint bAllowAddDrop);
    }
}
namespace DIRMANLib {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Outgoing interface the component calls on each advised sink. Its Guid is the one Init passes
    /// to FindConnectionPoint, so changing either one breaks every subscription.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("981827FA-11C3-11D5-8B84-00C04F6BA4E9")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    public interface _DDirManEvents {
        /// <summary>
        /// The component picks the method by DispId, so these IDs must match the ones it calls even
        /// if the names change.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(1)]
        void CreateWindow(int ClsID, [MarshalAs(UnmanagedType.BStr)] string Caption, int lParam);
    
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(2)]
        void Status([MarshalAs(UnmanagedType.BStr)] string StatusText);
    
        /// <summary>
        /// lpIUnknown arrives as an IUnknown-marshalled object, while lpClassID is by reference and
        /// can be changed by the handler.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(3)]
        void GetClassInterface(ref int lpClassID, [MarshalAs(UnmanagedType.IUnknown)] object lpIUnknown, int lShow);
    
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(4)]
        void GetDatabasePointer(ref int dbptr);
    
        /// <summary>
        /// pBrowser travels both ways as an IUnknown, so the receiver can hand an object back.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(5)]
        void GetNetmapBrowserObject([MarshalAs(UnmanagedType.IUnknown)] ref object pBrowser);
    
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(6)]
        void RequestActivation(int lReserved);
    
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(7)]
        void NoLogStatus([MarshalAs(UnmanagedType.BStr)] string lpszStatus);
    
        /// <summary>
        /// Last event ID; the sink helper implements all eight, so a new one must be added here and
        /// there.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(8)]
        void ShowAPMPlug();
    }
}
namespace DIRMANLib {
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// One delegate per event, with the same parameters and marshalling as the matching
    /// _DDirManEvents method, because the sink helper passes its arguments straight through.
    /// ComVisible(false) keeps them out of what COM sees.
    /// </summary>
    [ComVisible(false)]
    public delegate void _DDirManEvents_CreateWindowEventHandler(
        int ClsID, 
        [MarshalAs(UnmanagedType.BStr)] string Caption, 
        int lParam);
    
    [ComVisible(false)]
    public delegate void _DDirManEvents_StatusEventHandler([MarshalAs(UnmanagedType.BStr)] string StatusText);
    
    /// <summary>
    /// Its ref parameter lets the handler write a value that flows back through the sink helper to
    /// the component.
    /// </summary>
    [ComVisible(false)]
    public delegate void _DDirManEvents_GetClassInterfaceEventHandler(
        ref int lpClassID, 
        [MarshalAs(UnmanagedType.IUnknown)] object lpIUnknown, 
        int lShow);
    
    [ComVisible(false)]
    public delegate void _DDirManEvents_GetDatabasePointerEventHandler(ref int dbptr);
    
    /// <summary>
    /// Must keep ref and IUnknown marshalling, or the object the handler supplies cannot reach the
    /// component.
    /// </summary>
    [ComVisible(false)]
    public delegate void _DDirManEvents_GetNetmapBrowserObjectEventHandler([MarshalAs(UnmanagedType.IUnknown)] ref object pBrowser);
    
    [ComVisible(false)]
    public delegate void _DDirManEvents_RequestActivationEventHandler(int lReserved);
    
    [ComVisible(false)]
    public delegate void _DDirManEvents_NoLogStatusEventHandler([MarshalAs(UnmanagedType.BStr)] string lpszStatus);
    
    /// <summary>
    /// No arguments: the event carries nothing beyond the fact that it fired.
    /// </summary>
    [ComVisible(false)]
    public delegate void _DDirManEvents_ShowAPMPlugEventHandler();
}
