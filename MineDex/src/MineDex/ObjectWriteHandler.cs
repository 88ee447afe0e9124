/*
 * Declares a callback type that gets an object together with a BinaryWriter and returns nothing.
 */
using System.IO;

namespace MineDex
{
    public delegate void ObjectWriteHandler(object value, BinaryWriter writer);
}
