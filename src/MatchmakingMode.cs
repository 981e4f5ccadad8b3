/// <summary>
/// Byte-backed matchmaking modes with fixed values: FillRoom 0, SerialMatching 1 and RandomMatching
/// 2.
/// </summary>
public enum MatchmakingMode : byte
{
    /// <summary>Fills up rooms (oldest first) to get players into as few rooms as possible.</summary>
    FillRoom = 0,
    /// <summary>Distributes players across available rooms sequentially but takes filter into account. Without filter, rooms get players evenly distributed.</summary>
    SerialMatching = 1,
    /// <summary>Joins a (fully) random room.</summary>
    RandomMatching = 2,
}
