/*
 * Memberless marker attribute, allowed once per class and not inherited by subclasses.
 */
using System;

namespace GalvaRen.Fluent;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
internal sealed class AutoInterfaceAttribute : Attribute
{
}
