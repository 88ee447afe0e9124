using System.Collections.Concurrent;
using System.Net.Mail;
using System.Net.Mime;

namespace Evlatia.MIME
{
    /// <summary>
    /// Indicates a content type that is part of the extended attributes for MIME messages
    /// </summary>
    public enum MimeContentParts
    {
        /// <summary>
        /// Plain text content
        /// </summary>
        Text,
        /// <summary>
        /// HTML content
        /// </summary>
        HTML
    }
}
