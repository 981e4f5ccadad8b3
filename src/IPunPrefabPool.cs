/*
 * Lets PUN use a custom object pool. Instantiate returns a ready object for a prefab name,
 * position and rotation. Destroy receives the object just before it would be destroyed, so the
 * pool can reset and keep it.
 */
using UnityEngine;

public interface IPunPrefabPool
{
    /// <summary>
    /// Gets a new instance for a prefab. This is used by PUN and usually updates the PhotonView.instantiationID to whatever a new ID is needed.
    /// </summary>
    /// <param name="prefabId">Name of the prefab.</param>
    /// <param name="position">Position for the new object.</param>
    /// <param name="rotation">Rotation for the new object.</param>
    /// <returns>A ready-to-use object to spawn by PhotonNetwork.</returns>
    GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation);


    /// <summary>This is called immediately before destroying an object.</summary>
    /// <remarks>PUN has marked gameObject to get destroyed. The you may want to reset and then store the object in the pool.</remarks>
    /// <param name="gameObject">The instance to destroy.</param>
    void Destroy(GameObject gameObject);
}
