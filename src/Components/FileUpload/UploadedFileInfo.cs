using Microsoft.AspNetCore.Components.Forms;

namespace RalvoVio.UI.Components.FileUpload;

/// <summary>
/// Represents an uploaded file with its metadata and content.
/// </summary>
public class UploadedFileInfo
{
    public string Name { get; set; } = string.Empty;
    public long Size { get; set; }
    public string? ContentType { get; set; }
    public DateTimeOffset LastModified { get; set; }
    /// <summary>
    /// Set when the content can be read again. FromBase64 fills it with a Base64BrowserFile.
    /// </summary>
    public IBrowserFile? BrowserFile { get; set; }
    /// <summary>
    /// Percent complete, from 0 to 100. FromBase64 always sets 100.
    /// </summary>
    public int UploadProgress { get; set; }
    public string? ErrorMessage { get; set; }
    public string? Url { get; set; }
    
    /// <summary>
    /// Creates a new UploadedFileInfo from a base64 string, simulating an uploaded file.
    /// </summary>
    /// <param name="base64">The Base64-encoded content.</param>
    /// <param name="name">The file name.</param>
    /// <param name="contentType">The content type (defaults to "application/octet-stream").</param>
    /// <param name="lastModified">The last modified date (defaults to now).</param>
    /// <returns>A new UploadedFileInfo instance.</returns>
    public static UploadedFileInfo FromBase64(string base64, string name, string contentType = "application/octet-stream", DateTimeOffset? lastModified = null)
    {
        var simulatedFile = new Base64BrowserFile(base64, name, contentType, lastModified);
        // Size and LastModified come from the Base64BrowserFile rather than the arguments, so they
        // match what reading BrowserFile yields. UploadProgress is set to 100 so the file shows as
        // fully uploaded.
        return new UploadedFileInfo
        {
            Name = name,
            Size = simulatedFile.Size,
            ContentType = contentType,
            LastModified = simulatedFile.LastModified,
            BrowserFile = simulatedFile,
            UploadProgress = 100,
            ErrorMessage = null
        };
    }
}
