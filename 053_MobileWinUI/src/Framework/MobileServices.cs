/*
 * The console side of IMobileServices, one per console: the mobile web service client from the
 * Mobility registry settings, the console's strings, rights and licences, and the device dialogs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;
using System.ServiceModel.Web;
using System.Text;
using System.Xml;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using System.Windows.Forms;
using Commands.Public;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.UserManagement.Business;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.WinConsole.Inventory;
using Mobile.Public;
using Mobile.WinUI.Dialogs;

namespace Mobile.WinUI.Framework
{
    public class MobileServices : IMobileServices
    {
        private static MobileServices _instance;
        private IMobileWebService _client;
        private IMobileWebService _webService;

        public static IMobileServices GetInstance()
        {
            if (_instance == null)
                _instance = new MobileServices();
            return _instance;
        }

        /// <summary>The client is made once and made again after its channel has failed.</summary>
        public IMobileWebService GetMobileWSInstance()
        {
            System.ServiceModel.ICommunicationObject channel = _client as System.ServiceModel.ICommunicationObject;
            if (_client == null || (channel != null && channel.State == System.ServiceModel.CommunicationState.Faulted))
            {
                _client = MobileWSProxy.GetMobileWebClientFromLocalRegistry();
                _webService = (IMobileWebService)new OffContextProxy(_client).GetTransparentProxy();
            }
            return _webService;
        }

        /// <summary>
        /// Makes each call of the client with no synchronization context: Mono's WCF client waits
        /// for a reply posted to the calling thread's context, which a window thread blocked in
        /// the call never runs.
        /// </summary>
        private class OffContextProxy : RealProxy
        {
            private readonly IMobileWebService _client;

            public OffContextProxy(IMobileWebService client)
                : base(typeof(IMobileWebService))
            {
                _client = client;
            }

            public override IMessage Invoke(IMessage msg)
            {
                IMethodCallMessage call = (IMethodCallMessage)msg;
                SynchronizationContext context = SynchronizationContext.Current;
                SynchronizationContext.SetSynchronizationContext(null);
                try
                {
                    object[] args = call.Args;
                    WebInvokeAttribute invoke = (WebInvokeAttribute)Attribute.GetCustomAttribute(call.MethodBase, typeof(WebInvokeAttribute));
                    object result = invoke != null && invoke.Method == "POST" ? Post((MethodInfo)call.MethodBase, args) : call.MethodBase.Invoke(_client, args);
                    return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
                }
                catch (TargetInvocationException ex)
                {
                    return new ReturnMessage(ex.InnerException, call);
                }
                finally
                {
                    SynchronizationContext.SetSynchronizationContext(context);
                }
            }

            /// <summary>
            /// A POST operation as the service reads it: simple parameters in the query, the
            /// others in the wrapped JSON body; the reply's wrapped result. Mono's client sends
            /// only what fits in the query.
            /// </summary>
            private static object Post(MethodInfo method, object[] args)
            {
                StringBuilder query = new StringBuilder();
                StringBuilder body = new StringBuilder("{");
                ParameterInfo[] parameters = method.GetParameters();
                for (int i = 0; i < parameters.Length; i++)
                {
                    Type type = parameters[i].ParameterType;
                    if (type.IsPrimitive || type.IsEnum || type == typeof(string))
                    {
                        query.Append(query.Length == 0 ? "?" : "&").Append(parameters[i].Name).Append('=').Append(Uri.EscapeDataString(Convert.ToString(args[i], CultureInfo.InvariantCulture) ?? ""));
                        continue;
                    }
                    MemoryStream json = new MemoryStream();
                    new DataContractJsonSerializer(type).WriteObject(json, args[i]);
                    body.Append(body.Length == 1 ? "" : ",").Append('"').Append(parameters[i].Name).Append("\":").Append(Encoding.UTF8.GetString(json.ToArray()));
                }
                using (WebClient client = new WebClient())
                {
                    client.UseDefaultCredentials = true;
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    byte[] reply = client.UploadData(Mobile.Public.Settings.Get().ServerURL + "/" + method.Name + query, Encoding.UTF8.GetBytes(body.Append('}').ToString()));
                    if (method.ReturnType == typeof(void))
                        return null;
                    XmlDictionaryReader reader = JsonReaderWriterFactory.CreateJsonReader(reply, XmlDictionaryReaderQuotas.Max);
                    reader.ReadStartElement("root");
                    while (reader.NodeType == XmlNodeType.Element && reader.LocalName != method.Name + "Result")
                        reader.Skip();
                    return new DataContractJsonSerializer(method.ReturnType, method.Name + "Result").ReadObject(reader);
                }
            }
        }

        public DialogResult MessageBox(string text, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return System.Windows.Forms.MessageBox.Show(text, GetLocalizedString("Message_DefaultCaption"), buttons, icon);
        }

        public DialogResult ShowCancelWipeDialog(DeviceUIData[] devices)
        {
            using (WipeForm form = new WipeForm(devices, this))
            {
                form.Text = GetLocalizedString("Title_CancelWipe");
                return form.ShowDialog();
            }
        }

        public DialogResult ShowWipeDialog(DeviceUIData[] devices)
        {
            using (WipeForm form = new WipeForm(devices, this))
                return form.ShowDialog();
        }

        public DialogResult ShowActionDialog(DeviceUIData[] devices)
        {
            using (ActionConfirmationForm form = new ActionConfirmationForm(devices, this))
                return form.ShowDialog();
        }

        /// <summary>The plug-in's string of that id; the id itself when it has none.</summary>
        public string GetLocalizedString(string resourceId)
        {
            return Resources.ResourceManager.GetString(resourceId, Resources.Culture) ?? resourceId;
        }

        public string GetLocalizedDateTime(DateTime dateTime)
        {
            return dateTime == DateTime.MinValue ? string.Empty : dateTime.ToLocalTime().ToString(CultureInfo.CurrentCulture);
        }

        public string GetLocalizedTimeSpan(TimeSpan timeSpan)
        {
            return timeSpan.ToString();
        }

        public string GetLocalizedOS(Device.OperatingSystems os)
        {
            return GetLocalizedString("Value_OS_" + os);
        }

        public string GetLocalizedType(Device.Types type)
        {
            return GetLocalizedString("Value_Type_" + type);
        }

        public string GetLocalizedServerType(ServerTypes serverType)
        {
            return GetLocalizedString("Value_ServerType_" + serverType);
        }

        public string GetLocalizedFailedValue(CommandState state, bool failed)
        {
            return GetLocalizedString(failed ? "Value_Failed" : "Value_CommandState_" + state);
        }

        public string GetLocalizedWipeState(DeviceWipeState wipeState)
        {
            return GetLocalizedString("Value_WipeState_" + wipeState);
        }

        public bool RightCheckWipeDevice()
        {
            return HasRight(MobileRBAConstants.Permissions.Wipe, MobileRBAConstants.Rights.Edit);
        }

        public bool RightCheckViewPlugin()
        {
            return HasRight(MobileRBAConstants.Permissions.Mobility, MobileRBAConstants.Rights.View);
        }

        public bool RightCheckEditSettings()
        {
            return HasRight(MobileRBAConstants.Permissions.Mobility, MobileRBAConstants.Rights.Edit);
        }

        public bool RightCheckDeleteDevice()
        {
            return HasRight(MobileRBAConstants.Permissions.RemovePartnership, MobileRBAConstants.Rights.Edit);
        }

        public bool RightCheckDeletePolicyAssociation()
        {
            return HasRight(MobileRBAConstants.Permissions.SetConnectionPolicy, MobileRBAConstants.Rights.Edit);
        }

        /// <summary>Asks the signed-in console user's sign-in; no signed-in user has no rights.</summary>
        private static bool HasRight(MobileRBAConstants.Permissions permission, MobileRBAConstants.Rights right)
        {
            if (Global.MainForm == null || Global.MainForm.NTUser == null)
                return false;
            return Global.MainForm.NTUser.AuthPlugin.CheckRights(new GenericPermission((int)permission, (int)right));
        }

        public void DisplayInventoryForComputer(int computerIdn)
        {
            new InventoryForm(computerIdn).Show();
        }

        public void RefreshWindow()
        {
            if (MobilityPluginForm.Form != null && !MobilityPluginForm.Form.IsDisposed)
                MobilityPluginForm.Form.RefreshForm();
        }

        public void RefreshMobilePoliciesWindow()
        {
            if (MobilePolicyPluginForm.Form != null && !MobilePolicyPluginForm.Form.IsDisposed)
                MobilePolicyPluginForm.Form.RefreshForm();
        }

        public string GetCoreName()
        {
            return Global.Core;
        }

        public bool IsEvritraLicensed()
        {
            return IsLicensed("Evritra");
        }

        public bool IsMDMLicensed()
        {
            return IsLicensed("Mobile Manager");
        }

        /// <summary>The core's licence for the feature, as its licence manager answers.</summary>
        private static bool IsLicensed(string feature)
        {
            LicenseManager licenseManager = Global.LicenseManager;
            License license = licenseManager.GetLicense(feature, licenseManager.CurrentProductVersion);
            return license != null && license.IsAuthorized;
        }

        /// <summary>The plug-in nodes behind the console nodes the event was raised for.</summary>
        public IMobileTreeListNode[] GetTreeNodes(WinconsoleEventArgs wcEventArgs)
        {
            List<IMobileTreeListNode> nodes = new List<IMobileTreeListNode>();
            if (wcEventArgs != null && wcEventArgs.Nodes != null)
            {
                foreach (TreeListNode node in wcEventArgs.Nodes)
                {
                    MobileTreeListNodeWrapper wrapper = node as MobileTreeListNodeWrapper;
                    if (wrapper != null)
                        nodes.Add(wrapper.GetNode());
                }
            }
            return nodes.ToArray();
        }
    }
}
