// EnumStringAttribute: marks a string field to be picked from the names of an enum in the inspector.
using System;

[AttributeUsage(AttributeTargets.Field)]
public class EnumStringAttribute : Attribute
{
    public EnumStringAttribute(Type enumType)
    {
    }
}
