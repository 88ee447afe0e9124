/*
 * Makes a shallow copy of an object by creating a new instance of its runtime type and copying
 * each public property that is both readable and writable, except those whose Attribute_field
 * marks them as FieldTypes.Key, which keep the new instance's value.
 */
using System;
using System.Reflection;

namespace MineDex
{
    public static class FileUtilities
    {
        public static Object Clone(Object Source)
        {
            // The runtime type needs a public parameterless constructor; Activator throws
            // MissingMethodException otherwise.
            var target = Activator.CreateInstance(Source.GetType());
            foreach (var p in Source.GetType().GetProperties())
            {
                if (p.CanRead && p.CanWrite)
                {
                    var attribute = p.GetCustomAttribute<Attribute_field>();
                    if (attribute == null || attribute.FieldType != FieldTypes.Key)
                        p.SetValue(target, p.GetValue(Source, null), null);
                }
            }

            return target;
        }
    }
}
