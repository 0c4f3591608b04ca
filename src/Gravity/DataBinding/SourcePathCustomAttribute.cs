// SourcePathCustomAttribute: marks a binder's source path and names, as text, the type it must resolve to.
using System;

namespace Gravity.DataBinding
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SourcePathCustomAttribute : Attribute
    {
        public SourcePathCustomAttribute(string typeName)
        {
        }
    }
}
