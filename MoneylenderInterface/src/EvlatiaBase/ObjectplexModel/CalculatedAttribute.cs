using System;

namespace EvlatiaBase.ObjectplexModel
{
    /// <summary>
    /// Marks a view model property whose value is worked out for display, not entered or stored.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class CalculatedAttribute : Attribute
    {
    }
}
