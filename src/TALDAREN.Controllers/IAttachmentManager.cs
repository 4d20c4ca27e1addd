using System.Collections.Generic;
using TALDAREN.Model;

namespace TALDAREN.Controllers
{
    /// <summary>
    /// The manager for attachments
    /// </summary>
    public interface IAttachmentManager<T, U> : IDBControllerBase
        where U : IFileAttachment
    {
        /// <summary>
        /// Gets the attachments.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        List<U> GetAttachments(T item);

        /// <summary>
        /// Adds an attachment.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <returns></returns>
        U AddAttachment(T item, string fileName);

        /// <summary>
        /// Deletes the attachment.
        /// </summary>
        /// <param name="item">The item.</param>
        void DeleteAttachment(U item);

        /// <summary>
        /// User name
        /// </summary>
        string UserName { get; }
    }
}
