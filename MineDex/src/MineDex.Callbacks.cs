/*
 * Declares callback signatures for plain notification, progress reporting with current and total
 * counts, and writing a value through a BinaryWriter.
 */
using System.IO;

public delegate void SimpleCallback();
public delegate void ProgressCallback(long current, long total, string message);
public delegate void SerializeCallback(object value, System.IO.BinaryWriter writer);
