using System;
using System.Collections.Generic;

namespace MineDex
{
    /// <summary>
    /// Finds the element type of a sequence type, for QueryProvider.
    /// </summary>
    internal static class TypeSystem
    {
        internal static Type GetElementType(Type seqType)
        {
            Type enumerable = FindIEnumerable(seqType);
            return enumerable == null ? seqType : enumerable.GetGenericArguments()[0];
        }

        static Type FindIEnumerable(Type seqType)
        {
            if (seqType == null || seqType == typeof(string))
                return null;
            if (seqType.IsArray)
                return typeof(IEnumerable<>).MakeGenericType(seqType.GetElementType());
            if (seqType.IsGenericType)
            {
                foreach (Type arg in seqType.GetGenericArguments())
                {
                    Type enumerable = typeof(IEnumerable<>).MakeGenericType(arg);
                    if (enumerable.IsAssignableFrom(seqType))
                        return enumerable;
                }
            }
            foreach (Type iface in seqType.GetInterfaces())
            {
                Type enumerable = FindIEnumerable(iface);
                if (enumerable != null) return enumerable;
            }
            if (seqType.BaseType != null && seqType.BaseType != typeof(object))
                return FindIEnumerable(seqType.BaseType);
            return null;
        }
    }
}
