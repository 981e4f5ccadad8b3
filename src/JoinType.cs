/*
 * Tells which of four ways a room is being entered, from create through join-or-create.
 */
using ExitGames.Client.Photon;

internal enum JoinType
{
    CreateRoom,
    JoinRoom,
    JoinRandomRoom,
    JoinOrCreateRoom
}
