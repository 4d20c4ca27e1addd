using System;

using TALDAREN.Model;

namespace TALDAREN.Controllers.General;

/// <summary>
/// Handles Attachments.
/// </summary>
public class AttachmentsController : TALDARENController
{
    /// <summary>
    /// Downloads the file.
    /// </summary>
    /// <param name="attachment">The attachment.</param>
    /// <returns>The data of the file.</returns>
    public byte[] DownloadFile(IFileAttachment attachment)
    {
        if (attachment.GUID != null)
        {
            return DownloadFile((Guid)attachment.GUID, (uint?)attachment.CRC);
        }
        return null;
    }

    /// <summary>
    /// Uploads the file.
    /// </summary>
    /// <param name="fileName">Name of the file.</param>
    /// <param name="attachment">The attachment.</param>
    /// <returns>The ID of the uploaded file, or null if it cannot be uploaded (the attachment keeps its file).</returns>
    public Guid? UploadFile(string fileName, IFileAttachment attachment)
    {
        var fileData = UploadFile(fileName);
        if (fileData == null)
        {
            return null;
        }

        if (attachment.GUID != null)
        {
            DeleteFile((Guid)attachment.GUID);
        }

        attachment.CRC = fileData.CRC;
        attachment.GUID = fileData.ID;

        return fileData.ID;
    }
}
