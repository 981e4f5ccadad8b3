/*
 * Stand-in for Photon PUN and its server: one room in this process. Callbacks arrive in a later
 * frame, sent to every active behaviour that has the method. Instantiate loads the prefab through
 * Resources.Load and gives it a PhotonView of ours. When the host says another player joins, that
 * player's copies of our objects (same prefab and view id, not ours) enter this scene, then
 * OnPhotonPlayerConnected is sent; RPCs reach those copies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ExitGames.Client.Photon
{
    public class PhotonPeer { }
}

public class NetworkingPeer : ExitGames.Client.Photon.PhotonPeer
{
    public void SetReceivingEnabled(int group, bool enabled) { }
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public enum PhotonTargets { Others }

public class PhotonPlayer
{
    public string name;
}

public class PhotonStream { }
public class PhotonMessageInfo { }

public class PhotonView : MonoBehaviour
{
    public int viewID;
    public bool isMine;
    internal PhotonPlayer owner;

    public void RPC(string method, PhotonTargets target, params object[] args) => Deliver(method, v => !v.isMine, args);
    public void RPC(string method, PhotonPlayer player, params object[] args) => Deliver(method, v => v.owner == player, args);

    void Deliver(string method, Func<PhotonView, bool> to, object[] args)
    {
        foreach (PhotonView v in Engine.Objects.Select(o => o.GetComponent<PhotonView>()).Where(v => v != null && v.viewID == viewID && v != this && to(v)).ToArray())
            foreach (MonoBehaviour c in v.gameObject.components.OfType<MonoBehaviour>().ToArray())
                if (Engine.Method(c.GetType(), method)?.IsDefined(typeof(PunRPC), false) == true) Engine.Send(c, method, args);
    }
}

public static class PhotonNetwork
{
    public static bool connected, offlineMode;
    public static int sendRate;
    public static NetworkingPeer networkingPeer = new NetworkingPeer();
    /// <summary>Host: the server answers connects with "full".</summary>
    public static bool full;
    static bool room;
    static int lastViewID;
    static readonly List<(int frame, Action call)> later = new List<(int, Action)>();
    static readonly List<(string prefab, PhotonView view)> ours = new List<(string, PhotonView)>();

    static void Later(Action call) => later.Add((Time.frames, call));

    internal static void Tick()
    {
        foreach (var l in later.Where(l => l.frame < Time.frames).ToArray()) { later.Remove(l); l.call(); }
    }

    internal static void Reset()
    {
        Disconnect();
        full = false;
        lastViewID = 0;
    }

    public static bool ConnectUsingSettings(string gameVersion)
    {
        Later(() =>
        {
            if (full) { Engine.Broadcast("OnPhotonMaxCccuReached"); return; }
            connected = true;
            Engine.Broadcast("OnJoinedLobby");
        });
        return true;
    }

    public static void JoinRandomRoom() => Later(() => Engine.Broadcast(room ? "OnJoinedRoom" : "OnPhotonRandomJoinFailed"));

    public static void CreateRoom(string name)
    {
        room = true;
        Later(() => { Engine.Broadcast("OnCreatedRoom"); Engine.Broadcast("OnJoinedRoom"); });
    }

    public static void LoadLevel(string name) => Application.LoadLevel(name);

    public static void Disconnect()
    {
        connected = room = false;
        later.Clear();
        ours.Clear();
    }

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
    {
        GameObject o = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(prefabName), position, rotation);
        PhotonView view = o.GetComponent<PhotonView>();
        view.viewID = ++lastViewID;
        view.isMine = true;
        ours.Add((prefabName, view));
        return o;
    }

    /// <summary>Host: another player joins the room.</summary>
    public static PhotonPlayer Join(string name)
    {
        if (!room) return null;
        var player = new PhotonPlayer { name = name };
        foreach ((string prefab, PhotonView view) in ours.Where(o => o.view != null).ToArray())
        {
            PhotonView copy = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(prefab), view.transform.position, view.transform.rotation).GetComponent<PhotonView>();
            copy.viewID = view.viewID;
            copy.owner = player;
        }
        Engine.Broadcast("OnPhotonPlayerConnected", player);
        return player;
    }
}
