/*
 * Declares the one callback an observed component must provide, taking a PhotonStream and
 * PhotonMessageInfo.
 */
using UnityEngine;

/// <summary>
/// Defines an interface that can be used to make components "observable" by the PUN <see cref="PhotonView"/> component.
/// </summary>
/// <remarks>After implementing this interface, add the component to the <see cref="PhotonView.ObservedComponents"/> list.</remarks>
public interface IPunObservable
{
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}
