using TALDAREN.Controllers.Files;

namespace TALDAREN.Controllers.Configuration
{
    /// <summary>
    /// Abstract class that holds information to cleanup an attachment.
    /// </summary>
    public abstract class CleanupAttachmentInfo
    {
        public abstract bool Cleanup(IFileManager fileManager);
    }
}
