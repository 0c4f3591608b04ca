// DisableBindingAttribute: marks a component whose fields the editor's binding tools leave alone.
using System;

namespace Gravity.DataBinding
{
    [AttributeUsage(AttributeTargets.Class)]
    public class DisableBindingAttribute : Attribute
    {
    }
}
