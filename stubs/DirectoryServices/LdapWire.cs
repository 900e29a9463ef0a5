// The LDAPv3 client under the stand-in's public classes: BER encoding, simple bind, search with
// controls, abandon and unbind over one TCP connection (RFC 4511, filters as in RFC 4515).
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace System.DirectoryServices.Protocols
{
    /// <summary>One BER element: its tag and either its content or its child elements.</summary>
    internal sealed class BerNode
    {
        public int Tag;
        public byte[] Data;
        public List<BerNode> Children = new List<BerNode>();

        public string Text { get { return Encoding.UTF8.GetString(Data); } }

        public long Integer
        {
            get
            {
                long v = Data.Length > 0 && (Data[0] & 0x80) != 0 ? -1 : 0;
                foreach (byte b in Data) v = (v << 8) | b;
                return v;
            }
        }

        public static BerNode Parse(byte[] buf, ref int pos)
        {
            BerNode node = new BerNode();
            node.Tag = buf[pos++];
            int len = buf[pos++];
            if ((len & 0x80) != 0)
            {
                int n = len & 0x7f;
                len = 0;
                for (int i = 0; i < n; i++) len = (len << 8) | buf[pos++];
            }
            node.Data = new byte[len];
            Array.Copy(buf, pos, node.Data, 0, len);
            if ((node.Tag & 0x20) != 0)
            {
                int p = 0;
                while (p < len) node.Children.Add(Parse(node.Data, ref p));
            }
            pos += len;
            return node;
        }
    }

    /// <summary>BER encoding of the elements LDAP requests are made of.</summary>
    internal static class Ber
    {
        public static byte[] Tlv(int tag, byte[] content)
        {
            MemoryStream ms = new MemoryStream();
            ms.WriteByte((byte)tag);
            int len = content.Length;
            if (len < 0x80) ms.WriteByte((byte)len);
            else
            {
                byte[] l = BitConverter.GetBytes(len);
                Array.Reverse(l);
                int skip = 0;
                while (l[skip] == 0) skip++;
                ms.WriteByte((byte)(0x80 | (4 - skip)));
                ms.Write(l, skip, 4 - skip);
            }
            ms.Write(content, 0, content.Length);
            return ms.ToArray();
        }

        public static byte[] Seq(int tag, params byte[][] parts)
        {
            MemoryStream ms = new MemoryStream();
            foreach (byte[] p in parts) if (p != null) ms.Write(p, 0, p.Length);
            return Tlv(tag, ms.ToArray());
        }

        public static byte[] Seq(int tag, IEnumerable<byte[]> parts)
        {
            return Seq(tag, new List<byte[]>(parts).ToArray());
        }

        public static byte[] Int(long v, int tag = 0x02)
        {
            List<byte> bytes = new List<byte>();
            do { bytes.Insert(0, (byte)(v & 0xff)); v >>= 8; }
            while (!((v == 0 && (bytes[0] & 0x80) == 0) || (v == -1 && (bytes[0] & 0x80) != 0)));
            return Tlv(tag, bytes.ToArray());
        }

        public static byte[] Str(string s, int tag = 0x04) { return Tlv(tag, Encoding.UTF8.GetBytes(s ?? "")); }
        public static byte[] Bool(bool b) { return Tlv(0x01, new byte[] { (byte)(b ? 0xff : 0) }); }
    }

    /// <summary>What a search or bind answered: result, entries, references and response controls.</summary>
    internal sealed class WireResult
    {
        public int MessageId;
        public int Code;
        public string MatchedDN = "";
        public string Message = "";
        public List<string> Referrals = new List<string>();
        public List<DirectoryControl> Controls = new List<DirectoryControl>();
        public List<SearchResultEntry> Entries = new List<SearchResultEntry>();
        public List<string[]> References = new List<string[]>();
    }

    /// <summary>One request waiting for its answer: filled by the connection's reader thread.</summary>
    internal sealed class PendingOp
    {
        public readonly WireResult Result = new WireResult();
        public readonly ManualResetEvent Done = new ManualResetEvent(false);
        public int DoneTag;
        public Exception Error;
    }

    /// <summary>
    /// One LDAP session over TCP. Requests are written under a lock and answered through a
    /// background reader that hands each message to the request with its message id, so several
    /// requests can be outstanding and an abandoned one is simply forgotten.
    /// </summary>
    internal sealed class LdapWire : IDisposable
    {
        private readonly TcpClient _tcp;
        private readonly Stream _stream;
        private readonly Dictionary<int, PendingOp> _pending = new Dictionary<int, PendingOp>();
        private readonly object _writeLock = new object();
        private int _nextId;
        private Exception _broken;

        public LdapWire(string host, int port, TimeSpan timeout)
        {
            _tcp = new TcpClient();
            IAsyncResult ar = _tcp.BeginConnect(host, port, null, null);
            if (!ar.AsyncWaitHandle.WaitOne(timeout))
            {
                _tcp.Close();
                throw new SocketException((int)SocketError.TimedOut);
            }
            _tcp.EndConnect(ar);
            _stream = _tcp.GetStream();
            new Thread(ReadLoop) { IsBackground = true, Name = "LDAP reader" }.Start();
        }

        public bool IsBroken { get { return _broken != null; } }

        public PendingOp SendBind(string dn, string password)
        {
            return Send(Ber.Seq(0x60, Ber.Int(3), Ber.Str(dn), Ber.Str(password, 0x80)), null, 0x61);
        }

        public PendingOp SendSearch(string baseDn, SearchScope scope, DereferenceAlias deref, int sizeLimit, int timeLimit,
            bool typesOnly, string filter, IEnumerable<string> attributes, IEnumerable<DirectoryControl> controls)
        {
            List<byte[]> attrs = new List<byte[]>();
            foreach (string a in attributes) attrs.Add(Ber.Str(a));
            byte[] op = Ber.Seq(0x63, Ber.Str(baseDn), Ber.Int((int)scope, 0x0A), Ber.Int((int)deref, 0x0A),
                Ber.Int(sizeLimit), Ber.Int(timeLimit), Ber.Bool(typesOnly), LdapFilter.Encode(filter), Ber.Seq(0x30, attrs));
            return Send(op, controls, 0x65);
        }

        /// <summary>Waits for the answer; on timeout the request is abandoned.</summary>
        public WireResult Wait(PendingOp op, TimeSpan timeout)
        {
            if (!op.Done.WaitOne(timeout))
            {
                Abandon(op);
                throw new LdapException(85, "The operation has timed out.");
            }
            if (op.Error != null) throw op.Error;
            return op.Result;
        }

        public void Abandon(PendingOp op)
        {
            lock (_pending)
            {
                if (!_pending.Remove(op.Result.MessageId)) return;
            }
            op.Error = new LdapException(88, "The request was aborted.");
            op.Done.Set();
            try { Write(Ber.Int(op.Result.MessageId, 0x50), null, NextId()); }
            catch (IOException) { }
        }

        private PendingOp Send(byte[] op, IEnumerable<DirectoryControl> controls, int doneTag)
        {
            if (_broken != null) throw new LdapException(81, "The LDAP server is unavailable.");
            PendingOp pending = new PendingOp { DoneTag = doneTag };
            lock (_writeLock)
            {
                int id = NextId();
                pending.Result.MessageId = id;
                lock (_pending) _pending[id] = pending;
                Write(op, controls, id);
            }
            return pending;
        }

        private int NextId()
        {
            lock (_writeLock) return ++_nextId;
        }

        private void Write(byte[] op, IEnumerable<DirectoryControl> controls, int id)
        {
            byte[] ctl = null;
            if (controls != null)
            {
                List<byte[]> list = new List<byte[]>();
                foreach (DirectoryControl c in controls)
                {
                    byte[] value = c.GetValue();
                    list.Add(Ber.Seq(0x30, Ber.Str(c.Type), c.IsCritical ? Ber.Bool(true) : null,
                        value != null ? Ber.Tlv(0x04, value) : null));
                }
                if (list.Count > 0) ctl = Ber.Seq(0xA0, list);
            }
            byte[] msg = Ber.Seq(0x30, Ber.Int(id), op, ctl);
            lock (_writeLock)
            {
                _stream.Write(msg, 0, msg.Length);
                _stream.Flush();
            }
        }

        private void ReadLoop()
        {
            try
            {
                while (true) Dispatch(ReadMessage());
            }
            catch (Exception e)
            {
                _broken = e;
                List<PendingOp> left;
                lock (_pending)
                {
                    left = new List<PendingOp>(_pending.Values);
                    _pending.Clear();
                }
                foreach (PendingOp op in left)
                {
                    op.Error = new LdapException(81, "The LDAP server is unavailable.");
                    op.Done.Set();
                }
            }
        }

        private byte[] ReadMessage()
        {
            List<byte> head = new List<byte>();
            head.Add(ReadByte());
            int len = ReadByte();
            head.Add((byte)len);
            if ((len & 0x80) != 0)
            {
                int n = len & 0x7f;
                len = 0;
                for (int i = 0; i < n; i++) { byte b = ReadByte(); head.Add(b); len = (len << 8) | b; }
            }
            byte[] buf = new byte[head.Count + len];
            head.CopyTo(buf);
            int got = head.Count;
            while (got < buf.Length)
            {
                int r = _stream.Read(buf, got, buf.Length - got);
                if (r <= 0) throw new IOException("The directory server closed the connection.");
                got += r;
            }
            return buf;
        }

        private byte ReadByte()
        {
            int b = _stream.ReadByte();
            if (b < 0) throw new IOException("The directory server closed the connection.");
            return (byte)b;
        }

        private void Dispatch(byte[] raw)
        {
            int pos = 0;
            BerNode msg = BerNode.Parse(raw, ref pos);
            int msgId = (int)msg.Children[0].Integer;
            BerNode op = msg.Children[1];
            if (msgId == 0) throw new IOException("The directory server ended the session.");
            PendingOp pending;
            lock (_pending)
            {
                if (!_pending.TryGetValue(msgId, out pending)) return;   // late answer of an abandoned request
            }
            WireResult result = pending.Result;
            List<DirectoryControl> controls = new List<DirectoryControl>();
            if (msg.Children.Count > 2 && msg.Children[2].Tag == 0xA0)
            {
                foreach (BerNode c in msg.Children[2].Children)
                {
                    bool critical = false;
                    byte[] value = null;
                    for (int i = 1; i < c.Children.Count; i++)
                    {
                        if (c.Children[i].Tag == 0x01) critical = c.Children[i].Data[0] != 0;
                        else value = c.Children[i].Data;
                    }
                    controls.Add(DirectoryControl.FromResponse(c.Children[0].Text, value, critical));
                }
            }
            if (op.Tag == 0x64)
            {
                SearchResultAttributeCollection attrs = new SearchResultAttributeCollection();
                foreach (BerNode a in op.Children[1].Children)
                {
                    DirectoryAttribute attr = new DirectoryAttribute { Name = a.Children[0].Text };
                    foreach (BerNode v in a.Children[1].Children) attr.AddRaw(v.Data);
                    attrs.Add(attr);
                }
                result.Entries.Add(new SearchResultEntry(op.Children[0].Text, attrs, controls.ToArray()));
            }
            else if (op.Tag == 0x73)
            {
                List<string> urls = new List<string>();
                foreach (BerNode u in op.Children) urls.Add(u.Text);
                result.References.Add(urls.ToArray());
            }
            else if (op.Tag == pending.DoneTag)
            {
                result.Code = (int)op.Children[0].Integer;
                result.MatchedDN = op.Children[1].Text;
                result.Message = op.Children[2].Text;
                if (op.Children.Count > 3 && op.Children[3].Tag == 0xA3)
                    foreach (BerNode r in op.Children[3].Children) result.Referrals.Add(r.Text);
                result.Controls = controls;
                lock (_pending) _pending.Remove(msgId);
                pending.Done.Set();
            }
        }

        public void Dispose()
        {
            try
            {
                if (_broken == null) Write(Ber.Tlv(0x42, new byte[0]), null, NextId());
            }
            catch (IOException) { }
            _broken = _broken ?? new ObjectDisposedException("LdapConnection");
            _tcp.Close();
        }
    }

    /// <summary>RFC 4515 filter text to its BER form.</summary>
    internal static class LdapFilter
    {
        public static byte[] Encode(string filter)
        {
            string f = (filter ?? "").Trim();
            if (f.Length == 0) f = "(objectClass=*)";
            if (f[0] != '(') f = "(" + f + ")";
            int pos = 0;
            byte[] result = Parse(f, ref pos);
            if (pos != f.Length) throw new ArgumentException("The search filter is invalid: " + filter);
            return result;
        }

        private static byte[] Parse(string f, ref int pos)
        {
            if (pos >= f.Length || f[pos] != '(') throw new ArgumentException("The search filter is invalid: " + f);
            pos++;
            byte[] result;
            char c = f[pos];
            if (c == '&' || c == '|')
            {
                pos++;
                List<byte[]> parts = new List<byte[]>();
                // Windows' LDAP client passes over spaces between the parts of a list.
                while (f[pos] == '(' || f[pos] == ' ')
                {
                    if (f[pos] == ' ') pos++;
                    else parts.Add(Parse(f, ref pos));
                }
                result = Ber.Seq(c == '&' ? 0xA0 : 0xA1, parts);
            }
            else if (c == '!')
            {
                pos++;
                result = Ber.Seq(0xA2, Parse(f, ref pos));
            }
            else
            {
                int end = pos, depth = 0;
                while (end < f.Length && (f[end] != ')' || depth > 0))
                {
                    if (f[end] == '(') depth++;
                    end++;
                }
                if (end >= f.Length) throw new ArgumentException("The search filter is invalid: " + f);
                result = Item(f.Substring(pos, end - pos));
                pos = end;
            }
            if (pos >= f.Length || f[pos] != ')') throw new ArgumentException("The search filter is invalid: " + f);
            pos++;
            return result;
        }

        private static byte[] Item(string item)
        {
            int eq = item.IndexOf('=');
            if (eq <= 0) throw new ArgumentException("The search filter is invalid: (" + item + ")");
            string attr = item.Substring(0, eq);
            // Active Directory gives every object a category that a filter names by the short name
            // of its class (objectCategory=person); this directory keeps the classes alone.
            if (string.Equals(attr, "objectCategory", StringComparison.OrdinalIgnoreCase)) attr = "objectClass";
            string value = item.Substring(eq + 1);
            char op = attr[attr.Length - 1];
            if (op == '>' || op == '<' || op == '~')
            {
                attr = attr.Substring(0, attr.Length - 1);
                return Ber.Seq(op == '>' ? 0xA5 : op == '<' ? 0xA6 : 0xA8, Ber.Str(attr), Ber.Tlv(0x04, Unescape(value)));
            }
            if (op == ':')
            {
                // attr[:dn][:rule]:=value
                string[] parts = attr.Substring(0, attr.Length - 1).Split(':');
                string rule = null;
                bool dn = false;
                for (int i = 1; i < parts.Length; i++)
                {
                    if (string.Equals(parts[i], "dn", StringComparison.OrdinalIgnoreCase)) dn = true;
                    else rule = parts[i];
                }
                return Ber.Seq(0xA9, rule != null ? Ber.Str(rule, 0x81) : null,
                    parts[0].Length > 0 ? Ber.Str(parts[0], 0x82) : null, Ber.Tlv(0x83, Unescape(value)),
                    dn ? Ber.Tlv(0x84, new byte[] { 0xff }) : null);
            }
            if (value == "*") return Ber.Str(attr, 0x87);
            if (value.IndexOf('*') < 0) return Ber.Seq(0xA3, Ber.Str(attr), Ber.Tlv(0x04, Unescape(value)));
            string[] pieces = value.Split('*');
            List<byte[]> subs = new List<byte[]>();
            for (int i = 0; i < pieces.Length; i++)
            {
                if (pieces[i].Length == 0) continue;
                int tag = i == 0 ? 0x80 : i == pieces.Length - 1 ? 0x82 : 0x81;
                subs.Add(Ber.Tlv(tag, Unescape(pieces[i])));
            }
            return Ber.Seq(0xA4, Ber.Str(attr), Ber.Seq(0x30, subs));
        }

        private static byte[] Unescape(string value)
        {
            MemoryStream ms = new MemoryStream();
            for (int i = 0; i < value.Length; i++)
            {
                if (value[i] == '\\' && i + 2 < value.Length && Uri.IsHexDigit(value[i + 1]) && Uri.IsHexDigit(value[i + 2]))
                {
                    ms.WriteByte(Convert.ToByte(value.Substring(i + 1, 2), 16));
                    i += 2;
                }
                else
                {
                    byte[] b = Encoding.UTF8.GetBytes(value[i].ToString());
                    ms.Write(b, 0, b.Length);
                }
            }
            return ms.ToArray();
        }
    }
}
