/*
 * Pairs a SystemEventType with its arguments packed into one string.
 */
namespace Gravity.DravoRo
{
    public class SystemEventMessage
    {
        public SystemEventType type;
        public string args;
    }
}
