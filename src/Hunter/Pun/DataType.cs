namespace Hunter.Pun
{
    /// <summary>
    /// 数据类型：CompressInfo 按写入的值选出，DataStream 按它读写。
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
