using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using ComponentArt.Silverlight.UI.Navigation;
using MasterEditor;
using Tests.MasterEditorWeb;

namespace Tests.MasterEditorApp
{
    /// <summary>
    /// Runs the editor as the browser plug-in would: in an application domain configured with the
    /// editor's ServiceReferences.ClientConfig, on one thread whose synchronization context delivers
    /// the service completions, against the services on the suite's web host (started when nothing
    /// answers). A job runs in that domain, given one string, and returns plain values for the test
    /// to check.
    /// </summary>
    public class EditorDomain : MarshalByRefObject
    {
        public static readonly string Package =
            (Environment.GetEnvironmentVariable("SUITE_WEB_URL") ?? "http://127.0.0.1:18080") + "/MasterEditor/ClientBin/MasterEditor.xap";

        static EditorDomain domain;

        public static T Run<T>(Func<string, object> job, string argument = null)
        {
            if (domain == null)
            {
                SoapClient.Result("MEConfigService.svc", "IMEConfigService", "GetMEConfigItems");
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                AppDomain editor = AppDomain.CreateDomain("editor", null, new AppDomainSetup
                {
                    ApplicationBase = dir,
                    ConfigurationFile = Path.Combine(dir, "ServiceReferences.ClientConfig")
                });
                domain = (EditorDomain)editor.CreateInstanceAndUnwrap(typeof(EditorDomain).Assembly.FullName, typeof(EditorDomain).FullName);
            }
            return (T)domain.Invoke(job, argument);
        }

        public object Invoke(Func<string, object> job, string argument)
        {
            SynchronizationContext.SetSynchronizationContext(UiThread);
            return job(argument);
        }

        public override object InitializeLifetimeService() { return null; }

        static readonly UiContext UiThread = new UiContext();

        /// <summary>Delivers the posted completions on this thread until done() holds.</summary>
        public static void Pump(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(60);
            while (!done())
            {
                if (DateTime.Now > end) throw new TimeoutException("the editor did not finish");
                KeyValuePair<SendOrPostCallback, object> item;
                if (UiThread.Queue.TryTake(out item, 100)) item.Key(item.Value);
            }
        }

        /// <summary>Delivers what the dispatcher holds so far, as it does between two actions of the user.</summary>
        public static void Settle()
        {
            KeyValuePair<SendOrPostCallback, object> item;
            while (UiThread.Queue.TryTake(out item)) item.Key(item.Value);
        }

        /// <summary>Makes a request and waits, delivering nothing, until its reply is held: it ends
        /// while the user makes the next one.</summary>
        public static void Answered(Action request)
        {
            int held = UiThread.Queue.Count;
            request();
            DateTime end = DateTime.Now.AddSeconds(60);
            while (UiThread.Queue.Count <= held)
            {
                if (DateTime.Now > end) throw new TimeoutException("the service did not answer");
                Thread.Sleep(20);
            }
        }

        /// <summary>Starts the editor from its package address on the web host; returns its main page
        /// once the trees are built.</summary>
        public static MainPage Start()
        {
            App app = new App();
            app.Start(new Uri(Package));
            MainPage page = (MainPage)app.RootVisual;
            TreeView ios = (TreeView)page.FindName("tviOs");
            Pump(() => ios.Items.Count > 0);
            return page;
        }

        sealed class UiContext : SynchronizationContext
        {
            public readonly BlockingCollection<KeyValuePair<SendOrPostCallback, object>> Queue = new BlockingCollection<KeyValuePair<SendOrPostCallback, object>>();
            public override void Post(SendOrPostCallback d, object state) { Queue.Add(new KeyValuePair<SendOrPostCallback, object>(d, state)); }
        }
    }
}
