/// <summary>
/// Byte-backed join modes with fixed values from Default 0 through RejoinOnly 3.
/// </summary>
public enum JoinMode : byte
{
    Default = 0,
    CreateIfNotExists = 1,
    JoinOrRejoin = 2,
    RejoinOnly = 3,
}
