/*
 * Delegate signatures for item logging, serialization through a BinaryWriter, and parameterless
 * notifications.
 */
using System.IO;

namespace MineDex
{
    public delegate void CanLogItemEventHandler(long LRI, long LPI, string Data);
    public delegate void SerializationEventHandler(object Sender, BinaryWriter Writer);
    public delegate void NotificationEventHandler();
}
