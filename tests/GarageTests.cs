using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GarageTests : Play
{
    static string Item(Transform list, int index, string field) => list.GetChild(index).Find(field).GetComponent<Text>().text;
    static bool Rim(int index) => Player.transform.Find("FL/Wheel/WHEEL/Rims/Rims").GetChild(index).gameObject.activeSelf;

    [Fact]
    public void NewGameSavesTheStartingValuesAndALaterStartKeepsThem()
    {
        Do("step");
        Assert.Equal((12000, 10, 1, 1), (Cash, PlayerPrefs.GetInt("Yen"), PlayerPrefs.GetInt("GraphicsLevel"), PlayerPrefs.GetInt("ControlsMode")));
        Assert.Matches("^Player[0-9]{5}$", PlayerPrefs.GetString("PlayerName"));
        Assert.Equal(PlayerPrefs.GetString("PlayerName"), Get<InputField>("PlayerName").text);
        Assert.Equal(("12000$", "10¥", "COUPE", "180 HP"), (Text("Bank"), Text("Yen"), Text("CarName"), Text("CarPower")));
        Assert.True(Shown("CarsMenu"));

        Do("click Menu NextCar", "click Menu BuyCar", "click Menu SetPlayerName Max");
        PlayerPrefs.Save();
        Out = Game.Start(Save);
        Do("step");
        Assert.Equal(("1000$", "ROADSTER", "Max"), (Text("Bank"), Text("CarName"), Get<InputField>("PlayerName").text));
        Assert.True(Shown("MainMenu"));
        Assert.False(Shown("CarsMenu"));
    }

    [Fact]
    public void CarsShowTheirPriceOrOwnedAndAnOwnedCarIsSelectedFree()
    {
        Do("click Menu NextCar");
        Assert.Equal(("Germany", "11000$", "buy"), (Text("country"), Text("CarsMenu/price"), Text("buy")));
        Do("click Menu NextCar", "click Menu BuyCar");
        Assert.Equal(12000, Cash);
        Assert.True(Shown("CarsMenu"));

        Do("click Menu PrevCar", "click Menu PrevCar", "click Menu BuyCar");
        Assert.Equal((4000, 0, 1), (Cash, PlayerPrefs.GetInt("Car"), PlayerPrefs.GetInt("Coupe(Clone)")));
        Assert.True(Shown("MainMenu"));

        Do("click Menu GoCarsMenu");
        Assert.Equal(("owned", "select"), (Text("CarsMenu/price"), Text("buy")));
        Do("click Menu NextCar", "click Menu PrevCar", "click Menu BuyCar");
        Assert.Equal((4000, 0), (Cash, PlayerPrefs.GetInt("Car")));
        Assert.True(Shown("MainMenu"));
    }

    [Fact]
    public void TheShopListsACategoryAndBuysIntoTheFirstFreeSlot()
    {
        Do("click Menu BuyCar", "click Menu Go_eShop Exhaust");
        Transform list = Menu.list_parent;
        Assert.Equal(3, list.childCount);
        Assert.Equal(("RaceExhaust", "1800$", "15 HP"), (Item(list, 1, "text"), Item(list, 1, "price"), Item(list, 1, "power")));
        Assert.Equal(("SportExhaust", "900$", "8 HP"), (Item(list, 2, "text"), Item(list, 2, "price"), Item(list, 2, "power")));

        Do("click Menu BuyPartNow SportExhaust");
        Assert.Equal("Buy SportExhaust for 900$ ?", Text("BuyDialog/Text"));
        Do("click Menu No");
        Assert.False(Shown("BuyDialog"));
        Do("click Menu BuyPartNow SportExhaust", "click Menu OkBuy", "click Menu BuyPartNow RaceExhaust", "click Menu OkBuy");
        Assert.Equal(("Exhaust/SportExhaust", "Exhaust/RaceExhaust", 1300, "1300$"),
            (PlayerPrefs.GetString("slot0"), PlayerPrefs.GetString("slot1"), Cash, Text("Bank")));
        Assert.False(Shown("BuyDialog"));

        Do("click Menu Go_eShop Turbo", "click Menu BuyPartNow SmallTurbo");
        Assert.False(Shown("BuyDialog"));
        Do("click Menu NextShopPage");
        Assert.Equal(0, Menu.shop_page);
        Do("click Menu PrevShopPage");
        Assert.Equal(0, Menu.shop_page);
    }

    [Fact]
    public void TheInventoryEquipsOnThisCarMarksTheOthersAndSellingClosesTheGap()
    {
        Rich();
        Do("click Menu BuyCar", "click Menu Go_eShop Exhaust", "click Menu BuyPartNow SportExhaust", "click Menu OkBuy",
            "click Menu BuyPartNow RaceExhaust", "click Menu OkBuy", "click Menu Go_eShop Misc", "click Menu BuyPartNow Spoiler",
            "click Menu OkBuy", "click Menu GoBack", "click Menu GoTuningMenu");
        Transform grid = Menu.inv_grid;
        Assert.Equal(4, grid.childCount);
        Assert.Equal(("SportExhaust", "450$", "8 HP"), (Item(grid, 1, "text"), Item(grid, 1, "price"), Item(grid, 1, "power")));

        Do("click Menu ActionPart 0");
        Assert.True(grid.GetChild(1).Find("action").gameObject.activeSelf);
        Do("click Menu EquipPart Exhaust/SportExhaust/0");
        Assert.Equal((8, "188 HP", "SportExhaust"), (Player.THP, Text("CarPower"), PlayerPrefs.GetString("Coupe(Clone)Exhaust")));
        Assert.True(grid.GetChild(1).Find("using").gameObject.activeSelf);
        Assert.Equal("unequip", Item(grid, 1, "action/install/Text"));
        Assert.True(grid.GetChild(2).Find("cant_equip").gameObject.activeSelf);
        Assert.False(grid.GetChild(3).Find("cant_equip").gameObject.activeSelf);

        Do("click Menu GoBack", "click Menu GoCarsMenu", "click Menu NextCar", "click Menu BuyCar", "click Menu GoTuningMenu");
        Assert.Equal("Coupe\nequipped", Item(grid, 1, "car/Text"));
        Assert.False(grid.GetChild(1).GetComponent<Button>().enabled);

        Do("click Menu GoBack", "click Menu GoCarsMenu", "click Menu PrevCar", "click Menu BuyCar", "click Menu GoTuningMenu",
            "click Menu EquipPart Exhaust/SportExhaust/0");
        Assert.Equal((0, ""), (Player.THP, PlayerPrefs.GetString("slot_car_equipped0")));

        int cash = Cash;
        Do("click Menu EquipPart Misc/Spoiler/2", "click Menu SellPart 1/900");
        Assert.Equal(cash + 900, Cash);
        Assert.Equal(("Exhaust/SportExhaust", "Misc/Spoiler", ""), (PlayerPrefs.GetString("slot0"), PlayerPrefs.GetString("slot1"), PlayerPrefs.GetString("slot2")));
        Assert.Equal(("Coupe(Clone)", ""), (PlayerPrefs.GetString("slot_car_equipped1"), PlayerPrefs.GetString("slot_car_equipped2")));
        Assert.Equal(3, grid.childCount);
        Do("click Menu SellPart 1/300");
        Assert.Equal(("", ""), (PlayerPrefs.GetString("slot_car_equipped1"), PlayerPrefs.GetString("Coupe(Clone)Misc")));
    }

    [Fact]
    public void EngineStagesShowTheirPriceAndPowerAndArePaidOnce()
    {
        Rich();
        Do("click Menu BuyCar", "click Menu GoTuningMenu", "click Menu GoEngineMenu", "click Menu GoEnginePart Turbo");
        Assert.True(Shown("EnginePartMenu"));
        Assert.Equal(("0$", "+ 0 HP"), (Text("EnginePartMenu/Price/price"), Text("upgrade")));
        Do("click Menu NextStage");
        Assert.Equal(("1050$", "+ 40 HP"), (Text("EnginePartMenu/Price/price"), Text("upgrade")));
        int cash = Cash;
        Do("click Menu InstallStage");
        Assert.Equal((cash - 1050, 1, 40, true), (Cash, PlayerPrefs.GetInt("Coupe(Clone)Turbo"), Player.THP, Player.Turbo));
        Assert.True(Shown("EngineMenu"));

        Do("click Menu GoEnginePart Turbo", "click Menu InstallStage");
        Assert.Equal(cash - 1050, Cash);
        Do("click Menu GoEnginePart Pistons");
        for (int i = 0; i < 7; i++) Do("click Menu NextStage");
        Assert.Equal(5, Menu.stage);
        for (int i = 0; i < 7; i++) Do("click Menu PrevStage");
        Assert.Equal(0, Menu.stage);
    }

    [Fact]
    public void TheSetupMenuShowsAndSavesTheRatios()
    {
        Do("click Menu NextCar", "click Menu BuyCar", "click Menu GoTuningMenu", "click Menu GoSetupMenu");
        Assert.Equal(new[] { "3.50", "2.30", "1.70", "1.30", "1.05", "0.90", "0.78" },
            Enumerable.Range(1, 7).Select(i => Text("Gear" + i + "/Handle Slide Area/Handle/value")));
        Assert.Equal(0.78f, Menu.gear7.value);
        Do("click Menu Set3Gear 1.8", "click Menu Set7Gear 0.7");
        Assert.Equal((1.8f, 0.7f), (PlayerPrefs.GetFloat("Roadster(Clone)Gear3"), PlayerPrefs.GetFloat("Roadster(Clone)Gear7")));
        Assert.Equal(("1.80", "0.70"), (Text("Gear3/Handle Slide Area/Handle/value"), Text("Gear7/Handle Slide Area/Handle/value")));
    }

    [Fact]
    public void WheelsPreviewWithinTheirRangeAndAreBoughtOnce()
    {
        Do("click Menu BuyCar", "click Menu GoTuningMenu", "click Menu GoWheelsMenu");
        Assert.True(Shown("WheelsMenu"));
        Assert.False(Shown("WheelsMenu/Price"));
        Do("click Menu NextWheel", "click Menu NextWheel");
        Assert.True(Shown("WheelsMenu/Price"));
        Assert.True(Rim(2));
        Do("click Menu InstallWheel");
        Assert.Equal((2800, 1, 2), (Cash, PlayerPrefs.GetInt("Coupe(Clone)Wheel2"), PlayerPrefs.GetInt("Coupe(Clone)Rims")));
        Assert.True(Shown("TuningMenu"));

        Do("click Menu GoWheelsMenu");
        for (int i = 0; i < 8; i++) Do("click Menu NextWheel");
        Assert.True(Rim(6));
        for (int i = 0; i < 8; i++) Do("click Menu PrevWheel");
        Assert.True(Rim(0));
        Do("click Menu GoBack");
        Assert.True(Rim(2));
        Assert.False(Rim(0));
    }

    [Fact]
    public void PaintPreviewsOnTheCarAndSavesForTwoHundred()
    {
        Do("click Menu BuyCar", "click Menu GoPaintMenu", "click Menu SetHUE 120", "click Menu SetS 1", "click Menu SetV 1");
        Assert.Equal(new Color(0, 1, 0), Player.body_paints[0].materials[0].color);
        Do("click Menu SaveColor");
        Assert.Equal((3800, 0f, 1f), (Cash, PlayerPrefs.GetFloat("Coupe(Clone)BodyColorR"), PlayerPrefs.GetFloat("Coupe(Clone)BodyColorG")));
        Assert.True(Shown("MainMenu"));

        Do("click Menu GoPaintMenu", "click Menu SetPaintPart Rims", "click Menu SetHUE 240");
        Assert.Equal(new Color(0, 0, 1), Player.RimsColor);
        Assert.Equal(new Color(0, 1, 0), Player.BodyColor);
        Do("click Menu GoBack");
        Assert.Equal(new Color(1, 1, 1), Player.RimsColor);
        Assert.Equal(3800, Cash);
    }

    [Theory]
    [InlineData(30, 0.5f, 0.8f, 0.8f, 0.6f, 0.4f)]
    [InlineData(90, 1, 1, 0.5f, 1, 0)]
    [InlineData(150, 1, 1, 0, 1, 0.5f)]
    [InlineData(210, 1, 1, 0, 0.5f, 1)]
    [InlineData(270, 1, 1, 0.5f, 0, 1)]
    [InlineData(330, 1, 1, 1, 0, 0.5f)]
    public void ThePreviewTurnsHueSaturationAndValueIntoAColor(float h, float s, float v, float r, float g, float b)
    {
        Do("click Menu GoPaintMenu", "click Menu SetS " + s, "click Menu SetV " + v, "click Menu SetHUE " + h);
        Color c = Player.BodyColor;
        Assert.Equal((r, g, b), ((float)System.Math.Round(c.r, 3), (float)System.Math.Round(c.g, 3), (float)System.Math.Round(c.b, 3)));
    }

    [Fact]
    public void AuctionsCostAYenRivalsBidAndARoundEndsOnThePlayersBid()
    {
        Do("click Menu GoAuctions", "click Menu Bid 12000");
        Assert.Equal((9, "9¥", "Starting bid"), (PlayerPrefs.GetInt("Yen"), Text("Yen"), Text("bidder")));
        PlayerPrefs.SetInt("Cash", 100000);
        Assert.True(Shown("AuctionMenu") && Shown("AuctionVisual") && !Shown("GarageVisual"));
        Assert.True(Player.random_car);
        Assert.Equal(Menu.current_bid + "$", Text("AuctionMenu/bid"));

        Do("step 250");
        Assert.Contains(Text("bidder"), Menu.bid_countries);
        int bid = Menu.current_bid;
        Do("click Menu Bid 250");
        Assert.Equal(("You!", "Waiting...", bid + 250), (Text("bidder"), Text("bid_now"), Menu.current_bid));

        GameObject car = Menu.car;
        while (Menu.total_bids > 0) Do("step 10");
        Do("step 210");
        Assert.NotEqual(car, Menu.car);
        while (Menu.total_bids > 0) Do("step 10");
        (string won, int cash) = (Menu.car.name, Cash - Menu.current_bid - 250);
        Do("click Menu Bid 250", "step 202");
        Assert.False(Menu.AuctionMode);
        Assert.True(Shown("MainMenu") && Shown("GarageVisual"));
        Assert.Equal((cash, cash + "$", 1), (Cash, Text("Bank"), PlayerPrefs.GetInt(won)));
        Assert.Equal(("COUPE", false), (Text("CarName"), Player.random_car));

        for (int i = 0; i < 9; i++) Do("click Menu GoAuctions", "click Menu GoBack");
        Do("click Menu GoAuctions");
        Assert.Equal(0, PlayerPrefs.GetInt("Yen"));
        Assert.False(Menu.AuctionMode);
    }

    [Fact]
    public void ATeamIsPaidForAndShown()
    {
        Do("click Menu BuyCar", "click Menu GoTeams");
        Assert.True(Shown("TeamsMenu"));
        Do("click Menu SelectTeam 1");
        Assert.Equal((2000, 1, "Red Devils", "red devils icon"), (Cash, PlayerPrefs.GetInt("Team"), Text("Team/name"), Get<Image>("Team/icon").sprite.name));
        Assert.True(Shown("Team") && Shown("MainMenu"));
        Do("click Menu GoTeams", "click Menu SelectTeam 2");
        Assert.Equal((2000, 1), (Cash, PlayerPrefs.GetInt("Team")));
    }

    [Fact]
    public void SettingsAreSavedAndTheGraphicsLevelIsAppliedOnTheCamera()
    {
        Do("click Menu GoSettings", "click Menu SetPlayerName Max", "click Menu SetControlsMode 0", "click Menu SetGearboxMode 1");
        Assert.Equal(("Max", 0, 1), (PlayerPrefs.GetString("PlayerName"), PlayerPrefs.GetInt("ControlsMode"), PlayerPrefs.GetInt("ManualGearbox")));
        Do("click Menu SetGraphicsLevel 0");
        Assert.Equal((300f, 0, 1, false), (Camera.main.farClipPlane, QualitySettings.antiAliasing, QualitySettings.masterTextureLimit, Camera.main.GetComponent<GraphicSettings>().tone.enabled));
        Do("click Menu SetGraphicsLevel 2");
        Assert.Equal((400f, 2, 0, true), (Camera.main.farClipPlane, QualitySettings.antiAliasing, QualitySettings.masterTextureLimit, Camera.main.GetComponent<GraphicSettings>().tone.enabled));
        Do("click Menu SetGraphicsLevel 1");
        Assert.Equal((400f, 0, 0, false), (Camera.main.farClipPlane, QualitySettings.antiAliasing, QualitySettings.masterTextureLimit, Camera.main.GetComponent<GraphicSettings>().tone.enabled));
    }

    [Fact]
    public void TheConsoleCodeAddsCashAndYenAndAnotherCodeDoesNothing()
    {
        Do("click Menu GoConsole", "click Menu SetCode 106156", "click Menu RunConsole");
        Assert.Equal((12000, 10), (Cash, PlayerPrefs.GetInt("Yen")));
        Do("click Menu SetCode 106155", "click Menu RunConsole");
        Assert.Equal((112000, 110, "112000$", "110¥"), (Cash, PlayerPrefs.GetInt("Yen"), Text("Bank"), Text("Yen")));
    }

    [Fact]
    public void VideoRewardsShowAnAdPayAndHideTheirButton()
    {
        int ads = UnityEngine.Advertisements.Advertisement.shown;
        Do("click Menu WatchVideoAd 300");
        Assert.Equal((12300, "12300$", ads + 1), (Cash, Text("Bank"), UnityEngine.Advertisements.Advertisement.shown));
        Assert.False(Shown("WatchVideoButton"));

        Assert.Equal("GET\n500$", Text("WatchVideo/Text"));
        Do("step 75");
        Assert.Equal("WATCH\nVIDEO", Text("WatchVideo/Text"));
        Do("click WatchVideo ShowAd");
        Assert.Equal((12800, "12800$", ads + 2), (Cash, Text("Bank"), UnityEngine.Advertisements.Advertisement.shown));
        Assert.False(Shown("WatchVideo"));

        Obj("WatchVideoButton").SetActive(true); // what Menu.Start's one-in-four roll does
        Do("step");
        string first = Text("WatchVideoButton/Text");
        Do("step 105");
        Assert.Equal(new[] { "GET FREE 500$", "WATCH VIDEO" }, new[] { first, Text("WatchVideoButton/Text") }.OrderBy(t => t));
    }

    [Fact]
    public void MenusOpenTracksLinksAndQuit()
    {
        Do("click Menu BuyCar", "click Menu GoTracksMenu");
        Assert.True(Shown("TracksMenu"));
        Do("click Menu GoYoutube", "click Menu GoTwitter", "click Menu GoPinterest", "click Menu GoInstagram", "click Menu RateGame", "click Menu CloseLikeMenu");
        Assert.Equal(new[] { "youtube", "twitter", "pinterest", "instagram", "store" },
            Out.Split('\n').Where(l => l.StartsWith("open ")).Select(l => l.Substring("open https://example.com/".Length)));
        Assert.Equal(1, PlayerPrefs.GetInt("RateGame"));
        Assert.False(Shown("LikeGameMenu"));
        Do("click Menu ExitGame");
        Assert.True(Engine.quit);
        Assert.True(Shown("Loading"));
        Assert.EndsWith("quit", Out);

        Engine.quit = false;
        Do("click Menu GoTrack Race", "step");
        Assert.Equal("Race", Engine.scene);
    }

    [Fact]
    public void GoBackLeavesEverySubMenu()
    {
        Do("click Menu BuyCar");
        foreach (string open in new[] { "GoTuningMenu", "GoTracksMenu", "Go_eShop Rims", "GoSettings", "GoConsole", "GoTeams", "GoAuctions", "GoPaintMenu", "GoCarsMenu" })
        {
            Do("click Menu " + open, "click Menu GoBack");
            Assert.True(Shown("MainMenu"), open);
            Assert.Equal(1, Canvas().Count(p => p.activeSelf && p.name.EndsWith("Menu")));
        }
        foreach (string open in new[] { "GoEngineMenu", "GoSetupMenu", "GoWheelsMenu" })
        {
            Do("click Menu GoTuningMenu", "click Menu " + open, "click Menu GoBack");
            Assert.True(Shown("TuningMenu"), open);
            Do("click Menu GoBack");
        }
        Do("click Menu GoTuningMenu", "click Menu GoEngineMenu", "click Menu GoEnginePart ECU", "click Menu GoBack");
        Assert.True(Shown("EngineMenu"));
    }

    static GameObject[] Canvas() => Engine.Objects.Where(o => o.transform.parent?.name == "Canvas").ToArray();

    [Fact]
    public void ShortOfCashNothingIsPaid()
    {
        Do("click Menu BuyCar", "click Menu GoTuningMenu", "click Menu GoEngineMenu", "click Menu GoEnginePart Turbo");
        for (int i = 0; i < 4; i++) Do("click Menu NextStage");
        Do("click Menu InstallStage");
        Assert.Equal((4000, 0), (Cash, PlayerPrefs.GetInt("Coupe(Clone)Turbo4")));
        Assert.True(Shown("EnginePartMenu"));

        Do("click Menu GoBack", "click Menu GoBack", "click Menu GoBack", "click Menu Go_eShop Exhaust", "click Menu BuyPartNow RaceExhaust", "click Menu OkBuy",
            "click Menu BuyPartNow SportExhaust", "click Menu OkBuy", "click Menu Go_eShop Misc", "click Menu BuyPartNow Spoiler", "click Menu OkBuy", "click Menu GoBack");
        Assert.Equal(600, Cash);
        Do("click Menu GoTuningMenu", "click Menu GoWheelsMenu", "click Menu NextWheel", "click Menu InstallWheel");
        Assert.Equal((600, 0), (Cash, PlayerPrefs.GetInt("Coupe(Clone)Wheel1")));
        Assert.True(Shown("WheelsMenu"));

        Do("click Menu GoBack", "click Menu GoBack");
        for (int i = 0; i < 4; i++) Do("click Menu GoPaintMenu", "click Menu SetHUE " + (i * 60), "click Menu SetV 1", "click Menu SetS 1", "click Menu SaveColor");
        Assert.Equal(0, Cash);
        Assert.Equal(1f, PlayerPrefs.GetFloat("Coupe(Clone)BodyColorG"));
        Assert.True(Shown("PaintMenu"));
    }

    [Fact]
    public void TheShareButtonSavesTheScreenAndSendsItWithTheLink()
    {
        string file = Path.Combine(Save, "ScreenShots", "temp_screenshot.png");
        Do("click Share_Screenshot takeScreenShotAndShare", "step");
        Do("click Share_Screenshot takeScreenShotAndShare");
        Assert.True(File.Exists(file));
        Assert.DoesNotContain("startActivity", Out);
        Do("step");
        Assert.Contains("startActivity android.content.Intent { setAction(ACTION_SEND); putExtra(EXTRA_STREAM, android.net.Uri.parse(file://" + file + ")); "
            + "putExtra(EXTRA_TEXT, Check this game!Get it for FREE!\nhttps://example.com/store); putExtra(EXTRA_SUBJECT, Share Screenshot!); setType(image/png) }", Out);
    }
}
