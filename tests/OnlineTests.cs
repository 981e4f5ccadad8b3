/*
 * Tests of online play drive the game through command strings passed to Do, then check the scene,
 * the Photon connection and the spawned cars. Every test clicks Menu GoOnline and steps frames
 * before asserting. The "full" and "join Alice" commands set up a full server or a second player,
 * and the third test buys, equips and paints parts first so the remote copy's look can be
 * compared.
 */
using UnityEngine;
using Xunit;

public class OnlineTests : Play
{
    [Fact]
    public void GoingOnlineJoinsARoomAndSpawnsOurCarThroughPhoton()
    {
        Do("click Menu GoOnline");
        Assert.True(Shown("Loading"));
        Do("step 5");
        Assert.Equal(("DriftTrack2", true), (Engine.scene, PhotonNetwork.connected));
        PhotonView view = Player.GetComponent<PhotonView>();
        // Our car must be owned locally and hold view ID 1.
        Assert.Equal((true, 1, true), (view.isMine, view.viewID, Player.isOnline));
    }

    [Fact]
    public void AFullServerHidesTheLoadingPanel()
    {
        // "full" comes before the click, so the join meets a full server and the game is expected
        // back at the menu, disconnected.
        Do("full", "click Menu GoOnline", "step 3");
        Assert.False(Shown("Loading"));
        Assert.Equal(("menu", false), (Engine.scene, PhotonNetwork.connected));
    }

    [Fact]
    public void AJoiningPlayerGetsOurLookNameAndPosition()
    {
        Rich();
        // HUE 240 with S and V at 1 is pure blue, which becomes the Color(0, 0, 1) checked on the
        // copy below.
        Do("click Menu BuyCar", "click Menu Go_eShop Exhaust", "click Menu BuyPartNow SportExhaust", "click Menu OkBuy",
            "click Menu Go_eShop Rims", "click Menu BuyPartNow MeshRims", "click Menu OkBuy", "click Menu GoBack", "click Menu GoTuningMenu",
            "click Menu EquipPart Exhaust/SportExhaust/0", "click Menu EquipPart Rims/MeshRims/1", "click Menu GoBack",
            "click Menu GoPaintMenu", "click Menu SetS 1", "click Menu SetV 1", "click Menu SetHUE 240", "click Menu SaveColor",
            "click Menu GoOnline", "step 5", "join Alice", "step");
        // The joined player's copy of our car must not be owned by us, must be kinematic and must
        // have both colliders off.
        Car copy = Obj("Coupe(Clone)#2").GetComponent<Car>();
        Assert.False(copy.isMine);
        Assert.True(copy.GetComponent<Rigidbody>().isKinematic);
        Assert.False(copy.GetComponent<BoxCollider>().enabled || copy.transform.Find("Roof").GetComponent<BoxCollider>().enabled);
        Assert.Equal(PlayerPrefs.GetString("PlayerName"), copy.transform.Find("player_info(Clone)/name").GetComponent<TextMesh>().text);
        Assert.Equal(new Color(0, 0, 1), copy.BodyColor);
        Assert.True(copy.transform.Find("FL/Wheel/WHEEL/Rims/Rims/Rim1").gameObject.activeSelf);
        Assert.True(copy.transform.Find("Exhaust/SportExhaust").gameObject.activeSelf);
        Assert.False(copy.transform.Find("Exhaust/Stock").gameObject.activeSelf);

        // After sliding, the copy trails our car, its z lying between 0.5 and ours, and keeps
        // moving forward.
        Do("slide 0 20", "step 5");
        float z = copy.transform.position.z;
        Assert.InRange(z, 0.5f, Player.transform.position.z);
        Do("step 5");
        Assert.True(copy.transform.position.z > z);
        Transform tag = copy.transform.Find("player_info(Clone)");
        // The name tag must face the main camera to within 0.001.
        Assert.True(Vector3.Distance(tag.forward, (Camera.main.transform.position - tag.position).normalized) < 0.001f);
        Assert.True(copy.transform.Find("Model").gameObject.activeSelf);
        // After 250 more steps the copy's model and shadow are expected hidden.
        Do("step 250");
        Assert.False(copy.transform.Find("Model").gameObject.activeSelf || copy.transform.Find("shadow").gameObject.activeSelf);
    }

    [Fact]
    public void BackToMenuLeavesTheRoom()
    {
        Do("click Menu GoOnline", "step 5", "click TouchControl BackToMenu", "step");
        Assert.Equal(("menu", false), (Engine.scene, PhotonNetwork.connected));
        // A join after BackToMenu reports "not in a room", showing the room was left.
        Assert.Equal("not in a room", Do("join Alice"));
    }
}
