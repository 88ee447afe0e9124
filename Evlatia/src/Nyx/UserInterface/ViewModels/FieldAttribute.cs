using System;

namespace Nyx.UserInterface.ViewModels
{
    /// <summary>
    /// Marks a view-model property that a view binds as one of its fields.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class FieldAttribute : Attribute
    {
    }
}
