/*
 * Groups two long time values, unsigned attributes and an int CRC for one file.
 */
namespace FileRecords
{
    public struct FileTimeInfo
    {
        public long CreatedUtc;
        public long ModifiedUtc;
        public uint Attributes;
        public int Crc;
    }
}
