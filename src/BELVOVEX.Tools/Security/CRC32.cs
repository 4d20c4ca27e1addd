/*
 * Standard CRC-32 (IEEE 802.3, reflected polynomial 0xEDB88320, initial value and final XOR 0xFFFFFFFF).
 */
namespace BELVOVEX.Tools.Security
{
    /// <summary>
    /// Fills a 256-entry lookup table once in the constructor; ComputeChecksum then uses it for one
    /// lookup per input byte, so one instance serves many inputs.
    /// </summary>
    public class CRC32
    {
        private readonly uint[] table = new uint[256];

        public CRC32()
        {
            for (uint i = 0; i < 256; i++)
            {
                uint entry = i;
                for (int bit = 0; bit < 8; bit++)
                    entry = (entry & 1) != 0 ? (entry >> 1) ^ 0xEDB88320u : entry >> 1;
                table[i] = entry;
            }
        }

        public uint ComputeChecksum(byte[] bytes)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in bytes)
                crc = (crc >> 8) ^ table[(crc ^ b) & 0xFF];
            return ~crc;
        }
    }
}
