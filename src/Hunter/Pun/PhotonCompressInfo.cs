/*
 * Describes how one value is compressed for the bit stream: its DataType, the value
 * DataStream.Read returns on error, an integer range [min, max], a float step size (accuracy) and
 * the resulting width in bits. The main constructor infers the type from a sample value. It sets
 * bitSize to the bits needed to count every value in the range, after dividing by accuracy for
 * float-based types. ResetMin and ResetMax change the range and recompute the width through the
 * virtual ScaleReCalculcateBit. CompressPhotonStreamQueueInfo sums a list of entries with part of
 * it repeated arrayCount times, and CompressVectorInfo gives each vector or quaternion component
 * its own range, accuracy and width.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Hunter.Pun
{
    /// <summary>
    /// 压缩信息。
    /// </summary>
    public class CompressInfo
    {
        /// <summary>
        /// Returned by DataStream.Read when decoding fails. For every numeric type it is a boxed
        /// int 0, whatever the declared type.
        /// </summary>
        public object defaultValue;

        /// <summary>
        /// Leaves dataType at the enum's default, min and max at 0 and bitSize at 0; the subclasses
        /// build on this.
        /// </summary>
        public CompressInfo()
        {
        }

        /// <summary>
        /// With min = max = 0, the range counts 1 value and log2(1) = 0, so Short, Int, uShort and
        /// uInt get a width of 0 bits. Boolean, Byte, Long, uLong, Double and String keep their
        /// fixed or sample-based widths.
        /// </summary>
        public CompressInfo(object value) : this(value, 0, 0, 1)
        {
        }

        /// <summary>
        /// Replaces the width computed by the main constructor with a byte budget: max_byte_size 16
        /// gives 128 bits.
        /// </summary>
        public CompressInfo(object value, int max_byte_size) : this(value, 0, 0, 1)
        {
            bitSize = max_byte_size * 8;
        }

        /// <summary>
        /// The default arguments cover the full int range. With these defaults, integer types need
        /// 32 bits.
        /// </summary>
        public CompressInfo(object value, int min = int.MinValue, int max = int.MaxValue, float accuracy = 1)
        {
            if (value != null)
            {
                // The `is` checks match the exact boxed type, so an int sample is never taken for
                // a short or a long.
                if (value is bool)
                {
                    dataType = DataType.Boolean;
                    defaultValue = false;
                }
                else if (value is byte)
                {
                    dataType = DataType.Byte;
                    defaultValue = 0;
                }
                else if (value is short)
                {
                    dataType = DataType.Short;
                    defaultValue = 0;
                }
                else if (value is int)
                {
                    dataType = DataType.Int;
                    defaultValue = 0;
                }
                else if (value is long)
                {
                    dataType = DataType.Long;
                    defaultValue = 0;
                }
                else if (value is ushort)
                {
                    dataType = DataType.uShort;
                    defaultValue = 0;
                }
                else if (value is uint)
                {
                    dataType = DataType.uInt;
                    defaultValue = 0;
                }
                else if (value is ulong)
                {
                    dataType = DataType.uLong;
                    defaultValue = 0;
                }
                else if (value is float)
                {
                    dataType = DataType.Float;
                    defaultValue = 0;
                }
                else if (value is double)
                {
                    dataType = DataType.Double;
                    defaultValue = 0;
                }
                else if (value is Vector2)
                {
                    dataType = DataType.Vector2;
                    defaultValue = Vector2.zero;
                }
                else if (value is Vector3)
                {
                    dataType = DataType.Vector3;
                    defaultValue = Vector3.zero;
                }
                else if (value is string)
                {
                    dataType = DataType.String;
                    defaultValue = string.Empty;
                }
                else if (value is Quaternion)
                {
                    dataType = DataType.Quaternion;
                    defaultValue = Quaternion.identity;
                }
                else if (value is byte[])
                {
                    dataType = DataType.ByteArray;
                    defaultValue = new byte[0];
                }
                else if (value is DataType)
                {
                    // Passing a DataType value sets the type directly and uses that enum value as
                    // the default.
                    dataType = (DataType)value;
                    defaultValue = value;
                }
                else
                {
                    // Unsupported sample types fall back to Int with an error log, so their width
                    // comes from the Int range rule.
                    dataType = DataType.Int;
                    defaultValue = 0;
                    Debug.LogError("This type doesn't support!");
                }
            }
            else
            {
                // A null sample gives the Null type with 0 bits, and defaultValue stays null.
                dataType = DataType.Null;
            }
            this.min = min;
            this.max = max;
            this.accuracy = accuracy;
            switch (dataType)
            {
                case DataType.Boolean:
                    bitSize = 1;
                    break;

                case DataType.Byte:
                    bitSize = 8;
                    break;

                case DataType.Short:
                case DataType.Int:
                case DataType.uShort:
                case DataType.uInt:
                    {
                        // Counts the values in the range inclusively, using long arithmetic so
                        // that the full int range does not overflow. For example, 0..100 has 101
                        // values and needs ceil(log2 101) = 7 bits; 0..255 needs 8 bits;
                        // int.MinValue..int.MaxValue has 2^32 values and needs 32 bits.
                        long v = (long)max - (long)min;
                        if (v != long.MaxValue)
                        {
                            v += 1;
                        }
                        // v is 0 only when max is exactly one less than min; that case gets 1 bit.
                        if (v == 0)
                        {
                            bitSize = 1;
                        }
                        else
                        {
                            bitSize = Mathf.CeilToInt(Mathf.Log(v, 2));
                        }
                    }
                    break;

                case DataType.Float:
                    {
                        long range = (long)max - (long)min;
                        if (range != long.MaxValue)
                        {
                            range += 1;
                        }
                        // Counts the accuracy steps in the range. For example, 0..10 at 0.1 gives
                        // 11 / 0.1 = 110 steps, and ceil(log2 110) = 7 bits.
                        int v = Mathf.CeilToInt(range / accuracy);
                        if (v == 0)
                        {
                            bitSize = 1;
                        }
                        else
                        {
                            bitSize = Mathf.CeilToInt(Mathf.Log(v, 2));
                        }
                    }
                    break;

                case DataType.Vector2:
                    {
                        long range = (long)max - (long)min;
                        if (range != long.MaxValue)
                        {
                            range += 1;
                        }
                        int v = Mathf.CeilToInt(range / accuracy);
                        if (v == 0)
                        {
                            bitSize = 1;
                        }
                        else
                        {
                            // The per-component width is doubled, for example 7 × 2 = 14 bits.
                            // DataStream divides it by 2 again when writing and reading each
                            // component.
                            bitSize = Mathf.CeilToInt(Mathf.Log(v, 2)) * 2;
                        }
                    }
                    break;

                case DataType.Vector3:
                    {
                        long range = (long)max - (long)min;
                        if (range != long.MaxValue)
                        {
                            range += 1;
                        }
                        int v = Mathf.CeilToInt(range / accuracy);
                        if (v == 0)
                        {
                            bitSize = 1;
                        }
                        else
                        {
                            bitSize = Mathf.CeilToInt(Mathf.Log(v, 2)) * 3;
                        }
                    }
                    break;

                case DataType.Quaternion:
                    {
                        long range = (long)max - (long)min;
                        //范围加1
                        if (range != long.MaxValue)
                        {
                            range += 1;
                        }
                        int v = Mathf.CeilToInt(range / accuracy);
                        if (v == 0)
                        {
                            bitSize = 1;
                        }
                        else
                        {
                            // Four components (x, y, z, w) share one width, for example 7 × 4 = 28
                            // bits.
                            bitSize = Mathf.CeilToInt(Mathf.Log(v, 2)) * 4;
                        }
                    }
                    break;

                // These types always go as a raw 64-bit value.
                case DataType.Long:
                case DataType.uLong:
                case DataType.Double:
                    bitSize = 64;
                    break;

                // The width is taken from the sample value's length plus an 8-bit prefix. For
                // example, "abc" gives 3 × 8 + 8 = 32 bits.
                case DataType.String:
                    //string 类型是 [字节数 字节内容]
                    bitSize = ((string)value).Length * 8 + 8;
                    break;

                case DataType.ByteArray:
                    //byte [] 类型是 [字节数 字节内容]
                    bitSize = ((byte[])value).Length * 8 + 8;
                    break;

                case DataType.Null:
                    // Null entries add nothing to the total size.
                    bitSize = 0;
                    break;

                default:
                    bitSize = 0;
                    break;
            }

        }

        /// <summary>
        /// Decides which DataStream decoder Read uses.
        /// </summary>
        public DataType dataType { get; protected set; }

        public int min { get; protected set; }

        public int max { get; protected set; }

        /// <summary>
        /// Step size for float-based types; a smaller step means more steps in the range, and so
        /// more bits.
        /// </summary>
        public float accuracy { get; protected set; }

        /// <summary>
        /// Virtual so that CompressPhotonStreamQueueInfo can compute its width from its list.
        /// </summary>
        public virtual int bitSize { get; protected set; }

        /// <summary>
        /// 重设数值的下限。
        /// </summary>
        /// <param name="new_min"></param>
        public void ResetMin(int new_min)
        {
            // The width depends on the range, so writer and reader need entries with the same
            // range and hence the same bit width.
            min = new_min;
            ScaleReCalculcateBit();
        }

        /// <summary>
        /// 重设数值的上限。
        /// </summary>
        /// <param name="new_max"></param>
        public void ResetMax(int new_max)
        {
            max = new_max;
            ScaleReCalculcateBit();
        }

        /// <summary>
        /// Repeats the constructor's width rules for the current range. The String and ByteArray
        /// cases keep their existing bitSize, because no sample value is available here.
        /// </summary>
        protected virtual void ScaleReCalculcateBit()
        {
            switch (dataType)
            {
                case DataType.Boolean:
                    bitSize = 1;
                    break;

                case DataType.Byte:
                    bitSize = 8;
                    break;

                case DataType.Short:
                case DataType.Int:
                case DataType.uShort:
                case DataType.uInt:
                    {
                        long v = (long)max - (long)min;
                        if (v != long.MaxValue)
                        {
                            v += 1;
                        }
                        if (v == 0)
                        {
                            bitSize = 1;
                        }
                        else
                        {
                            bitSize = Mathf.CeilToInt(Mathf.Log(v, 2));
                        }
                    }
                    break;

                case DataType.Float:
                    {
                        long range = (long)max - (long)min;
                        if (range != long.MaxValue)
                        {
                            range += 1;
                        }
                        int v = Mathf.CeilToInt(range / accuracy);
                        if (v == 0)
                        {
                            bitSize = 1;
                        }
                        else
                        {
                            bitSize = Mathf.CeilToInt(Mathf.Log(v, 2));
                        }
                    }
                    break;

                case DataType.Vector2:
                    {
                        long range = (long)max - (long)min;
                        if (range != long.MaxValue)
                        {
                            range += 1;
                        }
                        int v = Mathf.CeilToInt(range / accuracy);
                        if (v == 0)
                        {
                            bitSize = 1;
                        }
                        else
                        {
                            bitSize = Mathf.CeilToInt(Mathf.Log(v, 2)) * 2;
                        }
                    }
                    break;

                case DataType.Vector3:
                    {
                        long range = (long)max - (long)min;
                        if (range != long.MaxValue)
                        {
                            range += 1;
                        }
                        int v = Mathf.CeilToInt(range / accuracy);
                        if (v == 0)
                        {
                            bitSize = 1;
                        }
                        else
                        {
                            bitSize = Mathf.CeilToInt(Mathf.Log(v, 2)) * 3;
                        }
                    }
                    break;
                case DataType.Quaternion:
                    {
                        long range = (long)max - (long)min;
                        //范围加1
                        if (range != long.MaxValue)
                        {
                            range += 1;
                        }
                        int v = Mathf.CeilToInt(range / accuracy);
                        if (v == 0)
                        {
                            bitSize = 1;
                        }
                        else
                        {
                            bitSize = Mathf.CeilToInt(Mathf.Log(v, 2)) * 4;
                        }
                    }
                    break;

                case DataType.Long:
                case DataType.uLong:
                case DataType.Double:
                    bitSize = 64;
                    break;

                // Keeps the width computed from the constructor's sample string.
                case DataType.String:
                    break;

                case DataType.ByteArray:
                    break;

                case DataType.Null:
                    bitSize = 0;
                    break;

                default:
                    bitSize = 0;
                    break;

            }
        }

        /// <summary>
        /// Static sum of entry widths, the same as DataStream.GetBitSize.
        /// </summary>
        public static int GetSize(List<CompressInfo> compress_list)
        {
            int bit_size = 0;
            for (int i = 0; i < compress_list.Count; i++)
            {
                bit_size += compress_list[i].bitSize;
            }
            return bit_size;
        }
    }

    /// <summary>
    /// Describes a list of entries whose first two are sent once and whose remaining entries repeat
    /// arrayCount times.
    /// </summary>
    public class CompressPhotonStreamQueueInfo : CompressInfo
    {
        public CompressPhotonStreamQueueInfo()
        {
            objectCompressList = new List<CompressInfo>();
            // The dataType setter is protected, so this subclass can set the queue type after the
            // parameterless base constructor.
            dataType = DataType.PhotonSteamQueue;
        }

        public List<CompressInfo> objectCompressList { get; protected set; }

        public override int bitSize
        {
            get
            {
                // Indexes entries 0 and 1 directly, so reading bitSize with fewer than two entries
                // throws ArgumentOutOfRangeException. For example, widths 8, 8, 16 and 32 with
                // arrayCount 3 give 16 + 48 × 3 = 160 bits.
                int typeint_size = objectCompressList[0].bitSize + objectCompressList[1].bitSize;
                int others_size = CompressInfo.GetSize(objectCompressList) - typeint_size;
                return typeint_size + others_size * arrayCount;
            }
        }

        /// <summary>
        /// Defaults to 0, in which case only the first two entries count toward the width.
        /// </summary>
        public int arrayCount;
    }

    public class CompressVectorInfo : CompressInfo
    {
        /// <summary>
        /// parameters holds one (min, max, accuracy) triplet per component, in x, y, z, w order.
        /// </summary>
        public CompressVectorInfo(object value, params object[] parameters)
        {
            // When the count is not a multiple of 3, the constructor returns early, so mins, maxs,
            // accuracys and bit_sizes stay null and bitSize stays 0.
            if ((parameters.Length % 3) != 0)
            {
                Debug.LogError("Parameters Error");
                return;
            }
            if (value != null)
            {
                if (value is Vector2)
                {
                    dataType = DataType.Vector2;
                    defaultValue = Vector2.zero;
                }
                else if (value is Vector3)
                {
                    dataType = DataType.Vector3;
                    defaultValue = Vector3.zero;
                }
                else if (value is Quaternion)
                {
                    dataType = DataType.Quaternion;
                    defaultValue = Quaternion.identity;
                }
                else
                {
                    dataType = DataType.Int;
                    defaultValue = 0;
                    Debug.LogError("This type doesn't support in this method! This ctor only for vector,Quaternion");
                }
            }
            else
            {
                dataType = DataType.Null;
            }
            int count = parameters.Length / 3;
            mins = new int[count];
            maxs = new int[count];
            accuracys = new float[count];
            bit_sizes = new int[count];
            int count2 = 0;
            // These are unboxing casts, so each min and max must be a boxed int and each accuracy
            // a boxed float. Passing 0.1 instead of 0.1f throws InvalidCastException.
            for (int i = 0; i < parameters.Length; i++)
            {
                // The index modulo 3 picks the slot, and count2 moves to the next component only
                // after its accuracy is stored.
                if (i % 3 == 0)
                    mins[count2] = (int)parameters[i];
                else if (i % 3 == 1)
                    maxs[count2] = (int)parameters[i];
                else
                    accuracys[count2++] = (float)parameters[i];
            }
            switch (dataType)
            {
                case DataType.Vector2:
                case DataType.Vector3:
                case DataType.Quaternion:
                    // Loops over the triplets supplied. DataStream reads one triplet per
                    // component, so a Vector3 needs three triplets and a Quaternion needs four.
                    for (int i = 0; i < count; i++)
                    {
                        int mmin = mins[i];
                        int mmax = maxs[i];
                        float maccuracy = accuracys[i];
                        long range = (long)mmax - (long)mmin;
                        if (range != long.MaxValue)
                        {
                            range += 1;
                        }
                        // Counts steps per component. For example, (0, 10, 0.1f) gives 110 steps
                        // and 7 bits, and (-1, 1, 0.001f) gives 3000 steps and 12 bits.
                        int v = Mathf.CeilToInt(range / maccuracy);
                        int size = 0;
                        if (v == 0)
                        {
                            size = 1;
                        }
                        else
                        {
                            size = Mathf.CeilToInt(Mathf.Log(v, 2));
                        }
                        // bitSize starts at 0 from the parameterless base constructor, so it
                        // becomes the sum of the components: three 7-bit components give 21.
                        bitSize += size;
                        bit_sizes[i] = size;
                    }
                    break;
                default:
                    bitSize = 0;
                    break;

            }
        }

        /// <summary>
        /// Lower bound for each component, indexed like bit_sizes.
        /// </summary>
        public int[] mins { get; protected set; }

        public int[] maxs { get; protected set; }

        public float[] accuracys { get; protected set; }

        public int[] bit_sizes { get; protected set; }

        /// <summary>
        /// v2,3数值的下限。
        /// </summary>
        /// <param name="new_min"></param>
        public void ResetMinX(int new_min)
        {
            // Changes only component 0 (x), then recomputes the widths of all components.
            mins[0] = new_min;
            ScaleReCalculcateBit();
        }

        /// <summary>
        /// v2,3 数值的上限。
        /// </summary>
        /// <param name="new_max"></param>
        public void ResetMaxX(int new_max)
        {
            maxs[0] = new_max;
            ScaleReCalculcateBit();
        }

        /// <summary>
        /// Rebuilds bit_sizes and the total from the current arrays; it starts from zero so the sum
        /// is not added on top of the old width.
        /// </summary>
        protected override void ScaleReCalculcateBit()
        {
            int count = mins.Length;
            //重新赋值之前先将其置零
            bitSize = 0;
            switch (dataType)
            {
                case DataType.Vector2:
                case DataType.Vector3:
                case DataType.Quaternion:
                    for (int i = 0; i < count; i++)
                    {
                        int mmin = mins[i];
                        int mmax = maxs[i];
                        float maccuracy = accuracys[i];
                        long range = (long)mmax - (long)mmin;
                        if (range != long.MaxValue)
                        {
                            range += 1;
                        }
                        int v = Mathf.CeilToInt(range / maccuracy);
                        int size = 0;
                        if (v == 0)
                        {
                            size = 1;
                        }
                        else
                        {
                            size = Mathf.CeilToInt(Mathf.Log(v, 2));
                        }
                        bitSize += size;
                        bit_sizes[i] = size;
                    }
                    break;
                default:
                    bitSize = 0;
                    break;

            }
        }
    }

}
