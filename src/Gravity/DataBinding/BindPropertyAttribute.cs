// BindPropertyAttribute: names the property a view model exposes to bindings, for the editor tools.
using System;

namespace Gravity.DataBinding
{
    [AttributeUsage(AttributeTargets.Property)]
    public class BindPropertyAttribute : Attribute
    {
        public BindPropertyAttribute(string name)
        {
        }
    }
}
