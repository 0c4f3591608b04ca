// BindableAttribute: marks a view-model property as a binding source for the editor tools.
using System;

namespace Gravity.DataBinding
{
    [AttributeUsage(AttributeTargets.Property)]
    public class BindableAttribute : Attribute
    {
    }
}
