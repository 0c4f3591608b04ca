// BinderAttribute: marks a component as a binder, for the editor tools.
using System;

namespace Gravity.DataBinding
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BinderAttribute : Attribute
    {
    }
}
