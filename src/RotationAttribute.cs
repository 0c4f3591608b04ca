// RotationAttribute: marks a Quaternion field to be edited as Euler angles in the inspector.
using System;

[AttributeUsage(AttributeTargets.Field)]
public class RotationAttribute : Attribute
{
}
