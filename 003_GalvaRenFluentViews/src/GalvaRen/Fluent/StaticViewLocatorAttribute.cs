/*
 * Marker attribute with no members, allowed once per class and not inherited.
 */
using System;

namespace GalvaRen.Fluent;

[AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
public sealed class StaticViewLocatorAttribute : Attribute;
