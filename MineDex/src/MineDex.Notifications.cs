/*
 * Defines callback signatures for notifications, binary object writing and progress reporting.
 */
using System.IO;

public delegate void StoreNotification();
public delegate void ObjectWriter(object value, BinaryWriter writer);
public delegate void ProgressHandler(long current, long total, string message);
