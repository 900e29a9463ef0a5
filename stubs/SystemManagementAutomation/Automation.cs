// Stand-in for System.Management.Automation: PSCredential, PSObject, PowerShell and pipelines, and
// runspaces that send their commands to an Exchange management endpoint (the Exchange stand-in of
// stubs/MobilityServers): remote runspaces over WS-Management to the connection URI (HTTP basic
// authorization, whatever mechanism is asked for), and local runspaces with the Exchange 2007
// management snap-in, which reach the server named in the registry (see SnapIn). A command goes
// as its name and parameters (Wire); a script goes as its text, and the server decides what it
// runs. The objects that come back are property bags, as deserialized remote objects are.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Security;

namespace System.Management.Automation
{
    public sealed class PSCredential
    {
        public PSCredential(string userName, SecureString password)
        {
            UserName = userName;
            Password = password;
        }

        public string UserName { get; private set; }

        public SecureString Password { get; private set; }

        public NetworkCredential GetNetworkCredential()
        {
            IntPtr p = Marshal.SecureStringToGlobalAllocUnicode(Password);
            try
            {
                return new NetworkCredential(UserName, Marshal.PtrToStringUni(p));
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(p);
            }
        }
    }

    public abstract class PSMemberInfo
    {
        public string Name { get; protected set; }

        public abstract object Value { get; set; }
    }

    public abstract class PSPropertyInfo : PSMemberInfo
    {
    }

    public class PSNoteProperty : PSPropertyInfo
    {
        private object _value;

        public PSNoteProperty(string name, object value)
        {
            Name = name;
            _value = value;
        }

        public override object Value { get { return _value; } set { _value = value; } }

        public override string ToString()
        {
            return Name + "=" + _value;
        }
    }

    public class PSMemberInfoCollection<T> : IEnumerable<T> where T : PSMemberInfo
    {
        private readonly List<T> _members;

        internal PSMemberInfoCollection(IEnumerable<T> members)
        {
            _members = members.ToList();
        }

