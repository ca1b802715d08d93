namespace Hunter.Pun
{
    /// <summary>
    /// The kind of a value a CompressInfo describes: it picks the bit size and how DataStream
    /// writes and reads the value. Null and PhotonSteamQueue take no bits.
    /// </summary>
    public enum DataType
    {
        Null,
        Boolean,
        Byte,
        Short,
        uShort,
        Int,
        uInt,
        Long,
        uLong,
        Float,
        Double,
        Vector2,
        Vector3,
        Quaternion,
        String,
        ByteArray,
        PhotonSteamQueue,
    }
}
