// Tells the Excel exporter not to check the sheet values of this enum against its members.
using System;

namespace Gravity.ExcelSerializer
{
    [AttributeUsage(AttributeTargets.Enum)]
    public class IgnoreEnumValidationAttribute : Attribute
    {
    }
}
