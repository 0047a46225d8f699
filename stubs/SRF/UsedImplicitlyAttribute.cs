// Stand-in for SRF's UsedImplicitly marker attribute.
using System;

namespace SRF
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class UsedImplicitlyAttribute : Attribute { }
}
