// CommentAttribute: a note on a data field, shown beside its column title.
using System;

[AttributeUsage(AttributeTargets.Field)]
public class CommentAttribute : Attribute
{
    public CommentAttribute(string comment)
    {
    }
}
