/*
 * Packs values into a fixed-size bit buffer and turns that buffer into bytes. ReInit sizes a
 * BitArray to whole bytes and rewinds the write position. Each Write overload gets its value's
 * bytes, wraps them in a temporary BitArray and copies those bits upward from m_pos, then advances
 * m_pos. GetData then packs the BitArray eight bits per byte, lowest bit first. ReInit must be
 * called before writing, because the constructor's array holds only one bit.
 */
using System;
using System.Collections;
using System.Collections.Generic;


namespace Hunter.Pun
{
    /// <summary>
    /// 位写入器。
    /// </summary>
    public class BitWriter
    {
        /// <summary>
        /// Output list that GetData appends to. Only ReInit clears it, so each GetData call should
        /// follow its own ReInit.
        /// </summary>
        private List<byte> m_byte_data_array = null; //将二进制数组， 存储成byte的数组
        private int m_dataSize = 0;
        /// <summary>
        /// Index of the next bit to write. Nothing checks it against the array length, so writing
        /// past the size given to ReInit makes the BitArray indexer throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        private int m_pos = 0;
        private BitArray m_bit_data_array = null; //将二进制数组，存储成BitArray的形式
        private byte[] m_temp_byte_data_array = null;
        private BitArray m_temp_bit_data_array = null;

        public BitWriter()
        {
            m_byte_data_array = new List<byte>();
            m_bit_data_array = new BitArray(1);
        }

        public void ReInit(int bit_size)
        {
            // Rounds the bit count up to whole bytes. For example, 13 bits gives 1 + 1 = 2 bytes
            // and a 16-bit array, and the 3 unused tail bits stay false.
            m_dataSize = (bit_size / 8) + ((bit_size % 8) == 0 ? 0 : 1);
            m_byte_data_array.Clear();
            m_pos = 0;
            m_bit_data_array = new BitArray(m_dataSize * 8);
        }

        public void Write(bool data)
        {
            m_bit_data_array[m_pos] = data;
            m_pos++;
        }

        /// <summary>
        /// Copies only the low bit_size bits. BitConverter bytes follow machine byte order,
        /// little-endian on typical platforms, and BitArray puts bit 0 of byte 0 first. So data 5
        /// with bit_size 3 stores 1,0,1, and data 9 with bit_size 3 stores only 1,0,0, which reads
        /// back as 1.
        /// </summary>
        public void Write(int data, int bit_size)
        {
            m_temp_byte_data_array = BitConverter.GetBytes(data);
            m_temp_bit_data_array = new BitArray(m_temp_byte_data_array);
            for (int i = 0; i < bit_size; i++)
            {
                m_bit_data_array[m_pos + i] = m_temp_bit_data_array[i];
            }
            m_pos += bit_size;
        }

        /// <summary>
        /// Stores all 64 bits of the value unchanged. The double and ulong overloads do the same.
        /// </summary>
        public void Write(long data)
        {
            m_temp_byte_data_array = BitConverter.GetBytes(data);
            m_temp_bit_data_array = new BitArray(m_temp_byte_data_array);
            for (int i = 0; i < m_temp_bit_data_array.Length; i++)
            {
                m_bit_data_array[m_pos + i] = m_temp_bit_data_array[i];
            }
            m_pos += m_temp_bit_data_array.Length;
        }

        public void Write(ulong data)
        {
            m_temp_byte_data_array = BitConverter.GetBytes(data);
            m_temp_bit_data_array = new BitArray(m_temp_byte_data_array);
            for (int i = 0; i < m_temp_bit_data_array.Length; i++)
            {
                m_bit_data_array[m_pos + i] = m_temp_bit_data_array[i];
            }
            m_pos += m_temp_bit_data_array.Length;
        }


        public void Write(double data)
        {
            m_temp_byte_data_array = BitConverter.GetBytes(data);
            m_temp_bit_data_array = new BitArray(m_temp_byte_data_array);
            for (int i = 0; i < m_temp_bit_data_array.Length; i++)
            {
                m_bit_data_array[m_pos + i] = m_temp_bit_data_array[i];
            }
            m_pos += m_temp_bit_data_array.Length;
        }


        /// <summary>
        /// Writes 8 bits for each encoded byte but no length; DataStream writes the length prefix
        /// before calling this.
        /// </summary>
        public void Write(string data, CompressInfo info)
        {
            m_temp_byte_data_array = System.Text.Encoding.Default.GetBytes(data);
            m_temp_bit_data_array = new BitArray(m_temp_byte_data_array);
            for (int i = 0; i < m_temp_bit_data_array.Length; i++)
            {
                m_bit_data_array[m_pos + i] = m_temp_bit_data_array[i];
            }
            m_pos += m_temp_bit_data_array.Length;
        }

        public void Write(byte[] data, CompressInfo info)
        {
            m_temp_byte_data_array = data;
            m_temp_bit_data_array = new BitArray(m_temp_byte_data_array);
            for (int i = 0; i < m_temp_bit_data_array.Length; i++)
            {
                m_bit_data_array[m_pos + i] = m_temp_bit_data_array[i];
            }
            m_pos += m_temp_bit_data_array.Length;
        }

        /// <summary>
        /// Rebuilds bytes from the bit array, least significant bit first. For example, bits
        /// 1,0,1,0,0,0,0,0 give byte 5. It reads every bit of each rounded-up byte, so bit_size
        /// must not exceed the size given to ReInit.
        /// </summary>
        public byte[] GetData(int bit_size)
        {
            int size = bit_size / 8 + ((bit_size % 8) == 0 ? 0 : 1);
            int count = 0;
            int bit_count = 0;
            while (count < size)
            {
                m_byte_data_array.Add(0);
                if (m_bit_data_array[bit_count])
                    m_byte_data_array[count] |= 1 << 0;
                if (m_bit_data_array[bit_count + 1])
                    m_byte_data_array[count] |= 1 << 1;
                if (m_bit_data_array[bit_count + 2])
                    m_byte_data_array[count] |= 1 << 2;
                if (m_bit_data_array[bit_count + 3])
                    m_byte_data_array[count] |= 1 << 3;
                if (m_bit_data_array[bit_count + 4])
                    m_byte_data_array[count] |= 1 << 4;
                if (m_bit_data_array[bit_count + 5])
                    m_byte_data_array[count] |= 1 << 5;
                if (m_bit_data_array[bit_count + 6])
                    m_byte_data_array[count] |= 1 << 6;
                if (m_bit_data_array[bit_count + 7])
                    m_byte_data_array[count] |= 1 << 7;
                bit_count += 8;
                count++;
            }
            return m_byte_data_array.ToArray();
        }

    }
}
