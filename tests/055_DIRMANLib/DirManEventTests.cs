using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.ComTypes;
using DIRMANLib;
using Xunit;

namespace Tests.DirManLib
{
    /// <summary>
    /// The component is the ActiveX stand-in of stubs/ConsoleActiveX; its events are also followed
    /// from subscription through the event provider to a connection point that records the sinks.
    /// </summary>
    public class DirManEventTests
    {
        private sealed class ConnectionPoint : IConnectionPointContainer, IConnectionPoint
        {
            public readonly List<Guid> Asked = new List<Guid>();
            public readonly Dictionary<int, _DDirManEvents_SinkHelper> Sinks = new Dictionary<int, _DDirManEvents_SinkHelper>();
            private int _cookie;

            public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP) { Asked.Add(riid); ppCP = this; }
            public void Advise(object pUnkSink, out int pdwCookie) { pdwCookie = ++_cookie; Sinks[pdwCookie] = (_DDirManEvents_SinkHelper)pUnkSink; }
            public void Unadvise(int dwCookie) { Sinks.Remove(dwCookie); }
            public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum) { throw new NotSupportedException(); }
            public void GetConnectionInterface(out Guid pIID) { throw new NotSupportedException(); }
            public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC) { ppCPC = this; }
            public void EnumConnections(out IEnumConnections ppEnum) { throw new NotSupportedException(); }
        }

        [Fact]
        public void TheCreatedComponentAsksForTheDatabaseAndReportsItsStatusOnItsFirstUpdate()
        {
            DirManClass dirMan = new DirManClass();
            Type providerType = typeof(DirManClass).Assembly.GetType("DIRMANLib._DDirManEvents_EventProvider");
            _DDirManEvents_Event events = (_DDirManEvents_Event)Activator.CreateInstance(providerType, new object[] { dirMan });
            List<string> raised = new List<string>();
            events.add_GetDatabasePointer((ref int db) => { raised.Add("database " + db); db = 42; });
            events.add_Status(s => raised.Add(s));

            dirMan.OnInitialUpdate(0);

            Assert.Equal(new[] { "database 0", "Directory manager ready" }, raised.ToArray());
            Assert.Equal(0, dirMan.GetSharedMenu());
        }

        [Fact]
        public void EachSubscriptionAdvisesASinkThatForwardsOnlyItsOwnEvent()
        {
            ConnectionPoint component = new ConnectionPoint();
            Type providerType = typeof(DirManClass).Assembly.GetType("DIRMANLib._DDirManEvents_EventProvider");
            _DDirManEvents_Event events = (_DDirManEvents_Event)Activator.CreateInstance(providerType, new object[] { component });
            List<string> statuses = new List<string>();
            _DDirManEvents_StatusEventHandler onStatus = s => statuses.Add(s);

            events.add_Status(onStatus);
            events.add_GetDatabasePointer((ref int db) => db = 42);
            int pointer = 0;
            foreach (_DDirManEvents_SinkHelper sink in component.Sinks.Values)
            {
                sink.Status("Ready");
                sink.GetDatabasePointer(ref pointer);
            }
            events.remove_Status(onStatus);
            foreach (_DDirManEvents_SinkHelper sink in component.Sinks.Values) sink.Status("Gone");

            Assert.Equal(new[] { "Ready" }, statuses.ToArray());
            Assert.Equal(42, pointer);
            Assert.Equal(new[] { typeof(_DDirManEvents).GUID }, component.Asked.ToArray());
            Assert.Equal(new[] { 2 }, new List<int>(component.Sinks.Keys).ToArray());
        }
    }
}
