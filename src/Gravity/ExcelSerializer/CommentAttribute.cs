// A note on a table field, written beside its column in the Excel sheet; only the exporter reads it.
using System;

namespace Gravity.ExcelSerializer
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class CommentAttribute : Attribute
    {
        public CommentAttribute(string comment)
        {
        }
    }
}
