/// <summary>
/// Character movement states with fixed values from Idle 0 through Jumping 4.
/// </summary>
public enum CharacterState
{
    Idle = 0,
    Walking = 1,
    Trotting = 2,
    Running = 3,
    Jumping = 4,
}
