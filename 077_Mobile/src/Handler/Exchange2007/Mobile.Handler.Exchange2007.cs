/*
 * Holds the fixed strings this handler uses: a display name, an inventory data key, and prefixes
 * for a ready event, a quit event and a named-pipe endpoint.
 */
namespace Mobile.Handler.Exchange2007
{
    class Constants
    {
        public const string ExchangeHandlerName = "Exchange 2007";
        public const string ExchangeInventoryData = "Exchange2007";
    }
}
     
namespace Mobile.Handler.Exchange2007
{
    /// <summary>
    /// The Global\\ prefix puts the event names in the global kernel object namespace, so processes
    /// in other sessions can open them by name.
    /// </summary>
    public class SharedConstants
    {
        // ready event names; created in HandlerService, used by HandlerLoader
        public const string HandlerServiceReadyEventName = "Global\\CyviVia-Mobility-HandlerServiceReadyEvent-";

        // quit event names; created in HandlerLoader, used by HandlerService
        public const string HandlerServiceQuitEventName = "Global\\CyviVia-Mobility-HandlerServiceQuitEvent-";

        /// <summary>
        /// Ends in a hyphen like the event prefixes, so a suffix is appended before the address is
        /// used.
        /// </summary>
        public const string HandlerServiceEventPipeUri = "net.pipe://Global/CyviVia/Mobility/HandlerService-";
    }

}
