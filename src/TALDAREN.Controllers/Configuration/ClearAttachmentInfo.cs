/*
 * Cleanup step that touches no file: it runs the delegate given at construction, if there is one,
 * and always reports success.
 */
using System;
using TALDAREN.Controllers.Files;

namespace TALDAREN.Controllers.Configuration
{
    public class ClearAttachmentInfo : CleanupAttachmentInfo
    {
        public ClearAttachmentInfo(Action clearGuidDelegate)
        {
            ClearGuidDelegate = clearGuidDelegate;
        }

        private Action ClearGuidDelegate { get; }

        public override bool Cleanup(IFileManager fileManager)
        {
            ClearGuidDelegate?.Invoke();
            return true;
        }
    }
}
