/*
 * Subscribed-calendar service; every operation comes from MEBaseService<SubscribedCalsPayload>.
 */
namespace MasterEditor.Web
{
    public class MESubscribedCalendarsService : MEBaseService<SubscribedCalsPayload>, IMESubscribedCalendarsService
    {
    }
}
