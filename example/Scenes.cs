/*
 * What the Unity scene files do: each builder creates a scene's objects and wires the fields
 * that its scripts are given, and no more. Engine runs the Awakes once a builder returns.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Objects built inactive here are not woken by the load; they wake when SetActive(true) is later
/// called on them.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Used as child names under every car, as folder names under Resources/Parts and as each Car's
    /// parts_categories; a category without a folder makes Directory.GetDirectories throw while
    /// cars are built.
    /// </summary>
    public static readonly string[] Categories = { "Exhaust", "Turbo", "Rims", "Coilovers", "Misc" };

    public static void Register()
    {
        // The menu and the garage build the same scene.
        Engine.Scenes["menu"] = Engine.Scenes["garage"] = Garage;
        Engine.Scenes["DriftTrack2"] = () => Track(false, 0);
        // The night track differs only in Spawn.Night and a snow value of 0.6.
        Engine.Scenes["DriftTrack2Night"] = () => Track(true, 0.6f);
        Engine.Scenes["Race"] = RaceTrack;
        Engine.Scenes["clicker"] = Clicker;
    }

    /// <summary>
    /// The position is set after parenting, so x and z are relative to the parent and y is always
    /// 0; an inactive object is switched off after being built.
    /// </summary>
    static GameObject Go(string name, Transform parent = null, bool active = true, float x = 0, float z = 0)
    {
        var o = new GameObject(name);
        o.transform.parent = parent;
        o.transform.localPosition = new Vector3(x, 0, z);
        o.SetActive(active);
        return o;
    }

    static GameObject Ui(string name, Transform parent, bool active = true)
    {
        // Passing RectTransform makes the transform a RectTransform, as UI code expects; UI
        // objects keep the default position.
        var o = new GameObject(name, typeof(RectTransform));
        o.transform.parent = parent;
        o.SetActive(active);
        return o;
    }

    static Transform Canvas()
    {
        GameObject o = Ui("Canvas", null);
        // Game's snapshot reports shown or hidden for each direct child of a Canvas, so menus
        // created straight under it become tracked panels.
        Add<Canvas>(o);
        return o.transform;
    }

    static T Add<T>(GameObject o) where T : Component => o.AddComponent<T>();

    static Text Txt(string name, Transform parent, string text = "")
    {
        Text t = Add<Text>(Ui(name, parent));
        t.text = text;
        return t;
    }

    static Image Img(string name, Transform parent) => Add<Image>(Ui(name, parent));
    /// <summary>
    /// These sprites carry only a name.
    /// </summary>
    static Sprite[] Sprites(params string[] names) => names.Select(n => new Sprite { name = n }).ToArray();
    static AudioClip Clip(string name, float length) => new AudioClip { name = name, length = length };

    /// <summary>
    /// Tagged MainCamera and lifted 4 units above its ground position; the effect components go on
    /// the same object and are wired into GraphicSettings before the Camera is added.
    /// </summary>
    static Camera MainCamera(float x, float z)
    {
        GameObject o = Go("Main Camera", null, true, x, z);
        o.tag = "MainCamera";
        o.transform.position += new Vector3(0, 4, 0);
        GraphicSettings g = Add<GraphicSettings>(o);
        g.antialiasing = Add<Antialiasing>(o);
        g.tone = Add<Tonemapping>(o);
        g.overlay = Add<ScreenOverlay>(o);
        return Add<Camera>(o);
    }

    static GameObject Music()
    {
        GameObject o = Go("Music");
        random_song song = Add<random_song>(o);
        song.audio = Add<AudioSource>(o);
        song.lowpass = Add<AudioLowPassFilter>(o);
        song.Songs = new[] { Clip("Song A", 2), Clip("Song B", 3), Clip("Song C", 4) };
        // Made a prefab, so the music object leaves the scene and runs nothing; Menu receives the
        // unrun object.
        return Engine.Prefab(o);
    }

    /// <summary>The three car prefabs, registered so that Resources.Load finds them by name.</summary>
    static GameObject[] Cars()
    {
        // The smoke, crash and info objects are shared by all three cars and become prefabs before
        // the cars reference them.
        GameObject smoke = Go("smoke");
        Add<ParticleSystem>(smoke);
        GameObject crash = Go("crash_fx");
        Add<AudioSource>(crash);
        Add<CrashFX>(crash).sounds = new[] { Clip("Crash A", 1), Clip("Crash B", 1) };
        GameObject info = Go("player_info");
        Add<player_info>(info);
        Add<TextMesh>(Go("name", info.transform));
        foreach (GameObject o in new[] { smoke, crash, info }) Engine.Prefab(o);
        // Each car gets a price, an SHP value, a country number 0 to 2 (as many as the garage's
        // countries) and its gear ratios: six for Coupe and Muscle, seven for Roadster.
        GameObject[] cars =
        {
            CarPrefab("Coupe", 8000, 180, 0, new[] { 3.6f, 2.2f, 1.5f, 1.15f, 0.95f, 0.8f }),
            CarPrefab("Roadster", 11000, 210, 1, new[] { 3.5f, 2.3f, 1.7f, 1.3f, 1.05f, 0.9f, 0.78f }),
            CarPrefab("Muscle", 25000, 320, 2, new[] { 3.2f, 2.0f, 1.4f, 1.1f, 0.9f, 0.75f }),
        };
        // Cars() runs on every scene load that needs cars, so each load builds fresh prefabs and
        // registers them again under the same names.
        foreach (GameObject car in cars)
        {
            Car c = car.GetComponent<Car>();
            c.smoke = smoke;
            c.crash_fx = crash;
            c.player_info = info;
            Resources.Register(car.name, car);
        }
        return cars;
    }

    static GameObject CarPrefab(string name, int price, int shp, int country, float[] gears)
    {
        GameObject o = Go(name);
        // The tag is set on the prefab, so every copy starts tagged Player.
        o.tag = "Player";
        Car car = Add<Car>(o);
        Add<PhotonView>(o);
        Add<Rigidbody>(o).mass = 1200;
        Add<BoxCollider>(o);
        car.Price = price;
        car.SHP = shp;
        car.country_index = country;
        car.gears = gears;
        car.DriveTrain = 1;
        car.AutoGearBox = true;
        car.parts_categories = Categories;
        // Three keys: 0.4 at 0, 1 at 0.6, 0.85 at 1.
        car.HP = new AnimationCurve(new Keyframe(0, 0.4f), new Keyframe(0.6f, 1), new Keyframe(1, 0.85f));
        var rims = new List<MeshRenderer>();
        foreach (string wheel in new[] { "FL", "FR", "RL", "RR" })
        {
            // The wheel name chooses its place: a second letter L gives x -0.8, else 0.8; a first
            // letter F gives z 1.3, else -1.3. "RL" lands at (-0.8, 0, -1.3).
            GameObject w = Go(wheel, o.transform, true, wheel[1] == 'L' ? -0.8f : 0.8f, wheel[0] == 'F' ? 1.3f : -1.3f);
            Add<WheelCollider>(Go("Collider", w.transform));
            // Four nested levels, Wheel/WHEEL/Rims/Rims, hold seven rim renderers per wheel, so
            // rims_paints ends with 28 entries in FL, FR, RL, RR order.
            Transform set = Go("Rims", Go("Rims", Go("WHEEL", Go("Wheel", w.transform).transform).transform).transform).transform;
            for (int i = 0; i < 7; i++) rims.Add(Add<MeshRenderer>(Go("Rim" + i, set)));
        }
        car.rims_paints = rims.ToArray();
        Transform cam = Go("CAM", o.transform, true, 0, -5).transform;
        // Three views under CAM, with only View0 active.
        for (int i = 0; i < 3; i++) Go("View" + i, cam, i == 0);
        Add<BoxCollider>(Go("Roof", o.transform));
        Go("Headlights", o.transform, false);
        MeshRenderer model = Add<MeshRenderer>(Go("Model", o.transform));
        // Body is material 0, Glass material 1.
        model.materials = new[] { new Material { name = "Body" }, new Material { name = "Glass" } };
        car.body_paints = new[] { model };
        Go("shadow", o.transform);
        // Each category holds an active Stock child and one inactive child per subfolder of
        // Resources/Parts/<category>, sorted by name under the current culture, which Game.Start
        // sets to invariant.
        foreach (string category in Categories)
        {
            Transform parts = Go(category, o.transform).transform;
            Go("Stock", parts);
            foreach (string part in Directory.GetDirectories(Path.Combine(Application.dataPath, "Resources", "Parts", category)).Select(Path.GetFileName).OrderBy(p => p))
                Go(part, parts, false);
        }
        car.Brakes = Go("Brakes", o.transform, false);
        car.Backfire = Add<ParticleSystem>(Go("Backfire", o.transform));
        Add<ParticleSystem>(Go("Flame", car.Backfire.transform));
        car.InteriorWheel = Go("InteriorWheel", o.transform).transform;
        car.RPM_dash = Go("RPM_dash", o.transform).transform;
        car.Speed_dash = Go("Speed_dash", o.transform).transform;
        GameObject sounds = Go("Sounds", o.transform);
        // All six sounds sit on one object, so GetComponent<AudioSource> there would return
        // RevEngineSound, the first added.
        car.RevEngineSound = Add<AudioSource>(sounds);
        car.TurboSound = Add<AudioSource>(sounds);
        car.FullBoostSound = Add<AudioSource>(sounds);
        car.BOVSound = Add<AudioSource>(sounds);
        car.FullBoostBOVSound = Add<AudioSource>(sounds);
        car.BackfireSound = Add<AudioSource>(sounds);
        // The two turbo sounds start silent.
        car.TurboSound.volume = car.FullBoostSound.volume = 0;
        // The finished car leaves the scene as a prefab; only copies made from it run.
        return Engine.Prefab(o);
    }

    static void Garage()
    {
        GameObject[] cars = Cars();
        MainCamera(0, -8);
        Transform ui = Canvas();
        // Built during loading, the Menu does not wake until the garage is finished, so every
        // field assigned below is set before its Awake.
        Menu m = Add<Menu>(Go("Menu"));
        m.click1 = Add<AudioSource>(m.gameObject);
        m.click2 = Add<AudioSource>(m.gameObject);
        m.GarageVisual = Go("GarageVisual");
        m.AuctionVisual = Go("AuctionVisual", null, false);
        m.ad_manager = Add<Ads>(Go("Ads"));
        m.game_version = "1.0";
        m.music = Music();
        m.PinterestLink = "https://example.com/pinterest";
        m.YoutubeLink = "https://example.com/youtube";
        m.FacebookLink = "https://example.com/facebook";
        m.TwitterLink = "https://example.com/twitter";
        m.InstagramLink = "https://example.com/instagram";
        m.GooglePlayLink = "https://example.com/store";
        m.spawn = Go("CarSpawn").transform;
        m.Cars = cars;

        m.Bank = Txt("Bank", ui);
        m.Yen_Text = Txt("Yen", ui);
        m.CarName = Txt("CarName", ui);
        m.CarPower = Txt("CarPower", ui);
        // The loading screen starts hidden.
        m.Loading = Ui("Loading", ui, false);

        Transform team = Ui("Team", ui).transform;
        m.team_name = Txt("name", team);
        m.team_image = Img("icon", team);
        // Teams, icons and prices are parallel arrays of three: index 1 is Night Owls with the
        // night owls icon and price 5000.
        m.teams = new[] { "Red Devils", "Night Owls", "Blue Sharks" };
        m.team_icons = Sprites("red devils icon", "night owls icon", "blue sharks icon");
        m.team_price = new[] { 2000, 5000, 15000 };
        m.TeamsMenu = Ui("TeamsMenu", ui);
        // One text per team, named and labelled with the team's name.
        foreach (string t in m.teams) Txt(t, m.TeamsMenu.transform, t);

        m.MainMenu = Ui("MainMenu", ui);
        m.MainMenuMode = true;
        m.menu_detail1 = Img("detail1", m.MainMenu.transform);
        m.menu_detail2 = Img("detail2", m.MainMenu.transform);

        m.CarsMenu = Ui("CarsMenu", ui);
        m.countries = new[] { "Japan", "Germany", "USA" };
        m.country_icons = Sprites("japan flag", "germany flag", "usa flag");
        m.country_name = Txt("country", m.CarsMenu.transform);
        m.country_image = Img("flag", m.CarsMenu.transform);
        m.car_price_text = Txt("price", m.CarsMenu.transform);
        m.buy_text = Txt("buy", m.CarsMenu.transform);

        m.eShopMenu = Ui("eShopMenu", ui);
        m.list_parent = Ui("List", m.eShopMenu.transform).transform;
        // The hidden part entry sits under List.
        Item("Item", m.list_parent);
        m.BuyDialog = Ui("BuyDialog", ui, false);
        Txt("Text", m.BuyDialog.transform);

        m.TracksMenu = Ui("TracksMenu", ui);
        foreach (string track in new[] { "DriftTrack2", "DriftTrack2Night", "Race" }) Txt(track, m.TracksMenu.transform, track);

        m.TuningMenu = Ui("TuningMenu", ui);
        m.inv_grid = Ui("Inventory", m.TuningMenu.transform).transform;
        // The inventory slot template has hidden children: an action box with install and sell
        // buttons (install labelled), plus using, car (labelled) and cant_equip.
        Transform slot = Item("Slot", m.inv_grid);
        Transform action = Ui("action", slot, false).transform;
        Add<Button>(Ui("install", action));
        Txt("Text", action.Find("install"));
        Add<Button>(Ui("sell", action));
        Ui("using", slot, false);
        Txt("Text", Ui("car", slot, false).transform);
        Ui("cant_equip", slot, false);

        m.EngineMenu = Ui("EngineMenu", ui, false);
        m.EnginePartMenu = Ui("EnginePartMenu", ui, false);
        m.engine_price = Txt("price", Ui("Price", m.EnginePartMenu.transform).transform);
        m.upgrade_text = Txt("upgrade", m.EnginePartMenu.transform);

        m.SetupMenu = Ui("SetupMenu", ui);
        // Seven sliders, Gear1 to Gear7, each with a value text at Handle Slide Area/Handle/value,
        // assigned to gear1 to gear7 in order.
        Slider[] gears = Enumerable.Range(1, 7).Select(i =>
        {
            Slider s = Add<Slider>(Ui("Gear" + i, m.SetupMenu.transform));
            Txt("value", Ui("Handle", Ui("Handle Slide Area", s.transform).transform).transform);
            return s;
        }).ToArray();
        (m.gear1, m.gear2, m.gear3, m.gear4, m.gear5, m.gear6, m.gear7) = (gears[0], gears[1], gears[2], gears[3], gears[4], gears[5], gears[6]);

        m.AuctionMenu = Ui("AuctionMenu", ui);
        m.status_bid = Txt("bid", m.AuctionMenu.transform);
        m.bid_country = Txt("bidder", m.AuctionMenu.transform);
        m.bid_now_text = Txt("bid_now", m.AuctionMenu.transform);
        m.status_indicator = Img("timer", m.AuctionMenu.transform);
        m.bid_countries = new[] { "Japan", "Germany", "USA", "Italy", "France" };
        (m.mybid_color, m.fakebid_color, m.warning_color) = (new Color(0, 1, 0), new Color(1, 1, 0), new Color(1, 0, 0));

        m.WheelsMenu = Ui("WheelsMenu", ui, false);
        m.wheels_price = Ui("Price", m.WheelsMenu.transform);
        // The wheels price text is fixed at 1200$.
        Txt("Text", m.wheels_price.transform, "1200$");
        m.PaintMenu = Ui("PaintMenu", ui);
        m.LikeGameMenu = Ui("LikeGameMenu", ui);
        m.SettingsMenu = Ui("SettingsMenu", ui);
        // An InputField, whose text Game's snapshot reads like a Text.
        m.player_name = Add<InputField>(Ui("PlayerName", m.SettingsMenu.transform));
        m.ConsoleMenu = Ui("ConsoleMenu", ui);

        m.WatchVideoButton = Ui("WatchVideoButton", ui, false);
        // The watch-video button starts hidden, with its label wired.
        Add<WatchVideoButton>(m.WatchVideoButton).text = Txt("Text", m.WatchVideoButton.transform);
        m.WatchVideo = Ui("WatchVideo", ui);
        WatchVideo video = Add<WatchVideo>(m.WatchVideo);
        // The video panel shares the Menu's ad manager and bank text.
        video.ads_manager = m.ad_manager;
        video.Bank = m.Bank;
        video.text = Txt("Text", m.WatchVideo.transform);

        Share_Screenshot share = Add<Share_Screenshot>(Go("Share_Screenshot"));
        share.GooglePlayLink = m.GooglePlayLink;
        // Share_Screenshot gets the one canvas that holds all the garage UI.
        share.canvas = ui.GetComponent<Canvas>();
    }

    /// <summary>A list entry template: hidden, copied by Menu for each part.</summary>
    static Transform Item(string name, Transform list)
    {
        // Created inactive, with an ico image, text, price and power texts, and a Button on the
        // entry itself.
        GameObject item = Ui(name, list, false);
        Img("ico", item.transform);
        foreach (string t in new[] { "text", "price", "power" }) Txt(t, item.transform);
        Add<Button>(item);
        return item.transform;
    }

    static void Track(bool night, float snow)
    {
        GameObject[] cars = Cars();
        MainCamera(0, -10);
        // Spawn receives the car prefabs, not scene cars.
        Spawn spawn = Add<Spawn>(Go("Spawn"));
        spawn.Cars = cars;
        spawn.Night = night;
        spawn.Snow = snow;
        Transform ui = Canvas();

        TouchControl touch = Add<TouchControl>(Go("TouchControl"));
        touch.cam_manager = Add<CamManager>(Go("CamManager"));
        touch.PauseMenu = Ui("PauseMenu", ui, false);
        touch.Tilt_Controls = Ui("Tilt_Controls", ui);
        touch.Arrows_Controls = Ui("Arrows_Controls", ui);
        touch.gearbox1 = Ui("ShiftUpButton", ui);
        touch.gearbox2 = Ui("ShiftDownButton", ui);

        Dash dash = Add<Dash>(Ui("Dash", ui));
        Transform d = dash.transform;
        (dash.speed, dash.power, dash.gear, dash.boost_value) = (Txt("speed", d), Txt("power", d), Txt("gear", d), Txt("boost", d));
        dash.power_band = (RectTransform)Ui("power_band", d).transform;
        dash.rpm_arrow = (RectTransform)Ui("rpm_arrow", d).transform;
        dash.boost_bar = Img("boost_bar", d);

        DriftUi(ui);
        Add<look_at_cam>(Go("Sign", null, true, 5, 20));

        GameObject spots = Go("CityItemSpots");
        // Forty spots alternate sides and step 25 along z: Spot0 at (-30, 0), Spot1 at (30, 25),
        // Spot39 at (30, 975).
        for (int i = 0; i < 40; i++) Go("Spot" + i, spots.transform, true, i % 2 == 0 ? -30 : 30, 25 * i);
        CityItems items = Add<CityItems>(spots);
        GameObject cash = Pickup("CashItem");
        Add<CashItem>(cash).info = Info(cash);
        GameObject box = Pickup("MysteryBox");
        MysteryBoxItem mystery = Add<MysteryBoxItem>(box);
        mystery.info = Info(box);
        // Names as Instantiate gives them to copies: the prefab name plus "(Clone)".
        mystery.cars = cars.Select(c => c.name + "(Clone)").ToArray();
        // The pickups get their components first and only then become prefabs; CityItems holds
        // just the prefabs.
        items.items = new[] { Engine.Prefab(cash), Engine.Prefab(box) };

        checkpoint_game1 checkpoint = Add<checkpoint_game1>(Go("Checkpoint", null, true, 0, 40));
        (checkpoint.reward, checkpoint.radiusX, checkpoint.radiusY) = (500, 100, 100);
        checkpoint.UI_Timer = Txt("CheckpointTimer", ui);
        checkpoint.UI_Reward = Txt("CheckpointReward", ui);
        Add<AudioSource>(Go("notification_fx"));

        Add<NavMeshAgent>(Go("AI_Navi", null, true, 20, 10));
        // A Roadster copy made during loading, so it wakes with the rest of the scene and AI is
        // already set by its Awake; retagged Bot so searches for the Player tag miss it.
        GameObject bot = Object.Instantiate(cars[1], new Vector3(20, 0, 0), Quaternion.identity);
        bot.GetComponent<Car>().AI = true;
        bot.tag = "Bot";
    }

    static GameObject Pickup(string name)
    {
        // The info text is the pickup's first child, which Info reads with GetChild(0).
        GameObject o = Go(name);
        Add<MeshRenderer>(o);
        Add<TextMesh>(Go("info", o.transform));
        return o;
    }

    static TextMesh Info(GameObject o) => o.transform.GetChild(0).GetComponent<TextMesh>();

    static DriftScore DriftUi(Transform ui)
    {
        // Shared by the drift tracks and the race track.
        GameObject panel = Ui("DriftScore", ui);
        DriftScore score = Add<DriftScore>(panel);
        score.scoring = Add<CanvasGroup>(panel);
        (score.now_score_text, score.combo_text, score.bonus_text) = (Txt("score", panel.transform), Txt("combo", panel.transform), Txt("bonus", panel.transform));
        score.cash_text = Txt("cash", panel.transform);
        score.circle0 = (RectTransform)Ui("circle0", panel.transform).transform;
        score.circle1 = (RectTransform)Ui("circle1", panel.transform).transform;
        GameObject popup = Ui("Achievement", ui);
        // The popup starts invisible through alpha 0 while its object stays active.
        Add<CanvasGroup>(popup).alpha = 0;
        achievements a = score.Achievement = Add<achievements>(popup);
        // Four achievements in parallel arrays: "10 sec DRIFT" has the 10 sec icon and prize 3000.
        a.names = new[] { "6 sec DRIFT", "10 sec DRIFT", "UNREAL DRIFT", "x100 COMBO DRIFT" };
        a.icons = Sprites("6 sec icon", "10 sec icon", "unreal icon", "x100 icon");
        a.prizes = new[] { 1000, 3000, 5000, 10000 };
        (a.ico, a.name_text, a.prize_text) = (Img("icon", popup.transform), Txt("name", popup.transform), Txt("prize", popup.transform));
        return score;
    }

    static void RaceTrack()
    {
        GameObject[] cars = Cars();
        MainCamera(0, -10);
        Transform ui = Canvas();
        DriftUi(ui);
        Add<NavMeshAgent>(Go("AI_Navi", null, true, 3, 10));
        GameObject spots = Go("CityItemSpots");
        // Four spots at x 3 and z 150, 300, 450, 600.
        for (int i = 1; i <= 4; i++) Go("Spot" + i, spots.transform, true, 3, 150 * i);
        Race race = Add<Race>(Go("Race"));
        // The race uses only the Coupe prefab.
        race.CarPrefab = cars[0];
        race.horn_sound = Add<AudioSource>(race.gameObject);
        // Two spawns at x -3 and 3; the finish is 300 ahead.
        race.spawns = new[] { Go("Spawn1", null, true, -3).transform, Go("Spawn2", null, true, 3).transform };
        race.finish = Go("Finish", null, true, 0, 300).transform;
        race.status = Txt("status", ui);
    }

    static void Clicker()
    {
        // The camera gets a FlyCam; no cars are built here.
        GameObject o = MainCamera(0, 0).gameObject;
        Add<FlyCam>(o);
        Transform ui = Canvas();
        clicker c = Add<clicker>(Go("clicker"));
        c.game_name = Txt("title", ui, "CLICKER");
        c.score_text = Txt("score", ui);
    }
}
