// Stand-in for Photon (PUN classic): the enums the game names.
public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

public enum CloudRegionCode { eu = 0, us = 1, asia = 2, jp = 3, none = 4, au = 5, usw = 6, sa = 7, cae = 8, kr = 9, @in = 10, cn = 13 }

/// <summary>
/// Only three of PUN's disconnect causes exist in this stub.
/// </summary>
public enum DisconnectCause { ExceptionOnConnect = 1023, DisconnectByServerTimeout = 10041, MaxCcuReached = 32757 }

public enum ConnectionState { Disconnected, Connecting, Connected, Disconnecting, InitializingApplication }

public enum ClientState { PeerCreated, ConnectingToNameServer, ConnectedToNameServer, ConnectingToMasterserver, ConnectedToMaster, JoinedLobby, Joining, Joined, Leaving, Disconnecting, Disconnected }

public enum ServerConnection { MasterServer, GameServer, NameServer }
