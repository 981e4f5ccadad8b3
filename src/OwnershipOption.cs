/// <summary>
/// How a PhotonView's ownership may change. Fixed is member 0, so it is the default.
/// </summary>
public enum OwnershipOption
{
    /// <summary>
    /// Ownership is fixed. Instantiated objects stay with the creator, a scene photon-view with its owner.
    /// </summary>
    Fixed,

    /// <summary>
    /// Ownership can be taken away from the current owner who can't object.
    /// </summary>
    Takeover,

    /// <summary>
    /// Ownership can only be taken away from the current owner who has to agree to release it.
    /// </summary>
    Request
}
