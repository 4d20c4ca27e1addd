/*
 * Computes 32-bit CRC checksums of byte arrays with one CRC32 instance shared by all callers;
 * CachedFileManager uses it to tag cached files.
 */
using BELVOVEX.Tools.Security;

namespace TALDAREN.Controllers.Files;

public static class CRC
{
    #region Fields

    static readonly CRC32 calculator = new CRC32();

    #endregion Fields

    #region Methods

    public static uint GetChecksum(byte[] array)
    {
        return calculator.ComputeChecksum(array);
    }

    #endregion Methods
}
