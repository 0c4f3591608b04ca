using System;

namespace Gravity
{
    /// <summary>
    /// Marks a message class whose properties, Serialize and Deserialize the studio's code
    /// generator writes: with property-changed notification, and with the dirty-flag serializer.
    /// Nothing reads it at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class MessageCodeGenerationAttribute : Attribute
    {
        public MessageCodeGenerationAttribute(bool notifyPropertyChanged, bool serialize)
        {
        }
    }
}
