// TagAttribute: marks a string field as holding tag names, for a tag picker in the inspector.
using System;

[AttributeUsage(AttributeTargets.Field)]
public class TagAttribute : Attribute
{
}
