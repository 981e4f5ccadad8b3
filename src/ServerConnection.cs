/// <summary>
/// Names the kind of Photon server the client is connected to. MasterServer is member 0, so it is
/// the default value.
/// </summary>
public enum ServerConnection
{
    MasterServer,

    /// <summary>
    /// The client is connected with a game server. Access to a room. Actions updating a room should only be sent to game servers.
    /// </summary>
    GameServer,

    /// <summary>
    /// The NameServer allows clients to find the name of the MasterServer for a region and for a specific game version.
    /// </summary>
    NameServer
}
