using System;

namespace TALDAREN.Model
{
    /// <summary>
    /// An entity whose file lives on the file server under GUID.
    /// </summary>
    public interface IAttachment
    {
        Guid? GUID { get; set; }
    }

    /// <summary>
    /// An attachment holding a general file (document, photo, drawing file).
    /// </summary>
    public interface IGeneralFileAttachment : IAttachment
    {
    }

    /// <summary>
    /// An attachment that keeps the file's name, date, size (KB) and checksum.
    /// </summary>
    public interface IFileAttachment : IGeneralFileAttachment
    {
        string FileName { get; set; }

        DateTime? FileDate { get; set; }

        int? FileSize { get; set; }

        double? CRC { get; set; }
    }
}
