/*
 * Wraps base64 text as an IBrowserFile, so in-memory data can go wherever a browser-selected file
 * is expected. The constructor decodes the text once, Size is the decoded byte count, and
 * LastModified defaults to the current time.
 */
using Microsoft.AspNetCore.Components.Forms;
using System;
using System.IO;
using System.Threading;

namespace RalvoVio.UI.Components.FileUpload {
    public class Base64BrowserFile : IBrowserFile
    {
        private readonly byte[] _data;

        public Base64BrowserFile(string base64, string name, string contentType = "application/octet-stream", DateTimeOffset? lastModified = null)
        {
            // Convert.FromBase64String throws FormatException on malformed text, so a bad string
            // fails construction.
            _data = Convert.FromBase64String(base64);
            Name = name;
            ContentType = contentType;
            Size = _data.Length;
            LastModified = lastModified ?? DateTimeOffset.Now;
        }

        public string Name { get; }
        public DateTimeOffset LastModified { get; }
        public long Size { get; }
        public string ContentType { get; }

        public Stream OpenReadStream(long maxAllowedSize = 512000, CancellationToken cancellationToken = default)
        {
            if (Size > maxAllowedSize)
                throw new IOException($"File size {Size} exceeds maximum allowed size {maxAllowedSize}");
            // Each call returns a new stream at position zero over the same decoded array; the
            // cancellation token is not used.
            return new MemoryStream(_data);
        }
    }
}
