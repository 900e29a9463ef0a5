using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Web;

namespace MasterEditor.Web.Services {
    /// <summary>
    /// Web host mend for Mono: lets the requests of one service (.svc) in one at a time. Mono's WCF
    /// host queues the requests of a service without a lock (HttpListenerManager.ProcessNewContext),
    /// so of two that arrive together one can be lost and never answered; IIS takes them together,
    /// as the editor's pages send them.
    /// </summary>
    public class ServiceRequestGate : IHttpModule {
        static readonly ConcurrentDictionary<string, SemaphoreSlim> gates = new ConcurrentDictionary<string, SemaphoreSlim>(StringComparer.OrdinalIgnoreCase);

        public void Init(HttpApplication application) {
            application.PreRequestHandlerExecute += (sender, e) => {
                HttpContext context = ((HttpApplication)sender).Context;
                if (!context.Request.FilePath.EndsWith(".svc", StringComparison.OrdinalIgnoreCase))
                    return;
                SemaphoreSlim gate = gates.GetOrAdd(context.Request.FilePath, path => new SemaphoreSlim(1));
                gate.Wait();
                context.Items[typeof(ServiceRequestGate)] = gate;
            };
            application.EndRequest += (sender, e) => {
                HttpContext context = ((HttpApplication)sender).Context;
                SemaphoreSlim gate = context.Items[typeof(ServiceRequestGate)] as SemaphoreSlim;
                if (gate != null) {
                    context.Items.Remove(typeof(ServiceRequestGate));
                    gate.Release();
                }
            };
        }

        public void Dispose() { }
    }
}
