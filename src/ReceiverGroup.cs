/// <summary>
/// Byte-backed receiver groups: Others 0, All 1 and MasterClient 2.
/// </summary>
public enum ReceiverGroup : byte
{
    Others = 0,
    All = 1,
    MasterClient = 2,
}
