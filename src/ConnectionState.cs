using System.Linq;

/// <summary>
/// States for the PhotonPeer class.
/// </summary>
public enum ConnectionState
{
    /// <summary>No more active connection to server.</summary>
    Disconnected,
    /// <summary>Connecting to a photon server. Still not ready to send operations.</summary>
    Connecting,
    /// <summary>Used only for UDP connections. The connection is available and operational.</summary>
    Connected,
    /// <summary>Gracefully disconnecting from game server. Still able to receive the last packages.</summary>
    Disconnecting,
    /// <summary>Initializing connection and platform support. Unable to connect until ready.</summary>
    InitializingApplication
}
