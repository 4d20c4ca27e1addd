using System;

namespace TALDAREN.Controllers.Files;

/// <summary>
/// Basic file information.
/// </summary>
public class FileData
{
    /// <summary>
    /// The id of the file.
    /// </summary>
    public Guid ID;

    /// <summary>
    /// The CRC checksum
    /// </summary>
    public double CRC; 
    /// <summary>
    /// The file name.
    /// </summary>
    public string FileName;
    /// <summary>
    /// The file size.
    /// </summary>
    public int FileSize;

    /// <summary>
    /// Initializes a new instance of the <see cref="FileData"/> class.
    /// </summary>
    public FileData()
    {
    }
}
