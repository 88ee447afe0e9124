/*
 * Bit flags marking which consumer details changed. They combine with bitwise OR, and None (zero)
 * means no change.
 */
using System;
using MoneylenderEntities3.Interop.Metro2;

namespace MoneylenderEntities3.Records
{
    [Flags]
    public enum Metro2ConsumerChanges
    {
        None = 0x00,
        New = 0x01,
        Name = 0x02,
        Address = 0x04,
        SSN = 0x08
    }
}
