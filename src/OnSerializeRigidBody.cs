/// <summary>
/// Chooses which rigidbody velocities get serialized, from velocity only to all.
/// </summary>
public enum OnSerializeRigidBody
{
    OnlyVelocity = 0,
    OnlyAngularVelocity = 1,
    All = 2,
}
