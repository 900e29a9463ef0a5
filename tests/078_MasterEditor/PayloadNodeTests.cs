using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Windows;
using MasterEditor;
using MasterEditor.CredentialsService;
using MasterEditor.TreeViewObjects;
using MasterEditor.TreeViewObjects.iOs;
using Xunit;

namespace Tests.MasterEditorApp
{
    /// <summary>
    /// Each payload kind's tree node saving a new payload through its service on the web host,
    /// listing, loading and deleting it, as the editor does when a section or payload is selected,
    /// saved or deleted.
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

                object removed = null;
                listed.NodeRemoved += (s, e) => removed = e.Error ?? (object)e.Result;
                listed.RemoveNode();
                EditorDomain.Pump(() => removed != null);
                MasterEditorTreeViewNode sectionAgain = create();
                sectionAgain.NodeListGathered += (s, e) => after = e.Result;
                sectionAgain.GetNodeList();
                EditorDomain.Pump(() => after != null);

                return new[] { updated.ToString(), list.ContainsKey(created.Name) ? list[created.Name] : "(not listed)",
                    Xml(sent), loaded is Exception ? loaded.ToString() : Xml(loaded), removed.ToString(), after.ContainsKey(created.Name).ToString() };
            }, node);

            Assert.Equal("1", r[0]);
            Assert.StartsWith("New ", r[1]);
            Assert.Equal(r[2], r[3]);
            Assert.Equal("1", r[4]);
            Assert.Equal("False", r[5]);
        }

        // A self-signed certificate without its private key, CN=Master Editor Page Test.
        const string RootCertificate =
            "MIICIjCCAYugAwIBAgIUcMeL4aUjCQuhMW7O9PbMhT0KeTQwDQYJKoZIhvcNAQELBQAwIjEgMB4GA1UEAwwXTWFzdGVyIEVkaXRv" +
            "ciBQYWdlIFRlc3QwIBcNMjYxMjE4MDQwNjA4WhgPMjEyNjExMjQwNDA2MDhaMCIxIDAeBgNVBAMMF01hc3RlciBFZGl0b3IgUGFn" +
            "ZSBUZXN0MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQC7iZ5TfAKvgf6JB6AEdSiSCF9criMzPzaT4kP5c3aedLarWuUrnKio" +
            "Vs9/2oAEJCzhSNJ5JWVRymbLheX3Ewh73Yq59gVzlh0IuxMARhg6Ymr76anYGFGYSMmi6h/s8gEz6g4gpmft/gvp/5vbCl+CfwYJ" +
            "lJqJdpd7JyfA11wpswIDAQABo1MwUTAdBgNVHQ4EFgQU81FkpL/283KSlztKAG2lK5oD83QwHwYDVR0jBBgwFoAU81FkpL/283KS" +
            "lztKAG2lK5oD83QwDwYDVR0TAQH/BAUwAwEB/zANBgkqhkiG9w0BAQsFAAOBgQB4vY0Du24UPGCb1whcWO7woeq1BtoNdAxAF2h6" +
            "lpPVeMbDoV3CmO/sUEBaPNWgHIPH3yZByIsu2PuM2Ug7y87dQ6Dehwwo99GFosfMo6AYU+uLLwXYyzRVJxaMIkj3gbCeXo0+ig4K" +
            "wx93zllf1o86mpS9PDSIWcvUQfhrhARTaw==";

        /// <summary>
        /// A credential saved through its node is classified by the service as a root certificate,
        /// which the credentials client (as the Wi-Fi, VPN and credentials pages use it) lists and
        /// reads the details of.
        /// </summary>
        [Fact]
        public void Credential_node_saves_a_certificate_that_the_credentials_client_lists_and_describes()
        {
            string[] r = EditorDomain.Run<string[]>(certificate =>
            {
                EditorDomain.Start();
                CredentialsTreeViewNode node = new CredentialsTreeViewNode();
                ((CredentialsPayload)((TreeViewNodeContext)node.Tag).Payload).Certificate = Convert.FromBase64String(certificate);
                object updated = null, removed = null;
                node.NodeUpdated += (s, e) => updated = e.Error ?? (object)e.Result;
                node.UpdateNode();
                EditorDomain.Pump(() => updated != null);

                MECredentialsServiceClient client = ServiceClientNegotiator.GetCredentialServiceClient(Application.Current.Host.Source);
                client.Endpoint.Address = ServiceClientNegotiator.GetEndpointAddress(client.Endpoint.Address, MasterEditorTreeViewNode.DevicePlatformType.iOs);
                Dictionary<string, string> roots = null;
                CertificateDetails details = null;
                client.GetRootCertListCompleted += (s, e) => roots = e.Result;
                client.GetRootCertListAsync();
                client.GetCredDetailsCompleted += (s, e) => details = e.Result;
                client.GetCredDetailsAsync(node.Name);
                EditorDomain.Pump(() => roots != null && details != null);

                node.NodeRemoved += (s, e) => removed = e.Error ?? (object)e.Result;
                node.RemoveNode();
                EditorDomain.Pump(() => removed != null);
                return new[] { updated.ToString(), roots.ContainsKey(node.Name).ToString(), details.SubjectName, details.Thumbprint, removed.ToString() };
            }, RootCertificate);

            Assert.Equal(new[] { "1", "True", "CN=Master Editor Page Test", "E5D04A7B5F65EAFBAD74E7E66A8A3DB88E1070E0", "1" }, r);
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
