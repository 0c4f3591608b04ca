// The text an enum member shows as in the Excel sheets; only the exporter reads it.
using System;

namespace Gravity.ExcelSerializer
{
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumDescriptionAttribute : Attribute
    {
        public EnumDescriptionAttribute(string description)
        {
        }
    }
}
