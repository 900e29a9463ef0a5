namespace DIRMANLib {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The component's coclass interface: the host's calls through _DDirMan and its events
    /// through _DDirManEvents_Event; creating it creates DirManClass.
    /// </summary>
    [ComImport]
    [Guid("981827F9-11C3-11D5-8B84-00C04F6BA4E9")]
    [CoClass(typeof(DirManClass))]
    public interface DirMan : _DDirMan, _DDirManEvents_Event {
    }

    /// <summary>
    /// The component's events as .NET subscriptions: each add_/remove_ pair is served by
    /// _DDirManEvents_EventProvider, which advises a sink on the component's connection point.
    /// </summary>
    [ComEventInterface(typeof(_DDirManEvents), typeof(_DDirManEvents_EventProvider))]
    [ComVisible(false)]
    public interface _DDirManEvents_Event {
        void add_CreateWindow(_DDirManEvents_CreateWindowEventHandler handler);
        void remove_CreateWindow(_DDirManEvents_CreateWindowEventHandler handler);
        void add_Status(_DDirManEvents_StatusEventHandler handler);
        void remove_Status(_DDirManEvents_StatusEventHandler handler);
        void add_GetClassInterface(_DDirManEvents_GetClassInterfaceEventHandler handler);
        void remove_GetClassInterface(_DDirManEvents_GetClassInterfaceEventHandler handler);
        void add_GetDatabasePointer(_DDirManEvents_GetDatabasePointerEventHandler handler);
        void remove_GetDatabasePointer(_DDirManEvents_GetDatabasePointerEventHandler handler);
        void add_GetNetmapBrowserObject(_DDirManEvents_GetNetmapBrowserObjectEventHandler handler);
        void remove_GetNetmapBrowserObject(_DDirManEvents_GetNetmapBrowserObjectEventHandler handler);
        void add_RequestActivation(_DDirManEvents_RequestActivationEventHandler handler);
        void remove_RequestActivation(_DDirManEvents_RequestActivationEventHandler handler);
        void add_NoLogStatus(_DDirManEvents_NoLogStatusEventHandler handler);
        void remove_NoLogStatus(_DDirManEvents_NoLogStatusEventHandler handler);
        void add_ShowAPMPlug(_DDirManEvents_ShowAPMPlugEventHandler handler);
        void remove_ShowAPMPlug(_DDirManEvents_ShowAPMPlugEventHandler handler);
    }

    /// <summary>
    /// The event subscriptions of the component class; the runtime serves them through the
    /// event provider named on _DDirManEvents_Event.
    /// </summary>
    public partial class DirManClass {
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_CreateWindow(_DDirManEvents_CreateWindowEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_CreateWindow(_DDirManEvents_CreateWindowEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_Status(_DDirManEvents_StatusEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_Status(_DDirManEvents_StatusEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_GetClassInterface(_DDirManEvents_GetClassInterfaceEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_GetClassInterface(_DDirManEvents_GetClassInterfaceEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_GetDatabasePointer(_DDirManEvents_GetDatabasePointerEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_GetDatabasePointer(_DDirManEvents_GetDatabasePointerEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_GetNetmapBrowserObject(_DDirManEvents_GetNetmapBrowserObjectEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_GetNetmapBrowserObject(_DDirManEvents_GetNetmapBrowserObjectEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_RequestActivation(_DDirManEvents_RequestActivationEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_RequestActivation(_DDirManEvents_RequestActivationEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_NoLogStatus(_DDirManEvents_NoLogStatusEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_NoLogStatus(_DDirManEvents_NoLogStatusEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_ShowAPMPlug(_DDirManEvents_ShowAPMPlugEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_ShowAPMPlug(_DDirManEvents_ShowAPMPlugEventHandler handler);
    }
}
