using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using MasterEditor;
using MasterEditor.TreeViewObjects;
using Xunit;

namespace Tests.MasterEditorApp
{
    /// <summary>
    /// Each payload kind's tree node saving a new payload through its service on the web host,
    /// listing, loading, saving it again and deleting it, as the editor does when a section or
    /// payload is selected, saved or deleted.
    /// </summary>
    public class PayloadNodeTests
    {
        public static IEnumerable<object[]> Nodes()
        {
            foreach (string node in new[] { "iOs.AdvancedTreeViewNode", "iOs.CalDAVTreeViewNode", "iOs.CardDAVTreeViewNode",
                "iOs.EASTreeViewNode", "iOs.EmailTreeViewNode", "iOs.LDAPTreeViewNode", "iOs.MDMTreeViewNode", "iOs.PasscodeTreeViewNode",
                "iOs.ProvisioningProfileTreeViewNode", "iOs.RestrictionsTreeViewNode", "iOs.SCEPTreeViewNode", "iOs.SubscribedCalsTreeViewNode",
                "iOs.VPNTreeViewNode", "iOs.WebClipsTreeViewNode", "iOs.WifiTreeViewNode", "Android.AndroidPasscodeTreeViewNode",
                "Android.AndroidDeviceOptionsTreeViewNode" })
                yield return new object[] { node };
        }

        [Theory]
        [MemberData(nameof(Nodes))]
        public void Node_saves_lists_loads_and_deletes_its_payload(string node)
        {
            string[] r = EditorDomain.Run<string[]>(name =>
            {
                EditorDomain.Start();
                Type type = typeof(MasterEditorTreeViewNode).Assembly.GetType("MasterEditor.TreeViewObjects." + name, true);
                Func<MasterEditorTreeViewNode> create = () => (MasterEditorTreeViewNode)Activator.CreateInstance(type);
                MasterEditorTreeViewNode created = create();
                object sent = ((TreeViewNodeContext)created.Tag).Payload;
                object updated = null, loaded = null;
                Dictionary<string, string> list = null, after = null;

                created.NodeUpdated += (s, e) => updated = e.Error ?? (object)e.Result;
                created.UpdateNode();
                EditorDomain.Pump(() => updated != null);

                MasterEditorTreeViewNode section = create();
                section.NodeListGathered += (s, e) => list = e.Result;
                section.GetNodeList();
                EditorDomain.Pump(() => list != null);

                MasterEditorTreeViewNode listed = create();
                listed.Name = created.Name;
                listed.NodePopoulated += (s, e) => loaded = e.Error ?? e.Result;
                listed.PopulateNode();
                EditorDomain.Pump(() => loaded != null);

                // Saved again as the editor saves a stored payload once it is loaded: an edit.
                object edited = null;
                ((TreeViewNodeContext)listed.Tag).Payload = loaded;
                listed.NodeUpdated += (s, e) => edited = e.Error ?? (object)e.Result;
                listed.UpdateNode();
                EditorDomain.Pump(() => edited != null);

                object removed = null;
                listed.NodeRemoved += (s, e) => removed = e.Error ?? (object)e.Result;
                listed.RemoveNode();
                EditorDomain.Pump(() => removed != null);
                MasterEditorTreeViewNode sectionAgain = create();
                sectionAgain.NodeListGathered += (s, e) => after = e.Result;
                sectionAgain.GetNodeList();
                EditorDomain.Pump(() => after != null);

                return new[] { updated.ToString(), list.ContainsKey(created.Name) ? list[created.Name] : "(not listed)",
                    Xml(sent), loaded is Exception ? loaded.ToString() : Xml(loaded), edited.ToString(), removed.ToString(), after.ContainsKey(created.Name).ToString() };
            }, node);

            Assert.Equal("1", r[0]);
            Assert.StartsWith("New ", r[1]);
            Assert.Equal(r[2], r[3]);
            Assert.Equal("1", r[4]);
            Assert.Equal("1", r[5]);
            Assert.Equal("False", r[6]);
        }

        /// <summary>
        /// Two nodes of a kind share their service's client: saved, loaded and deleted one right
        /// after the other, the first reply arriving before the second request is answered, each
        /// gets its own reply.
        /// </summary>
        [Theory]
        [MemberData(nameof(Nodes))]
        public void Nodes_sharing_a_client_each_get_their_own_reply(string node)
        {
            string[] r = EditorDomain.Run<string[]>(name =>
            {
                EditorDomain.Start();
                Type type = typeof(MasterEditorTreeViewNode).Assembly.GetType("MasterEditor.TreeViewObjects." + name, true);
                Func<MasterEditorTreeViewNode> create = () => (MasterEditorTreeViewNode)Activator.CreateInstance(type);
                MasterEditorTreeViewNode first = create(), second = create();
                object[] saved = new object[2], loaded = new object[2], removed = new object[2];

                first.NodeUpdated += (s, e) => saved[0] = e.Error ?? (object)e.Result;
                second.NodeUpdated += (s, e) => saved[1] = e.Error ?? (object)e.Result;
                EditorDomain.Answered(first.UpdateNode);
                second.UpdateNode();
                EditorDomain.Pump(() => saved[0] != null && saved[1] != null);

                MasterEditorTreeViewNode a = create(), b = create();
                a.Name = first.Name;
                b.Name = second.Name;
                a.NodePopoulated += (s, e) => loaded[0] = e.Error ?? e.Result;
                b.NodePopoulated += (s, e) => loaded[1] = e.Error ?? e.Result;
                EditorDomain.Answered(a.PopulateNode);
                b.PopulateNode();
                EditorDomain.Pump(() => loaded[0] != null && loaded[1] != null);

                a.NodeRemoved += (s, e) => removed[0] = e.Error ?? (object)e.Result;
                b.NodeRemoved += (s, e) => removed[1] = e.Error ?? (object)e.Result;
                EditorDomain.Answered(a.RemoveNode);
                b.RemoveNode();
                EditorDomain.Pump(() => removed[0] != null && removed[1] != null);

                Func<object, string> uuid = p => p is Exception ? p.ToString() : (string)p.GetType().GetProperty("PayloadUUID").GetValue(p, null);
                return new[] { first.Name, second.Name, uuid(loaded[0]), uuid(loaded[1]), saved[0] + " " + saved[1] + " " + removed[0] + " " + removed[1] };
            }, node);

            Assert.Equal(r[0], r[2]);
            Assert.Equal(r[1], r[3]);
            Assert.Equal("1 1 1 1", r[4]);
        }

        /// <summary>The payload as it goes over the wire, without the identifier the service assigns.</summary>
        static string Xml(object payload)
        {
            payload.GetType().GetProperty("PayloadIdentifier").SetValue(payload, null, null);
            var stream = new MemoryStream();
            new DataContractSerializer(payload.GetType()).WriteObject(stream, payload);
            return System.Text.Encoding.UTF8.GetString(stream.ToArray());
        }
    }
}
