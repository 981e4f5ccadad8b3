/// <summary>
/// Byte-backed lobby types. The values skip 1: Default is 0, SqlLobby is 2 and AsyncRandomLobby is
/// 3.
/// </summary>
public enum LobbyType : byte
{
    /// <summary>Default lobby: For matchmaking and such. When you join a lobby of this type, you will get a list of RoomInfos! This can cause a lot of initial traffic.</summary>
    Default = 0,

    /// <summary>Matchmaking lobby using a SQL database for filtering of rooms. This lobby supports property-based filters.</summary>
    SqlLobby = 2,

    AsyncRandomLobby = 3,
}
