using System;

namespace Gravity
{
    /// <summary>
    /// Tells the message code generator to send a field whole (WriteCollection) instead of by
    /// dirty bit. Nothing reads it at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class MessageSerializableAttribute : Attribute
    {
    }
}
