/*
 * Generic clone contract returning a T; internal by default access.
 */
using System;

interface ICloneable<T>
{
    T Clone();
}
