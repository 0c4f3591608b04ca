using System;

namespace Gravity
{
    /// <summary>
    /// Tells the message code generator the type a field travels as when it is stored as another
    /// (an ObscuredLong sent as a long). Nothing reads it at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class MessagePropertyTypeAttribute : Attribute
    {
        public MessagePropertyTypeAttribute(Type wireType)
        {
        }
    }
}
