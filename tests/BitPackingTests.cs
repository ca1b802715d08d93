using Hunter.Pun;
using Xunit;

namespace Game.Tests
{
    public class BitPackingTests
    {
        [Fact]
        public void BitReaderReadsEachByteLeastSignificantBitFirst()
        {
            var reader = new BitReader();
            reader.ReInit(new byte[] { 0b1011_0101, 0b0000_0011 });
            var low = new byte[1];
            reader.Read(3, low);
            var rest = new byte[2];
            reader.Read(10, rest);
            Assert.Equal(0b101, low[0]);
            Assert.Equal(0b0111_0110, rest[0]);
            Assert.Equal(0b00, rest[1]);
        }
    }
}
