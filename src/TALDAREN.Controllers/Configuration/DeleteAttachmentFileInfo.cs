/*
 * Cleanup step that deletes one stored file through the file manager, identifying the file by the
 * GUID text it was given.
 */
using TALDAREN.Controllers.Files;
using System;

namespace TALDAREN.Controllers.Configuration
{
    public class DeleteAttachmentFileInfo : CleanupAttachmentInfo
    {
        public DeleteAttachmentFileInfo(String fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; }

        public override bool Cleanup(IFileManager fileManager)
        {
            // A name that does not parse as a GUID fails the cleanup without calling the file
            // manager.
            if (!Guid.TryParse(FileName, out Guid fileGuid))
            {
                return false;
            }

            return fileManager.Delete(fileGuid);
        }
    }
}
