/*
 * Gets a client from locally stored settings, sends one push request through it, and reports any
 * exception before closing it.
 */
using System;
using Mobile.Diagnostics;
using Mobile.Public;

namespace Mobile.Discovery
{
    class Program
    {
        static void Main(string[] args)
        {
            // Declared before the try so the finally block can skip closing when creation returned
            // null or threw.
            IMobileWebService MobileWSProxy = null;
            try
            {
                MobileWSProxy = Mobile.Public.MobileWSProxy.GetMobileWebClientFromLocalRegistry();

                // A null client is silently skipped: nothing is sent or logged.
                if (MobileWSProxy != null)
                {
                    MobileWSProxy.PushGetDevicesRequest();
                }
            }
            catch (Exception ex)
            {
                RollingLog.Log(ex.Message);
                Console.WriteLine(ex.Message);
            }
            finally
            {
                if (MobileWSProxy != null)
                {
                    Mobile.Public.MobileWSProxy.CloseClient(MobileWSProxy);
                }
            }
        }
    }
}
