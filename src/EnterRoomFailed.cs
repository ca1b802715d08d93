namespace Solvenex
{
    /// <summary>
    /// Why entering a lobby or room failed, as the lobby controllers report it to
    /// OnLobbyEnterFailed and InvitedToPlayJoinRoomFailedEventCallback.
    /// </summary>
    public enum EnterRoomFailed
    {
        RoomJoinFailed,
        RoomNotExit,
        RoomFulled,
        GameFull,
    }
}
