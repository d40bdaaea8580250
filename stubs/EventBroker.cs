// Stand-in for Appccelerate.EventBroker.EventBroker, whose package is not served here.
// It holds no members, since the library only creates and hands on the broker.
namespace Appccelerate.EventBroker
{
    public class EventBroker
    {
    }
}
