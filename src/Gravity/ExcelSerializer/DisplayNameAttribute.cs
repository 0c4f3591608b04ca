// The column title of a table field in the Excel sheet it is exported from; only the exporter reads it.
using System;

namespace Gravity.ExcelSerializer
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class DisplayNameAttribute : Attribute
    {
        public DisplayNameAttribute(string columnTitle)
        {
        }
    }
}
