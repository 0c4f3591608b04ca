// SourcePathAttribute: marks a binder's string field as a source path, for the editor tools.
using System;

namespace Gravity.DataBinding
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SourcePathAttribute : Attribute
    {
    }
}
