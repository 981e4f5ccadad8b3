/*
 * Plays the example's tracks through scripted commands and checks what the car, dash, drift score,
 * pickups, checkpoint game, race, cameras and music do. Each test first sets or buys what it needs
 * through menu clicks. Drive then loads a track and runs five frames so the car is in place. After
 * that the test sends key, touch, slide and step commands and reads the resulting objects, texts
 * and PlayerPrefs. The assertions take 12000 as the starting cash, so each payout is checked as
 * 12000 plus the expected amount.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TrackTests : Play
{
    /// <summary>
    /// The five steps after loading give the track time to spawn its cars before any check runs.
    /// </summary>
    void Drive(string track = "DriftTrack2") => Do("click Menu GoTrack " + track, "step 5");
    static DriftScore Score => Get<DriftScore>("DriftScore");
    /// <summary>
    /// Each spot is the world position of one child of CityItemSpots, in child order.
    /// </summary>
    static Vector3[] Spots => Enumerable.Range(0, Obj("CityItemSpots").transform.childCount).Select(i => Obj("CityItemSpots").transform.GetChild(i).position).ToArray();

    [Fact]
    public void TheSavedCarSpawnsAtTheSpawnPointWithTheTracksLightsAndSnow()
    {
        Do("click Menu NextCar", "click Menu BuyCar");
        Drive();
        // The bought car is saved and reappears on the track as Roadster(Clone), exactly at Spawn
        // and with no snow on the day track.
        Assert.Equal(("Roadster(Clone)", Obj("Spawn").transform.position, 0f), (Player.name, Player.transform.position, Player.Snow));
        Assert.False(Player.transform.Find("Headlights").gameObject.activeSelf);
        // The day track's rear grip is kept so the night track's value can be compared with it.
        float grip = Player.RL.forwardFriction.stiffness;
        // One step after BackToMenu lets the scene change finish before the next Drive.
        Do("click TouchControl BackToMenu", "step");
        Drive("DriftTrack2Night");
        Assert.Equal(("Roadster(Clone)", 0.6f), (Player.name, Player.Snow));
        Assert.True(Player.transform.Find("Headlights").gameObject.activeSelf);
        // The night track divides rear forward stiffness by 1.6, so a stiffness of 1.6 becomes
        // 1.0. The check uses four decimals.
        Assert.Equal(grip / 1.6f, Player.RL.forwardFriction.stiffness, 4);
    }

    [Fact]
    public void TheKeyboardDrivesBrakesAndShifts()
    {
        Drive();
        Car car = Player;
        float pitch = car.RevEngineSound.pitch;
        // 150 steps of throttle must raise the engine pitch, pass speed 40 and let the automatic
        // box reach third gear.
        Do("key W", "step 150");
        Assert.True(car.RevEngineSound.pitch > pitch && car.Speed > 40 && car.gear >= 3);
        // The speed sample is taken one step into braking, and ten more steps must lower it.
        Do("keyup W", "key S", "step");
        float speed = car.Speed;
        Do("step 10");
        Assert.True(car.Speed < speed);
        Assert.True(car.Brakes.activeSelf);
        Do("keyup S", "key Space");
        Assert.Equal(1, car.EBrakeValue);
        // G switches to the manual box. LeftShift then shifts up and LeftControl shifts down, each
        // within five steps.
        Do("keyup Space", "key G");
        Assert.False(car.AutoGearBox);
        int gear = car.gear;
        Do("keyup G", "key LeftShift", "step 5");
        Assert.Equal(gear + 1, car.gear);
        Do("keyup LeftShift", "key LeftControl", "step 5");
        Assert.Equal(gear, car.gear);
        Do("key L");
        Assert.True(car.LaunchControl);
    }

    [Fact]
    public void BrakingAtAStandstillReversesAndThrottleGoesForwardAgain()
    {
        Drive();
        // Holding brake from a standstill for 50 steps engages reverse. Gear reads -1, the dash
        // shows R, and the car moves along negative z.
        Do("key S", "step 50");
        Assert.Equal((-1, "R"), (Player.gear, Text("Dash/gear")));
        Assert.True(Player.GetComponent<Rigidbody>().velocity.z < -1);
        // The car coasts for 100 steps with no input, then 100 steps of throttle must bring back a
        // forward gear and motion along positive z.
        Do("keyup S", "step 100", "key W", "step 100");
        Assert.True(Player.gear > 0 && Player.GetComponent<Rigidbody>().velocity.z > 1);
    }

    [Fact]
    public void TiltSteersAndTheTouchButtonsDriveAManualBox()
    {
        // These choices are saved before Drive so the track reads them at load: tilt steering, the
        // manual box and touch controls for Android.
        Do("click Menu SetControlsMode 0", "click Menu SetGearboxMode 1", "platform Android");
        Drive();
        Assert.True(Shown("Tilt_Controls") && !Shown("Arrows_Controls") && Shown("ShiftUpButton") && Shown("ShiftDownButton"));
        Assert.False(Player.AutoGearBox);
        // A tilt of 0.3 gives a steer value of 0.6, twice the tilt, in this mode.
        Do("tilt 0.3", "click TouchControl SetThrottle 1", "key W", "step 50");
        Assert.Equal(0.6f, Player.SteerValue, 4);
        Assert.True(Player.Speed > 10);
        int gear = Player.gear;
        Do("click TouchControl ShiftUp", "step 5");
        Assert.Equal(gear + 1, Player.gear);
        Do("click TouchControl ShiftDown", "step 5");
        Assert.Equal(gear, Player.gear);
    }

    [Fact]
    public void TheArrowPanelSteersBrakesAndHoldsTheHandbrake()
    {
        // On Android with no saved choices, the track shows the arrow panel and keeps the
        // automatic box.
        Do("platform Android");
        Drive();
        Assert.True(!Shown("Tilt_Controls") && Shown("Arrows_Controls") && !Shown("ShiftUpButton"));
        Assert.True(Player.AutoGearBox);
        // The panel's axis of -1 wins over the tilt of 0.3, so steering reads -1.
        Do("tilt 0.3", "click TouchControl SetAxis -1", "click TouchControl SetBrake 1", "click TouchControl SetEbrake 1");
        Assert.Equal((-1f, 1f, 1f), (Player.SteerValue, Player.BrakeValue, Player.EBrakeValue));
    }

    [Fact]
    public void TheCarTakesItsPartsColoursAndRatiosOntoTheTrack()
    {
        // Rich provides enough money for the car and all three parts.
        Rich();
        // EquipPart paths end in slot indices 0, 1 and 2. Hue 0 with full saturation and value
        // saves pure red.
        Do("click Menu BuyCar", "click Menu Go_eShop Turbo", "click Menu BuyPartNow SmallTurbo", "click Menu OkBuy",
            "click Menu Go_eShop Coilovers", "click Menu BuyPartNow TrackCoilovers", "click Menu OkBuy",
            "click Menu Go_eShop Rims", "click Menu BuyPartNow SpokeRims", "click Menu OkBuy", "click Menu GoBack",
            "click Menu GoTuningMenu", "click Menu EquipPart Turbo/SmallTurbo/0", "click Menu EquipPart Coilovers/TrackCoilovers/1",
            "click Menu EquipPart Rims/SpokeRims/2", "click Menu GoSetupMenu", "click Menu Set1Gear 3.9", "click Menu GoBack", "click Menu GoBack",
            "click Menu GoPaintMenu", "click Menu SetS 1", "click Menu SetV 1", "click Menu SetHUE 0", "click Menu SaveColor");
        Drive();
        Car car = Player;
        // The small turbo gives 63 THP and a turbo_bar of 60/210, about 0.286.
        Assert.Equal((63, true, 60 / 210f, 3.9f), (car.THP, car.Turbo, car.turbo_bar, car.gears[0]));
        // The track coilovers shorten suspension to 0.3 / (1 + 2/6) = 0.225.
        Assert.Equal(0.3f / (1 + 2 / 6f), car.RL.suspensionDistance, 4);
        Assert.True(car.transform.Find("FL/Wheel/WHEEL/Rims/Rims/Rim2").gameObject.activeSelf);
        Assert.True(car.transform.Find("Turbo/SmallTurbo").gameObject.activeSelf);
        Assert.Equal(new Color(1, 0, 0), car.body_paints[0].materials[0].color);

        Do("key W", "step 150");
        Assert.True(car.TurboSound.volume > 0.1f && car.BackfireSound.plays > 0);
        float boost = Get<Image>("boost_bar").fillAmount;
        Assert.True(boost > 0.1f);
        // The boost text is fill / 1.25 * turbo_bar * 2 with one decimal. For example, fill 0.5
        // gives 0.5 / 1.25 * 0.2857 * 2 ≈ 0.23, shown as "0.2".
        Assert.Equal((boost / 1.25f * car.turbo_bar * 2).ToString("F1"), Text("Dash/boost"));
        int blowOffs = car.BOVSound.plays;
        // Lifting off the throttle for one step plays the blow-off sound exactly once.
        Do("keyup W", "step");
        Assert.Equal(blowOffs + 1, car.BOVSound.plays);
    }

    [Fact]
    public void TheDashShowsSpeedGearRpmAndThrottle()
    {
        Drive();
        Assert.Equal("1", Text("Dash/gear"));
        Do("key W", "step 100");
        Car car = Player;
        // The dash speed is car.Speed * 1.4, at most 2 lower. Speed 50 must show between 68 and
        // 70.
        Assert.InRange(float.Parse(Text("Dash/speed")), car.Speed * 1.4f - 2, car.Speed * 1.4f);
        // The needle angle is 112 - pitch * 160, wrapped into 0..360, within 2 degrees. Pitch 1
        // gives -48, which wraps to 312.
        Assert.InRange(Obj("rpm_arrow").transform.localEulerAngles.z, (112 - car.RevEngineSound.pitch * 160 + 360) % 360 - 2, (112 - car.RevEngineSound.pitch * 160 + 360) % 360 + 2);
        Assert.InRange(((RectTransform)Obj("power_band").transform).sizeDelta.y, 30, 31);
        // Releasing the throttle and holding the handbrake shrinks the power band from about 30 to
        // between 2 and 3.
        Do("keyup W", "key Space", "step 50");
        Assert.InRange(((RectTransform)Obj("power_band").transform).sizeDelta.y, 2, 3);
    }

    [Fact]
    public void ASlideAtSpeedScoresCombosAndPaysWhenItEnds()
    {
        Drive();
        // The test's title and its next test show the slide needs sideways motion and speed. Fifty
        // steps into such a slide, a drift is running with combo x1.
        Do("key W", "step 150", "keyup W", "slide 8 20", "step 50");
        Assert.True(Score.drifting);
        Assert.Equal(("DRIFT!", "x1"), (Text("bonus"), Text("combo")));
        Do("step 120");
        // After 170 steps of drifting, the bonus reads 3.40 sec, which is 170 × 0.02 s. The combo
        // has reached x2.
        Assert.Equal(("3.40 sec DRIFT!", "x2"), (Text("bonus"), Text("combo")));
        Do("slide 0 20", "step");
        Assert.False(Score.drifting);
        // The payout is temp_score / 100 with integer division, so 34567 pays 345.
        int earned = Score.temp_score / 100;
        Assert.True(earned > 0);
        Do("step 155");
        // The money arrives 155 steps after the drift ends. Then the score resets to 0 and the
        // combo to 1.
        Assert.Equal((12000 + earned, "Cash Earned: " + earned + "$", 0, 1), (Cash, Text("DriftScore/cash"), Score.temp_score, Score.combo));
    }

    [Fact]
    public void OnlyASidewaysSlideAtSpeedInAForwardGearIsADrift()
    {
        Drive();
        // "slide 8 4" is too slow to count, and "slide 0 20" is fast but not sideways. Only "slide
        // 8 20" starts a drift.
        Do("slide 8 4", "step 5");
        Assert.False(Score.drifting);
        Do("key W", "step 150", "keyup W", "slide 0 20", "step 5");
        Assert.False(Score.drifting);
        Do("slide 8 20", "step 5");
        Assert.True(Score.drifting);
        // After switching to the manual box, the test shifts down until the gear is no longer
        // forward, which ends the drift.
        Do("key G", "keyup G");
        while (Player.gear > 0) Do("key LeftControl", "keyup LeftControl", "step 5");
        Assert.False(Score.drifting);
    }

    [Fact]
    public void LongDriftsAndBigCombosPayTheirPrizesOnce()
    {
        Drive();
        // 510 steps of drifting is 10.2 s and earns the 10 sec achievement. Its prize is already
        // in the 16000 checked right after the drift ends, 155 steps before the drift payout.
        Do("key W", "step 150", "keyup W", "slide 8 20", "step 510", "slide 0 20", "step");
        Assert.Equal(("10 sec DRIFT!", "+3000$"), (Text("Achievement/name"), Text("Achievement/prize")));
        Assert.Equal(16000, Cash);
        Do("step 155", "slide 8 20");
        int cash = Cash;
        while (Score.combo < 40) Do("step 10");
        Do("slide 0 20", "step");
        Assert.Equal(40, Score.combo);
        Assert.Equal(("UNREAL DRIFT!", cash + 9000), (Text("Achievement/name"), Cash));
        int earned = Score.temp_score / 100;
        Do("step 155");
        // After the payout, cash grows only by the drift money, so the prize is not paid again.
        Assert.Equal(cash + 9000 + earned, Cash);
    }

    [Fact]
    public void CityPickupsStandAtTheSpotsAndPayOnce()
    {
        Drive();
        // Pickups are clones, so they are found by clone name in Engine.Objects.
        var items = Engine.Objects.Where(o => o.name == "CashItem(Clone)" || o.name == "MysteryBox(Clone)").ToArray();
        Assert.NotEmpty(items);
        // Every cash item and mystery box stands exactly on one of the spots.
        Assert.All(items, i => Assert.Contains(i.transform.position, Spots));

        CashItem cash = Get<CashItem>("CashItem(Clone)");
        // Touching twice adds the amount once and plays the notification once.
        Do("touch CashItem(Clone)", "touch CashItem(Clone)");
        Assert.Equal((12000 + cash.amount, cash.amount + "$"), (Cash, cash.info.text));
        Assert.Equal(1, Get<AudioSource>("notification_fx").plays);
        Do("step 150");
        // Unity's overloaded == reports a destroyed object as null, so the pickup is gone after
        // 150 steps (3 s).
        Assert.True(cash == null);

        MysteryBoxItem[] boxes = items.Select(i => i.GetComponent<MysteryBoxItem>()).Where(b => b != null).ToArray();
        MysteryBoxItem box = boxes.First(b => !b.NewCar);
        // A valid category is any folder name under Resources/Parts.
        string[] categories = Directory.GetDirectories(Path.Combine(Application.dataPath, "Resources", "Parts")).Select(Path.GetFileName).ToArray();
        Assert.Contains(box.target_category, categories);
        // The #n suffix is this box's 1-based position in boxes.
        Do("touch MysteryBox(Clone)#" + (System.Array.IndexOf(boxes, box) + 1));
        // The reward is stored in slot0 as category/target, and that part has an info prefab to
        // load.
        Assert.Equal(box.target_category + "/" + box.target, PlayerPrefs.GetString("slot0"));
        Assert.NotNull(Resources.Load<GameObject>("Parts/" + PlayerPrefs.GetString("slot0") + "/info"));
        Assert.Equal(box.target + " " + box.target_category + "!", box.info.text);

        Application.dataPath = Save; // as in a built player, no Resources folder on disk
        // A box made after dataPath points at the save folder must still choose a target from its
        // own cars or parts array.
        var built = Object.Instantiate(Get<CityItems>("CityItemSpots").items[1], Vector3.zero, Quaternion.identity).GetComponent<MysteryBoxItem>();
        Do("step");
        Assert.Contains(built.target, built.NewCar ? built.cars : built.parts);
    }

    [Fact]
    public void TheCheckpointGameStartsPaysMovesAndRunsOut()
    {
        Drive();
        var checkpoint = Get<checkpoint_game1>("Checkpoint");
        Do("touch Checkpoint");
        Assert.Equal((true, 12000), (checkpoint.GameStarted, Cash));
        Vector3 at = checkpoint.transform.position;
        // The first checkpoint stands with x between -100 and 99.
        Assert.InRange(at.x, -100, 99);
        Do("step 100", "touch Checkpoint");
        Assert.Equal((12500, "+500$"), (Cash, Text("CheckpointReward")));
        // Each touch pays 500$, and right after a touch the timer reads just under 14.
        Assert.InRange(checkpoint.timer, 13.9f, 14);
        Assert.NotEqual(at, checkpoint.transform.position);
        // 690 steps is 13.8 s and the checkpoint is still there. Twenty more steps (14.2 s) remove
        // it and clear both texts.
        Do("step 690");
        Assert.False(checkpoint == null);
        Do("step 20");
        Assert.True(checkpoint == null);
        Assert.Equal(("", ""), (Text("CheckpointTimer"), Text("CheckpointReward")));
    }

    [Fact]
    public void TheRaceCountsDownAndTheCarAheadAtTheFinishWinsThePrize()
    {
        PlayerPrefs.SetInt("Prize", 1000); // nothing in the game sets it
        Drive("Race");
        Race race = Get<Race>("Race");
        // At load the countdown shows 3 and both cars are held in WaitMode.
        Assert.Equal("3", Text("status"));
        Assert.True(race.player.GetComponent<Car>().WaitMode && race.bot.GetComponent<Car>().WaitMode);
        // Throttle held during the countdown does not start the race: the status shows 1 after 100
        // steps and Go! after 170.
        Do("key W", "step 100");
        Assert.Equal("1", Text("status"));
        Do("step 70");
        Assert.Equal("Go!", Text("status"));
        Assert.False(race.player.GetComponent<Car>().WaitMode || race.bot.GetComponent<Car>().WaitMode);
        // The loop runs at most 1000 steps, waiting for the finish.
        for (int i = 0; i < 100 && !race.Finished; i++) Do("step 10");
        Assert.True(race.Win);
        // The win adds the 1000 prize to 12000.
        Assert.Equal(13000, Cash);
        Assert.Equal("You Win!", Text("status"));
        Do("step 55");
        Assert.Equal("+1000$", Text("status"));
        Do("step 100");
        Assert.Equal("garage", Engine.scene);
    }

    [Fact]
    public void BehindTheBotAtTheFinishLoses()
    {
        Drive("Race");
        Race race = Get<Race>("Race");
        // The player waits 800 steps before throttle, so the bot stays ahead until the finish.
        Do("step 800", "key W");
        for (int i = 0; i < 200 && !race.Finished; i++) Do("step 10");
        Assert.False(race.Win);
        Assert.True(race.bot.transform.position.z > race.player.transform.position.z);
        Assert.Equal(("You Lose!", 12000), (Text("status"), Cash));
        Do("step 101");
        Assert.Equal("garage", Engine.scene);
    }

    [Fact]
    public void TheAiCarDrivesTowardItsNaviWhichHeadsForTheSpots()
    {
        Drive();
        Car bot = GameObject.FindGameObjectWithTag("Bot").GetComponent<Car>();
        Vector3 start = bot.transform.position;
        Do("step 100");
        // The bot heads for one of the spots, and its navi holds the same destination.
        Assert.Contains(bot.destination, Spots);
        Assert.Equal(bot.destination, bot.navi.destination);
        Assert.True(bot.Speed > 5);
        Assert.NotEqual(start, bot.transform.position);
        Assert.True(bot.SteerValue != 0 || bot.ThrottleValue != 0 || bot.BrakeValue != 0);
    }

    [Fact]
    public void TheTouchMenuPausesChangesTheViewAndGoesBack()
    {
        Drive();
        Do("click TouchControl SetPause");
        Assert.True(Shown("PauseMenu"));
        Do("click TouchControl SetPause");
        Assert.False(Shown("PauseMenu"));
        Transform cam = Player.Cam;
        Do("click TouchControl ChangeView");
        // ChangeView cycles the camera's three children. One click leaves only child 1 active, and
        // three clicks come back to child 0.
        Assert.Equal(new[] { false, true, false }, Enumerable.Range(0, 3).Select(i => cam.GetChild(i).gameObject.activeSelf));
        Do("click TouchControl ChangeView", "click TouchControl ChangeView");
        Assert.True(cam.GetChild(0).gameObject.activeSelf);
        Do("click TouchControl BackToMenu", "step");
        Assert.Equal("menu", Engine.scene);
    }

    [Fact]
    public void ACrashAboveSpeedFiveSpawnsItsEffectForThreeSeconds()
    {
        Drive();
        // A crash at a standstill spawns nothing. After "slide 0 10" it spawns crash_fx with a
        // clip from its sounds, and that object is gone after 150 steps.
        Do("crash");
        Assert.DoesNotContain(Engine.Objects, o => o.name == "crash_fx(Clone)");
        Do("slide 0 10", "crash");
        AudioSource sound = Get<AudioSource>("crash_fx(Clone)");
        Assert.Equal(1, sound.plays);
        Assert.Contains(sound.clip, sound.GetComponent<CrashFX>().sounds);
        Do("step 150");
        Assert.True(sound == null);
    }

    [Fact]
    public void MusicPlaysSongAfterSongAndFollowsTheCarsSpeed()
    {
        random_song song = Object.FindObjectOfType<random_song>();
        Assert.Equal(1, song.audio.plays);
        Assert.Contains(song.audio.clip, song.Songs);
        // Steps are 0.02 s each. This covers the clip plus one step, so a 120 s clip means 6001
        // steps, after which the next song has started.
        Do("step " + (int)(song.audio.clip.length / 0.02f + 1));
        Assert.Equal(2, song.audio.plays);
        Drive();
        Assert.Equal(Player, song.car);
        // With the car standing still the music plays at 0.2 volume. Moving at speed raises it to
        // 1 and raises the lowpass cutoff.
        Assert.Equal(0.2f, song.audio.volume);
        float cutoff = song.lowpass.cutoffFrequency;
        Do("slide 0 20", "step");
        Assert.Equal(1f, song.audio.volume);
        Assert.True(song.lowpass.cutoffFrequency > cutoff);
    }

    [Fact]
    public void TheTrackAppliesTheSavedGraphicsLevel()
    {
        Do("click Menu SetGraphicsLevel 0");
        Drive();
        // Graphics level 0 gives a far clip plane of 300 and a texture limit of 1.
        Assert.Equal((300f, 1), (Camera.main.farClipPlane, QualitySettings.masterTextureLimit));
    }

    [Fact]
    public void TheFreeCameraTurnsMovesAndSpeedsUp()
    {
        // The clicker scene uses the free camera. Centring the mouse and stepping once hides the
        // cursor.
        Do("click Menu GoTrack clicker", "mouse 640 360", "step");
        Assert.False(Cursor.visible);
        Transform cam = Camera.main.transform;
        Vector3 at = cam.position;
        Do("key W", "step 50");
        Assert.True(cam.position.z > at.z + 0.5f);
        Do("keyup W", "key R", "step 50");
        Assert.True(cam.position.y > at.y + 0.5f);
        // Moving the mouse to x 1280 turns the camera's yaw to between 1 and 90 degrees.
        Do("keyup R", "mouse 1280 360", "step 10");
        Assert.InRange(cam.eulerAngles.y, 1, 90);
        Do("scroll 2");
        Assert.Equal(3, Get<FlyCam>("Main Camera").speed);
    }

    [Fact]
    public void EachClickAddsOneAndHidesTheTitle()
    {
        Do("click Menu GoTrack clicker", "step");
        Assert.Equal(("0", true), (Text("score"), Shown("title")));
        // Each tap adds one to the score, and the first tap hides the title.
        Do("tap", "step", "tap");
        Assert.Equal(("2", false), (Text("score"), Obj("title").activeSelf));
    }

    [Fact]
    public void SignsPickupsAndNameTagsFaceTheCameraAndTheCarShakesIt()
    {
        Drive();
        foreach (string name in new[] { "Sign", "CashItem(Clone)" })
        {
            Transform t = Obj(name).transform;
            // Facing the camera means forward is within 0.001 of the unit direction toward it.
            Assert.True(Vector3.Distance(t.forward, (Camera.main.transform.position - t.position).normalized) < 0.001f, name);
        }
        Quaternion before = Camera.main.transform.rotation;
        // ShakeCam on the car's clone must change the main camera's rotation.
        Do("click Coupe(Clone) ShakeCam");
        Assert.NotEqual(before, Camera.main.transform.rotation);
    }
}
