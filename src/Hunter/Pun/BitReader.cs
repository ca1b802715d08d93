/*
 * Reads a byte buffer bit by bit. ReInit wraps the bytes in a BitArray and resets the cursor to
 * zero, and each Read copies the next bit_size bits out and moves the cursor past them.
 */
using System;
namespace Hunter.Pun{
    public class BitReader
    {
        System.Collections.BitArray m_bit_data_array;
        int m_pos;
        public BitReader()
        {
            m_pos = 0;
        }

        public void ReInit(Byte[] data)
        {
            m_bit_data_array = new System.Collections.BitArray(data);
            m_pos = 0;
        }

        /// <summary>
        /// 读取bit
        /// </summary>
        /// <param name="bit_size">需要读取的bit长度</param>
        /// <param name="ret_data">返回数据 每8个bit作为一个byte</param>
        public void Read(int bit_size,Byte[] ret_data) {
            for (int i = 0; i < bit_size; i++)
            {
                int data_index = i / 8;
                int index = i % 8;
                // Source bit i goes to byte i/8 at bit i%8, so bit 10 sets ret_data[1] bit 2. Bits
                // are only ORed in, so ret_data needs to start zeroed.
                if (m_bit_data_array[m_pos+i]) {
                    ret_data[data_index] |= (Byte)(1<<index);
                }
            }

            m_pos += bit_size;
        }
    }
}