        /// <summary>The member of that name (case-insensitive, as PowerShell's), or null.</summary>
        public T this[string name]
        {
            get { return _members.FirstOrDefault(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _members.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class PSObject
    {
        private readonly List<PSPropertyInfo> _properties = new List<PSPropertyInfo>();

        public PSObject()
        {
        }

        public PSObject(object obj)
        {
            BaseObject = obj;
        }

        public object BaseObject { get; private set; }

        public PSMemberInfoCollection<PSPropertyInfo> Properties
        {
            get { return new PSMemberInfoCollection<PSPropertyInfo>(_properties); }
        }

        public PSMemberInfoCollection<PSMemberInfo> Members
        {
            get { return new PSMemberInfoCollection<PSMemberInfo>(_properties); }
        }

        internal void Add(string name, object value)
        {
            _properties.Add(new PSNoteProperty(name, value));
        }

        public override string ToString()
        {
            return BaseObject != null ? BaseObject.ToString() : "{" + string.Join("; ", _properties) + "}";
        }
    }

    public enum ErrorCategory
    {
        NotSpecified = 0,
        ObjectNotFound = 13,
        InvalidArgument = 5,
    }

    public class ErrorRecord
    {
        public ErrorRecord(Exception exception, string errorId, ErrorCategory errorCategory, object targetObject)
        {
            Exception = exception;
            FullyQualifiedErrorId = errorId;
            TargetObject = targetObject;
        }

        public Exception Exception { get; private set; }

        public string FullyQualifiedErrorId { get; private set; }

        public object TargetObject { get; private set; }

        public override string ToString()
        {
            return Exception.Message;
        }
    }

    public class WarningRecord
    {
        public WarningRecord(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }

        public override string ToString()
        {
            return Message;
        }
    }

    /// <summary>A terminating error of a pipeline (an unknown command, a script the server refuses).</summary>
    public class RuntimeException : SystemException
    {
        public RuntimeException(string message) : base(message)
        {
            ErrorRecord = new ErrorRecord(this, "RuntimeException", ErrorCategory.NotSpecified, null);
        }

        public ErrorRecord ErrorRecord { get; private set; }
    }

    public class PSArgumentException : ArgumentException
    {
        public PSArgumentException(string message) : base(message)
        {
            ErrorRecord = new ErrorRecord(this, "Argument", ErrorCategory.InvalidArgument, null);
        }

        public ErrorRecord ErrorRecord { get; private set; }
    }

    public class PSSnapInException : RuntimeException
    {
        public PSSnapInException(string message) : base(message)
        {
        }
    }

    public class PSSnapInInfo
    {
        internal PSSnapInInfo(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class PSDataCollection<T> : Collection<T>
    {
    }

    public sealed class PSDataStreams
    {
        internal PSDataStreams()
        {
            Error = new PSDataCollection<ErrorRecord>();
            Warning = new PSDataCollection<WarningRecord>();
        }

        public PSDataCollection<ErrorRecord> Error { get; private set; }

        public PSDataCollection<WarningRecord> Warning { get; private set; }
    }

    public sealed class PSCommand
    {
        public PSCommand()
        {
            Commands = new Runspaces.CommandCollection();
        }

        public Runspaces.CommandCollection Commands { get; private set; }

        public PSCommand AddCommand(Runspaces.Command command)
        {
            Commands.Add(command);
            return this;
        }
    }

    /// <summary>Runs its commands as one pipeline in its runspace; errors and warnings land in Streams.</summary>
    public sealed class PowerShell : IDisposable
    {
        private PowerShell()
        {
            Commands = new PSCommand();
            Streams = new PSDataStreams();
        }

        public static PowerShell Create()
        {
            return new PowerShell();
        }

        public PSCommand Commands { get; set; }

        public Runspaces.Runspace Runspace { get; set; }

        public PSDataStreams Streams { get; private set; }

        public Collection<PSObject> Invoke()
        {
            return Runspace.Invoke(Commands.Commands, Streams);
        }

        public void Dispose()
        {
        }
    }
}

namespace System.Management.Automation.Runspaces
{
    using System.IO;
    using System.Text;
    using System.Xml.Linq;
    using Microsoft.Win32;

    public enum AuthenticationMechanism
    {
        Default = 0,
        Basic = 1,
        Negotiate = 2,
        NegotiateWithImplicitCredential = 3,
        Credssp = 4,
        Digest = 5,
        Kerberos = 6
    }

    public sealed class CommandParameter
    {
        public CommandParameter(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public object Value { get; private set; }
    }

    public sealed class CommandParameterCollection : Collection<CommandParameter>
    {
    }

    public sealed class CommandCollection : Collection<Command>
    {
    }

    public sealed class Command
    {
        public Command(string command) : this(command, false, false)
        {
        }

        public Command(string command, bool isScript, bool useLocalScope)
        {
            CommandText = command;
            IsScript = isScript;
            Parameters = new CommandParameterCollection();
        }

        public string CommandText { get; private set; }

        public bool IsScript { get; private set; }

        public CommandParameterCollection Parameters { get; private set; }

        public override string ToString()
        {
            return CommandText;
        }
    }

    public class PipelineReader<T>
    {
        private readonly Collection<T> _items;

        internal PipelineReader(IEnumerable<T> items)
        {
            _items = new Collection<T>(items.ToList());
        }

        public Collection<T> ReadToEnd()
        {
            return _items;
        }
    }

    public sealed class Pipeline : IDisposable
    {
        private readonly Runspace _runspace;
        private readonly PSDataStreams _streams = new PSDataStreams();

        internal Pipeline(Runspace runspace)
        {
            _runspace = runspace;
            Commands = new CommandCollection();
        }

        public CommandCollection Commands { get; private set; }

        /// <summary>The non-terminating errors of the last Invoke, as PSObjects around their ErrorRecords.</summary>
        public PipelineReader<object> Error
        {
            get { return new PipelineReader<object>(_streams.Error.Select(e => new PSObject(e))); }
        }

        public Collection<PSObject> Invoke()
        {
            return _runspace.Invoke(Commands, _streams);
        }

        public void Dispose()
        {
        }
    }

    public abstract class RunspaceConnectionInfo
    {
        public PSCredential Credential { get; set; }

        public AuthenticationMechanism AuthenticationMechanism { get; set; }
    }

    public sealed class WSManConnectionInfo : RunspaceConnectionInfo
    {
        public WSManConnectionInfo(Uri uri, string shellUri, PSCredential credential)
        {
            ConnectionUri = uri;
            ShellUri = shellUri;
            Credential = credential;
        }

        public Uri ConnectionUri { get; set; }

        public string ShellUri { get; set; }

        public bool SkipCACheck { get; set; }

        public bool SkipCNCheck { get; set; }

        public bool SkipRevocationCheck { get; set; }
    }

    /// <summary>The snap-ins of a local runspace.</summary>
    public sealed class RunspaceConfiguration
    {
        private RunspaceConfiguration()
        {
        }

        public static RunspaceConfiguration Create()
        {
            return new RunspaceConfiguration();
        }

        internal SnapIn SnapIn { get; private set; }

        /// <summary>Only the Exchange 2007 management snap-in is known here.</summary>
        public PSSnapInInfo AddPSSnapIn(string name, out PSSnapInException warning)
        {
            warning = null;
            if (!string.Equals(name, SnapIn.ExchangeAdmin, StringComparison.OrdinalIgnoreCase))
                throw new PSArgumentException("The Windows PowerShell snap-in '" + name + "' is not installed on this machine.");
            SnapIn = new SnapIn();
            return new PSSnapInInfo(name);
        }
    }

    /// <summary>
    /// The Exchange 2007 management snap-in: its cmdlets run on the Exchange server that the
    /// registry names (HKLM\SOFTWARE\Microsoft\Exchange\v8.0\AdminTools: ServerUri, UserName, Password),
    /// where the snap-in's account manages it.
    /// </summary>
    internal sealed class SnapIn
    {
        public const string ExchangeAdmin = "Microsoft.Exchange.Management.PowerShell.Admin";
        const string Key = @"SOFTWARE\Microsoft\Exchange\v8.0\AdminTools";

        public SnapIn()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(Key))
            {
                if (key == null || key.GetValue("ServerUri") == null)
                    throw new PSSnapInException("No Exchange server is configured for the management tools (HKLM\\" + Key + ").");
                ServerUri = new Uri((string)key.GetValue("ServerUri"));
                Credential = new NetworkCredential((string)key.GetValue("UserName"), (string)key.GetValue("Password"));
            }
        }

        public Uri ServerUri { get; private set; }

        public NetworkCredential Credential { get; private set; }
    }

    public abstract class Runspace : IDisposable
    {
        public abstract RunspaceConnectionInfo ConnectionInfo { get; }

        public abstract void Open();

        public abstract void Close();

        public Pipeline CreatePipeline()
        {
            return new Pipeline(this);
        }

        internal abstract Collection<PSObject> Invoke(IEnumerable<Command> commands, PSDataStreams streams);

        public void Dispose()
        {
            Close();
        }
    }

    public static class RunspaceFactory
    {
        public static Runspace CreateRunspace(RunspaceConnectionInfo connectionInfo)
        {
            return new RemoteRunspace((WSManConnectionInfo)connectionInfo);
        }

        public static Runspace CreateRunspace(RunspaceConfiguration configuration)
        {
            return new LocalRunspace(configuration);
        }
    }

    internal sealed class RemoteRunspace : Runspace
    {
        private readonly WSManConnectionInfo _info;
        private string _shellId;

        public RemoteRunspace(WSManConnectionInfo info)
        {
            _info = info;
        }

        public override RunspaceConnectionInfo ConnectionInfo { get { return _info; } }

        // Creates a shell on the endpoint; a refused credential or an unreachable server throws.
        public override void Open()
        {
            try
            {
                XElement shell = Wire.Post(_info.ConnectionUri, _info.Credential.GetNetworkCredential(),
                    new XElement("Shell", new XAttribute("ResourceUri", _info.ShellUri)));
                _shellId = (string)shell.Attribute("ShellId");
            }
            catch (WebException e)
            {
                throw new InvalidOperationException("Connecting to remote server " + _info.ConnectionUri.Host + " failed: " + e.Message, e);
            }
        }

        public override void Close()
        {
        }

        internal override Collection<PSObject> Invoke(IEnumerable<Command> commands, PSDataStreams streams)
        {
            if (_shellId == null)
                throw new InvalidOperationException("The runspace is not open.");
            return Wire.Invoke(_info.ConnectionUri, _info.Credential.GetNetworkCredential(), commands, streams, true);
        }
    }

    internal sealed class LocalRunspace : Runspace
    {
        private readonly RunspaceConfiguration _configuration;

        public LocalRunspace(RunspaceConfiguration configuration)
        {
            _configuration = configuration;
        }

        public override RunspaceConnectionInfo ConnectionInfo { get { return null; } }

        public override void Open()
        {
        }

        public override void Close()
        {
        }

        internal override Collection<PSObject> Invoke(IEnumerable<Command> commands, PSDataStreams streams)
        {
            SnapIn snapIn = _configuration.SnapIn;
            if (snapIn == null)
                throw new RuntimeException("The term '" + commands.First().CommandText + "' is not recognized as the name of a cmdlet.");
            return Wire.Invoke(snapIn.ServerUri, snapIn.Credential, commands, streams, false);
        }
    }

    /// <summary>
    /// The exchange with the Exchange stand-in: a pipeline goes as
    /// &lt;Pipeline&gt;&lt;Command Name= Script=&gt;&lt;Parameter Name=&gt;value... and comes back as
    /// &lt;Results&gt; with &lt;Object&gt;s of &lt;Property Name=&gt;value, &lt;Error&gt;, &lt;Warning&gt; and
    /// &lt;Terminating&gt; (thrown). A value is &lt;V T=type&gt;text&lt;/V&gt; or a list of them (T="list").
    /// </summary>
    internal static class Wire
    {
        public static Collection<PSObject> Invoke(Uri uri, NetworkCredential credential, IEnumerable<Command> commands, PSDataStreams streams, bool remote)
        {
            XElement pipeline = new XElement("Pipeline", commands.Select(c => new XElement("Command",
                new XAttribute("Name", c.CommandText), new XAttribute("Script", c.IsScript),
                c.Parameters.Select(p => new XElement("Parameter", new XAttribute("Name", p.Name), ToValue(p.Value))))));
            XElement results = Post(uri, credential, pipeline);
            foreach (XElement error in results.Elements("Error"))
                streams.Error.Add(new ErrorRecord(new InvalidOperationException(error.Value), "Exchange", ErrorCategory.NotSpecified, null));
            foreach (XElement warning in results.Elements("Warning"))
                streams.Warning.Add(new WarningRecord(warning.Value));
            XElement terminating = results.Element("Terminating");
            if (terminating != null)
                throw new RuntimeException(terminating.Value);
            Collection<PSObject> objects = new Collection<PSObject>();
            foreach (XElement obj in results.Elements("Object"))
            {
                PSObject psObject = new PSObject();
                foreach (XElement property in obj.Elements("Property"))
                    psObject.Add((string)property.Attribute("Name"), FromValue(property.Element("V"), remote));
                objects.Add(psObject);
            }
            return objects;
        }

        public static XElement Post(Uri uri, NetworkCredential credential, XElement body)
        {
            var request = (HttpWebRequest)WebRequest.Create(uri);
            request.Method = "POST";
            request.ContentType = "application/soap+xml;charset=UTF-8";
            request.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(
                Encoding.UTF8.GetBytes(credential.UserName + ":" + credential.Password));
            byte[] data = Encoding.UTF8.GetBytes(body.ToString(SaveOptions.DisableFormatting));
            using (Stream s = request.GetRequestStream())
                s.Write(data, 0, data.Length);
            using (var response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                return XElement.Parse(reader.ReadToEnd());
        }

        static XElement ToValue(object value)
        {
            if (value == null)
                return new XElement("V", new XAttribute("T", "null"));
            if (value is string)
                return new XElement("V", new XAttribute("T", "string"), value);
            if (value is bool)
                return new XElement("V", new XAttribute("T", "bool"), value);
            if (value is DateTime)
                return new XElement("V", new XAttribute("T", "datetime"), value);
            if (value is int || value is uint || value is long)
                return new XElement("V", new XAttribute("T", value.GetType().Name), value);
            if (value is IEnumerable)
                return new XElement("V", new XAttribute("T", "list"), ((IEnumerable)value).Cast<object>().Select(ToValue));
            return new XElement("V", new XAttribute("T", "string"), value.ToString());
        }

        /// <summary>
        /// A list comes from a remote runspace as a deserialized collection (a PSObject around an
        /// ArrayList), from a local one as the live list of strings.
        /// </summary>
        static object FromValue(XElement v, bool remote)
        {
            string text = v.Value;
            switch ((string)v.Attribute("T"))
            {
                case "null": return null;
                case "bool": return (bool)v;
                case "datetime": return (DateTime)v;
                case "Int32": return int.Parse(text);
                case "UInt32": return uint.Parse(text);
                case "Int64": return long.Parse(text);
                case "list":
                    if (remote)
                        return new PSObject(new ArrayList(v.Elements("V").Select(e => FromValue(e, true)).ToList()));
                    return v.Elements("V").Select(e => e.Value).ToList();
                default: return text;
            }
        }
    }
}
