/*
 * Bit helpers that map a position to a byte index and bit rank, and clear or test that bit.
 */
namespace Nano3Personalisation
{
    public static class BitField
    {
        public static void RetrievePosition(ushort position, ref int index, ref int rank, bool lsbFirst)
        {
            index = position / 8;
            // Example: position 13 gives index 1 and rank 5 with lsbFirst, rank 2 without.
            rank = lsbFirst ? position % 8 : 7 - position % 8;
        }

        public static byte Disable(ref byte data, byte rank)
        {
            data = (byte)(data & ~(1 << rank));
            return data;
        }

        public static bool IsTrue(byte data, byte rank)
        {
            return (data & (1 << rank)) != 0;
        }
    }
}
