/*
 * Serializes values compactly, as described by CompressInfo entries, through a BitWriter and a
 * BitReader. On writing, integers are clamped to [min, max] and stored as an offset from min;
 * floats are turned into whole steps of accuracy; vectors and quaternions go component by
 * component; strings and byte arrays get an 8-bit length prefix. Read switches on dataType and
 * undoes each encoding, so values must be read in the same order and with the same descriptors
 * used to write them. Call ReSetWriter, usually sized with GetBitSize, before writing, and call
 * ReSetReader before reading.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Hunter.Pun
{
    /// <summary>
    /// 数据流。
    /// </summary>
    public class DataStream
    {
        BitWriter bitWriter;
        BitReader bitReader;

        public DataStream()
        {
            bitWriter = new BitWriter();
            bitReader = new BitReader();
        }

        public void ReSetWriter(int bit_size)
        {
            bitWriter.ReInit(bit_size);
        }

        public void ReSetReader(byte[] data)
        {
            bitReader.ReInit(data);
        }

        /// <summary>
        /// Sums the per-entry widths, just as CompressInfo.GetSize does. For example, an Int entry
        /// for 0..100 (7 bits) plus a Boolean (1 bit) gives 8 bits, which is one byte.
        /// </summary>
        public static int GetBitSize(List<CompressInfo> compressInfoList)
        {
            int bit_size = 0;
            for (int i = 0; i < compressInfoList.Count; i++)
            {
                CompressInfo cp = compressInfoList[i];
                bit_size += cp.bitSize;
            }
            return bit_size;
        }

        #region bitwriter region...

        private void Write(bool data)
        {
            bitWriter.Write(data);
        }

        /// <summary>
        /// Clamping keeps the offset inside the range that bitSize can hold. For example, with min
        /// -50 and max 50, data 70 is clamped to 50 and stored as v = 100 in 7 bits; ReadInt adds
        /// min back and returns 50.
        /// </summary>
        private void Write(int data, CompressInfo info)
        {
            if (data < info.min)
            {
                data = info.min;
            }
            else if (data > info.max)
            {
                data = info.max;
            }
            int v = data - info.min;
            bitWriter.Write(v, info.bitSize);
        }

        /// <summary>
        /// Always writes 64 bits and ignores info's range, which matches ReadLong's fixed 64-bit
        /// read.
        /// </summary>
        private void Write(long data, CompressInfo info)
        {
            bitWriter.Write(data);
        }

        private void Write(ulong data, CompressInfo info)
        {
            bitWriter.Write(data);
        }

        /// <summary>
        /// 压缩float，但是解压会有一定误差。
        /// </summary>
        /// <param name="data"></param>
        /// <param name="info"></param>
        private void Write(float data, CompressInfo info)
        {
            if (data < info.min)
            {
                data = info.min;
            }
            else if (data > info.max)
            {
                data = info.max;
            }

            // Rounds up to a whole number of accuracy steps above min. For example, with min 0 and
            // accuracy 0.1, data 3.14 gives CeilToInt(31.4) = 32, which reads back as 3.2. Decoded
            // values can therefore be up to one step high.
            int result = Mathf.CeilToInt((data - info.min) / info.accuracy);

            // A plain CompressInfo for a vector holds the width of all its components together, so
            // this divides by the component count. For example, a Vector3 of 21 bits writes 7 bits
            // per component. ReadFloat(CompressInfo) applies the same division.
            if (info.dataType == DataType.Float)
            {
                bitWriter.Write(result, info.bitSize);
            }
            else if (info.dataType == DataType.Vector2)
            {
                bitWriter.Write(result, info.bitSize / 2);
            }
            else if (info.dataType == DataType.Vector3)
            {
                bitWriter.Write(result, info.bitSize / 3);
            }
            else if (info.dataType == DataType.Quaternion)
            {
                bitWriter.Write(result, info.bitSize / 4);
            }
            else
            {
                bitWriter.Write(result, info.bitSize);
            }
        }

        /// <summary>
        /// Per-component version used with CompressVectorInfo arrays; it pairs with ReadFloat(min,
        /// max, accuracy, bit_size).
        /// </summary>
        private void Write(float data, int min, int max, float accuracy, int bit_size)
        {
            if (data < min)
            {
                data = min;
            }
            else if (data > max)
            {
                data = max;
            }
            int result = Mathf.CeilToInt((data - min) / accuracy);
            bitWriter.Write(result, bit_size);
        }

        private void Write(double data, CompressInfo info)
        {
            bitWriter.Write(data);
        }

        /// <summary>
        /// With a CompressVectorInfo, each component uses its own range, accuracy and width.
        /// Otherwise every component shares info, whose bitSize is split by Write(float, info).
        /// ReadVector2 must pick the same branch.
        /// </summary>
        private void Write(Vector2 data, CompressInfo info)
        {
            if (info is CompressVectorInfo)
            {
                CompressVectorInfo ci = (CompressVectorInfo)info;
                Write(data.x, ci.mins[0], ci.maxs[0], ci.accuracys[0], ci.bit_sizes[0]);
                Write(data.y, ci.mins[1], ci.maxs[1], ci.accuracys[1], ci.bit_sizes[1]);
            }
            else
            {
                Write(data.x, info);
                Write(data.y, info);
            }
        }

        private void Write(Vector3 data, CompressInfo info)
        {
            if (info is CompressVectorInfo)
            {
                CompressVectorInfo ci = (CompressVectorInfo)info;
                Write(data.x, ci.mins[0], ci.maxs[0], ci.accuracys[0], ci.bit_sizes[0]);
                Write(data.y, ci.mins[1], ci.maxs[1], ci.accuracys[1], ci.bit_sizes[1]);
                Write(data.z, ci.mins[2], ci.maxs[2], ci.accuracys[2], ci.bit_sizes[2]);
            }
            else
            {
                Write(data.x, info);
                Write(data.y, info);
                Write(data.z, info);
            }
        }

        private void Write(string data, CompressInfo info)
        {
            // The length prefix is the encoded byte count, in 8 bits, so only the low byte of a
            // length above 255 is kept. The reader uses this prefix to know how many bytes follow.
            bitWriter.Write(System.Text.Encoding.Default.GetByteCount(data), 8);
            // The byte count written just before this tells ReadString how many 8-bit groups to
            // read.
            bitWriter.Write(data, info);
        }

        private void Write(Quaternion data, CompressInfo info)
        {
            if (info is CompressVectorInfo)
            {
                CompressVectorInfo ci = (CompressVectorInfo)info;
                Write(data.x, ci.mins[0], ci.maxs[0], ci.accuracys[0], ci.bit_sizes[0]);
                Write(data.y, ci.mins[1], ci.maxs[1], ci.accuracys[1], ci.bit_sizes[1]);
                Write(data.z, ci.mins[2], ci.maxs[2], ci.accuracys[2], ci.bit_sizes[2]);
                Write(data.w, ci.mins[3], ci.maxs[3], ci.accuracys[3], ci.bit_sizes[3]);
            }
            else
            {
                Write(data.x, info);
                Write(data.y, info);
                Write(data.z, info);
                Write(data.w, info);
            }
        }

        /// <summary>
        /// Only the low byte of the length is stored. For example, a 300-byte array gets the prefix
        /// 44, and ReadByteArray then reads 44 bytes.
        /// </summary>
        private void Write(byte[] data, CompressInfo info)
        {
            bitWriter.Write(data.Length, 8);
            bitWriter.Write(data, info);
        }

        /// <summary>
        /// Pass the same bit count that was given to ReSetWriter so that GetData reads only bits
        /// that exist.
        /// </summary>
        public byte[] GetWriteData(int bite_size)
        {
            return bitWriter.GetData(bite_size);
        }

        #endregion

        #region read...

        /// <summary>
        /// Dispatches on info.dataType to the matching decoder, which consumes bits in the order
        /// the writer produced them. Any exception is logged and replaced by info.defaultValue.
        /// </summary>
        public object Read(CompressInfo info)
        {
            try
            {
                switch (info.dataType)
                {
                    case DataType.Boolean:
                        return ReadBool();

                    case DataType.Byte:
                        return ReadByte();

                    case DataType.Short:
                        return ReadShort(info);

                    case DataType.uShort:
                        return ReadUShort(info);

                    case DataType.Int:
                        return ReadInt(info);

                    case DataType.uInt:
                        return ReadUInt(info);

                    case DataType.Long:
                        return ReadLong(info);

                    case DataType.uLong:
                        return ReadULong(info);

                    case DataType.Float:
                        return ReadFloat(info);

                    case DataType.Double:
                        return ReadDouble(info);

                    case DataType.Vector2:
                        return ReadVector2(info);

                    case DataType.Vector3:
                        return ReadVector3(info);

                    case DataType.Quaternion:
                        return ReadQuaternion(info);

                    case DataType.String:
                        return ReadString(info);

                    case DataType.ByteArray:
                        return ReadByteArray(info);

                    // Returns null without reading any bits, as the Null case does.
                    case DataType.PhotonSteamQueue:
                        return null;

                    case DataType.Null:
                        return null;

                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Read data error " + ex);
                return info.defaultValue;
            }
            // Reached only for a dataType that has no case above.
            Debug.LogError("This type doesn't support!");
            return info.defaultValue;
        }

        /// <summary>
        /// Reads a single bit into a one-byte buffer; BitConverter.ToBoolean is true when that byte
        /// is nonzero.
        /// </summary>
        private object ReadBool()
        {
            byte[] ret = new byte[1];
            bitReader.Read(1, ret);
            return BitConverter.ToBoolean(ret, 0);
        }

        private object ReadByte()
        {
            byte[] ret = new byte[1];
            bitReader.Read(8, ret);
            return ret[0];
        }

        /// <summary>
        /// ToInt16 uses only the first two buffer bytes. The result is boxed as int, not short,
        /// because min is added to it.
        /// </summary>
        private object ReadShort(CompressInfo info)
        {
            byte[] ret = new byte[4];
            bitReader.Read(info.bitSize, ret);
            int v = BitConverter.ToInt16(ret, 0);
            return v + info.min;
        }

        private object ReadUShort(CompressInfo info)
        {
            byte[] ret = new byte[4];
            bitReader.Read(info.bitSize, ret);
            int v = (int)BitConverter.ToUInt16(ret, 0);
            return v + info.min;
        }

        private object ReadInt(CompressInfo info)
        {
            byte[] ret = new byte[4];
            bitReader.Read(info.bitSize, ret);
            int v = BitConverter.ToInt32(ret, 0);
            return v + info.min;
        }

        /// <summary>
        /// In C#, uint plus int is computed as long, so this returns a boxed long.
        /// </summary>
        private object ReadUInt(CompressInfo info)
        {
            byte[] ret = new byte[4];
            bitReader.Read(info.bitSize, ret);
            uint v = BitConverter.ToUInt32(ret, 0);
            return v + info.min;
        }

        /// <summary>
        /// Always reads 64 bits and ignores info, mirroring Write(long).
        /// </summary>
        private object ReadLong(CompressInfo info)
        {
            byte[] ret = new byte[8];
            bitReader.Read(64, ret);
            return BitConverter.ToInt64(ret, 0);
        }

        private object ReadULong(CompressInfo info)
        {
            byte[] ret = new byte[8];
            bitReader.Read(64, ret);
            return BitConverter.ToUInt64(ret, 0);
        }

        /// <summary>
        /// Chooses the same per-component width as Write(float, info), then decodes min + steps ×
        /// accuracy. For example, 32 steps of 0.1 from min 0 give 3.2.
        /// </summary>
        private object ReadFloat(CompressInfo info)
        {
            int count = 0;
            if (info.dataType == DataType.Float)
            {
                count = info.bitSize;
            }
            else if (info.dataType == DataType.Vector2)
            {
                count = info.bitSize / 2;
            }
            else if (info.dataType == DataType.Vector3)
            {
                count = info.bitSize / 3;
            }
            else if (info.dataType == DataType.Quaternion)
            {
                count = info.bitSize / 4;
            }
            else
            {
                count = info.bitSize;
            }
            byte[] ret = new byte[4];
            bitReader.Read(count, ret);
            int v = BitConverter.ToInt32(ret, 0);
            return info.min + v * info.accuracy;
        }

        private object ReadFloat(int min, int max, float accuracy, int bit_size)
        {
            byte[] ret = new byte[4];
            bitReader.Read(bit_size, ret);
            int v = BitConverter.ToInt32(ret, 0);
            return min + v * accuracy;
        }

        private object ReadDouble(CompressInfo info)
        {
            byte[] ret = new byte[8];
            bitReader.Read(64, ret);
            return BitConverter.ToDouble(ret, 0);
        }

        /// <summary>
        /// Picks the CompressVectorInfo branch or the shared-info branch the same way
        /// Write(Vector2) does, so writer and reader must use the same descriptor type.
        /// </summary>
        private object ReadVector2(CompressInfo info)
        {
            Vector2 vector = Vector2.zero;
            if (info is CompressVectorInfo)
            {
                CompressVectorInfo vi = (CompressVectorInfo)info;
                vector.x = (float)ReadFloat(vi.mins[0], vi.maxs[0], vi.accuracys[0], vi.bit_sizes[0]);
                vector.y = (float)ReadFloat(vi.mins[1], vi.maxs[1], vi.accuracys[1], vi.bit_sizes[1]);
            }
            else
            {
                vector.x = (float)ReadFloat(info);
                vector.y = (float)ReadFloat(info);
            }
            return vector;
        }

        private object ReadVector3(CompressInfo info)
        {
            Vector3 vector = Vector3.zero;
            if (info is CompressVectorInfo)
            {
                CompressVectorInfo vi = (CompressVectorInfo)info;
                vector.x = (float)ReadFloat(vi.mins[0], vi.maxs[0], vi.accuracys[0], vi.bit_sizes[0]);
                vector.y = (float)ReadFloat(vi.mins[1], vi.maxs[1], vi.accuracys[1], vi.bit_sizes[1]);
                vector.z = (float)ReadFloat(vi.mins[2], vi.maxs[2], vi.accuracys[2], vi.bit_sizes[2]);
            }
            else
            {
                vector.x = (float)ReadFloat(info);
                vector.y = (float)ReadFloat(info);
                vector.z = (float)ReadFloat(info);
            }
            return vector;
        }

        private object ReadQuaternion(CompressInfo info)
        {
            // Starts from identity, but the branch below overwrites all four components.
            Quaternion quaternion = Quaternion.identity;
            if (info is CompressVectorInfo)
            {
                CompressVectorInfo qi = (CompressVectorInfo)info;
                quaternion.x = (float)ReadFloat(qi.mins[0], qi.maxs[0], qi.accuracys[0], qi.bit_sizes[0]);
                quaternion.y = (float)ReadFloat(qi.mins[1], qi.maxs[1], qi.accuracys[1], qi.bit_sizes[1]);
                quaternion.z = (float)ReadFloat(qi.mins[2], qi.maxs[2], qi.accuracys[2], qi.bit_sizes[2]);
                quaternion.w = (float)ReadFloat(qi.mins[3], qi.maxs[3], qi.accuracys[3], qi.bit_sizes[3]);
            }
            else
            {
                quaternion.x = (float)ReadFloat(info);
                quaternion.y = (float)ReadFloat(info);
                quaternion.z = (float)ReadFloat(info);
                quaternion.w = (float)ReadFloat(info);
            }
            return quaternion;
        }

        /// <summary>
        /// Reads the one-byte length, then that many bytes, and decodes them with Encoding.Default
        /// like the writer. A length of 0 returns an empty string.
        /// </summary>
        private object ReadString(CompressInfo info)
        {
            byte l = (byte)ReadByte();
            byte[] sv = new byte[l];
            bitReader.Read(l * 8, sv);
            return System.Text.Encoding.Default.GetString(sv);
        }

        private object ReadByteArray(CompressInfo info)
        {
            byte l = (byte)ReadByte();
            byte[] bv = new byte[l];
            bitReader.Read(l * 8, bv);
            return bv;
        }

        /// <summary>
        /// Rounds bits up to whole bytes: 13 gives 2, and 16 gives 2.
        /// </summary>
        private int Bit2Byte(int bit_size)
        {
            return (bit_size / 8) + ((bit_size % 8) > 0 ? 1 : 0);
        }
        #endregion
    }
}
