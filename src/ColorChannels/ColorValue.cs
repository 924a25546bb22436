/*
 * Holds one color as four byte channels, each ranging 0 to 255.
 */
namespace ColorChannels
{
    public struct ColorValue
    {
        public byte Red;
        public byte Green;
        public byte Blue;
        public byte Alpha;
    }
}
