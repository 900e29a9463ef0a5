/*
 * Alerts this library raises: a named alert with name/value pairs, and the alerts that gather
 * failed downloads and mismatched hashes during a content update and raise them at its end.
 * The core's alerting service is not part of this suite; a raised alert is written to the log.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace CyviVia.ManagementSuite.PatchBiz
{
    public class Alert
    {
        public string Name;
        public string CoreName;
        public List<KeyValuePair<string, string>> Pairs = new List<KeyValuePair<string, string>>();

        public Alert(string name) { Name = name; }

        public void AddPair(string name, string value)
        {
            Pairs.Add(new KeyValuePair<string, string>(name, value));
        }

        public void RaiseAlert()
        {
            StringBuilder sb = new StringBuilder("Alert " + Name);
            if (!string.IsNullOrEmpty(CoreName))
                sb.Append(" core=" + CoreName);
            foreach (KeyValuePair<string, string> p in Pairs)
                sb.AppendFormat(" {0}={1}", p.Key, p.Value);
            RollingLog.Log(sb.ToString());
        }

        /// <summary>Raises the named alert with one pair per gathered item, if any, and empties the list.</summary>
        internal static void RaiseGathered(string name, string key, List<string> items)
        {
            if (items.Count > 0)
            {
                Alert a = new Alert(name);
                foreach (string i in items)
                    a.AddPair(key, i);
                a.RaiseAlert();
            }
            items.Clear();
        }
    }

    /// <summary>Collects the patches and agent updates whose download failed; one alert per update run.</summary>
    public class FailedPatchAlert
    {
        static FailedPatchAlert _instance;
        List<string> _failed = new List<string>();

        public static FailedPatchAlert GetInstance()
        {
            if (_instance == null)
                _instance = new FailedPatchAlert();
            return _instance;
        }

        public void AddFailedPatch(Patch p) { _failed.Add(p.UniqueFilename); }
        public void AddFailedUpdate(XML.FileUpdate f, string description) { _failed.Add(description + ": " + f.TargetName); }
        public void AVUpdateFailed(string description) { _failed.Add(description); }
        public void AddPatchException(string message) { _failed.Add(message); }

        public void RaiseAlert()
        {
            Alert.RaiseGathered("internal.dalsalor.SPM.PatchDownloadFailed", "Failed", _failed);
        }
    }

    /// <summary>Content files whose computed hash differs from the one published.</summary>
    public static class HashesDidntMatchAlert
    {
        static List<string> _items = new List<string>();

        public static void AddInstance(string item, string expected, string found)
        {
            _items.Add(string.Format("{0} expected={1} found={2}", item, expected, found));
        }

        public static void RaiseAlert()
        {
            Alert.RaiseGathered("internal.dalsalor.SPM.HashesDidntMatch", "File", _items);
        }
    }

    /// <summary>Content files whose signature did not verify.</summary>
    public static class SignaturesDidntMatchAlert
    {
        static List<string> _items = new List<string>();

        public static void AddInstance(string item) { _items.Add(item); }

        public static void RaiseAlert()
        {
            Alert.RaiseGathered("internal.dalsalor.SPM.SignaturesDidntMatch", "File", _items);
        }
    }
}
