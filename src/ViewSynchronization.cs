/// <summary>
/// View synchronization modes with fixed values from Off 0 to UnreliableOnChange 3.
/// </summary>
public enum ViewSynchronization
{
	Off = 0,
	ReliableDeltaCompressed = 1,
	Unreliable = 2,
	UnreliableOnChange = 3
}
