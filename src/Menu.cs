/*
 * Runs the garage menu scene. One boolean per panel records which screens are open, FixedUpdate
 * copies those flags onto the panel objects every physics step, and navigation methods only flip
 * flags, with GoBack stepping back to the parent screen. All progress lives in PlayerPrefs: cash,
 * yen, owned cars, a 100-slot part inventory, engine stages, rims, paint colours and gear ratios.
 * Many of these keys are prefixed with the spawned car's object name. One car instance at a time
 * is spawned from the Cars array, and most tuning methods read or write through its Car component.
 * A simulated auction ticks inside FixedUpdate, and online play chains Photon callbacks from
 * connecting to loading a track.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Menu : MonoBehaviour {
	/// <summary>
	/// click1 is the confirm sound played by Click1; click2 is played by Click2 on refusals, rival
	/// bids and GoBack.
	/// </summary>
	public AudioSource click1;
	public AudioSource click2;
	public GameObject GarageVisual;
	public GameObject AuctionVisual;
	public GameObject WatchVideoButton;
	
	public Ads ad_manager;
	
	public string game_version;
	
	public GameObject music;
	
	/// <summary>
	/// Each link field is handed as-is to Application.OpenURL by the matching Go method or by
	/// RateGame.
	/// </summary>
	public string PinterestLink;
	public string YoutubeLink;
	public string FacebookLink;
	public string TwitterLink;
	public string InstagramLink;
	public string GooglePlayLink;
	
	/// <summary>
	/// teams, team_icons and team_price are indexed by the saved team number minus one, so team 1
	/// uses element 0 and a saved value of 0 means no team.
	/// </summary>
	public string[] teams;
	public Sprite[] team_icons;
	public Image team_image;
	public Text team_name;
	public int[] team_price;
	public GameObject TeamsMenu;
	/// <summary>
	/// Each *Mode flag is copied onto its panel in FixedUpdate, so setting a flag shows or hides
	/// the panel on the next physics step rather than at once.
	/// </summary>
	public bool TeamsMode = false;

	public Transform spawn;
	/// <summary>
	/// Prefabs for every selectable car; the index of the player's chosen one is saved under "Car".
	/// </summary>
	public GameObject[] Cars;
	/// <summary>
	/// The single live instance on the spawn point; its name, which includes the "(Clone)" suffix,
	/// prefixes most per-car PlayerPrefs keys.
	/// </summary>
	public GameObject car;
	
	/// <summary>
	/// countries and country_icons are indexed by Car.country_index.
	/// </summary>
	public string[] countries;
	public Sprite[] country_icons;
	public Image country_image;
	public Text country_name;
		
	public GameObject Loading;
	
	public GameObject MainMenu;
	public bool MainMenuMode = false;
	public Image menu_detail1;
	public Image menu_detail2;
	
	public GameObject eShopMenu;
	public bool eShopMode = false;
	/// <summary>
	/// Both the name of the child transform under the car that lists the parts, and the first
	/// segment of the Resources path "Parts/&lt;category&gt;/&lt;part&gt;".
	/// </summary>
	public string current_category;
	public int part_price;
	public int part_power;
	/// <summary>
	/// Shared by the shop and the inventory: Go_eShop fills it with part names, LoadInventory
	/// overwrites it with all 100 slot strings, and SellPart then reads those slot strings.
	/// </summary>
	public string[] parts_list;
	public Transform list_parent;
	/// <summary>
	/// Page index used for the sliding lists of both the shop and the inventory.
	/// </summary>
	public int shop_page = 0;
	public string buy_part_name;
	
	public GameObject BuyDialog;
	
	public GameObject TracksMenu;
	public bool TracksMode = false;
	
	public GameObject TuningMenu;
	public bool TuningMode = false;
	public Transform inv_grid;
	
	public GameObject EngineMenu;
	public bool EngineMode = false;
	
	public GameObject EnginePartMenu;
	public bool EnginePartMode = false;
	public string EnginePartName;
	public Text engine_price;
	public Text upgrade_text;
	/// <summary>
	/// Base cost and horsepower per stage for the engine part chosen in GoEnginePart; stage holds
	/// the stage currently being viewed.
	/// </summary>
	public int part_default_price;
	public int upgrade_power;
	public int stage;
	
	public GameObject SetupMenu;
	public bool SetupMode = false;
	
	public GameObject AuctionMenu;
	public bool AuctionMode = false;
	public int starting_bid;
	public int current_bid;
	public int next_bid;
	/// <summary>
	/// bid_timer rises by 0.02 each FixedUpdate and the lot closes at 4; wait_timer counts down to
	/// the next rival bid.
	/// </summary>
	public float bid_timer;
	public float wait_timer;
	/// <summary>
	/// True while the player holds the highest bid; a rival bid clears it.
	/// </summary>
	public bool MyBid = false;
	
	/// <summary>
	/// Rival bids still to come for the current lot.
	/// </summary>
	public int total_bids;
	public string[] bid_countries;
	public Text status_bid;
	public Text bid_country;
	public Text bid_now_text;
	public Image status_indicator;
	public Color mybid_color;
	public Color fakebid_color;
	public Color warning_color;
	
	/* SETUP MENU */

	public Slider gear1;
	public Slider gear2;
	public Slider gear3;
	public Slider gear4;
	public Slider gear5;
	public Slider gear6;
	public Slider gear7;
	
	/* ============== */
	
	/* PAINT */

	public GameObject WheelsMenu;
	public bool WheelsMode = false;
	
	public GameObject wheels_price;
	
	/// <summary>
	/// Rim index being previewed, kept between 0 and 6 by NextWheel and PrevWheel.
	/// </summary>
	private int wheel;
		
	public GameObject PaintMenu;
	public bool PaintMode = false;
	
	public GameObject LikeGameMenu;
	public bool LikeGameMode = false;

	/// <summary>
	/// Hue in degrees (0 to 360), and saturation and value in 0 to 1, combined by PreviewColor.
	/// </summary>
	public float h;
	public float s;
	public float v;
	
	/// <summary>
	/// Either "Body" or "Rims"; chooses which part PreviewColor tints and SaveColor stores.
	/// </summary>
	public string paint_part;
	
	/* ============== */
	
	public GameObject WatchVideo;
	
	public GameObject CarsMenu;
	public bool CarsMode = false;
	
	/// <summary>
	/// Index into Cars of the displayed car; callers of SpawnCar keep it in step themselves,
	/// because SpawnCar's parameter hides this field.
	/// </summary>
	public int c;
	
	public Text car_price_text;
	public Text buy_text;
	
	public Text Bank;
	public Text Yen_Text;
	public Text CarPower;
	public Text CarName;
	
	public GameObject SettingsMenu;
	public bool SettingsMode = false;
	
	public InputField player_name;
	
	public GameObject ConsoleMenu;
	public bool ConsoleMode = false;
	
	public string code;
	
	public void SetCode(string value) {
	
		code = value;
	
	}
	
	/// <summary>
	/// Only an exact match with the fixed code adds 100000 cash and 100 yen and refreshes both
	/// labels; any other code does nothing.
	/// </summary>
	public void RunConsole() {
	
		if(code == "106155") {
		
		 PlayerPrefs.SetInt("Cash", PlayerPrefs.GetInt("Cash")+100000);
		 PlayerPrefs.SetInt("Yen", PlayerPrefs.GetInt("Yen")+100);
		 
		 Bank.text = PlayerPrefs.GetInt("Cash")+"$";
	     Yen_Text.text = PlayerPrefs.GetInt("Yen")+"¥";
		
		}
	
	}
	
	/// <summary>
	/// The reward is credited straight after ShowAd is called, and the button is then hidden.
	/// </summary>
	public void WatchVideoAd(int reward) {
	
     ad_manager.ShowAd();

	 PlayerPrefs.SetInt("Cash", PlayerPrefs.GetInt("Cash")+reward);
	
	 Bank.text = PlayerPrefs.GetInt("Cash")+"$";
	 WatchVideoButton.SetActive(false);
	
	}
	
	public void SetPlayerName(string n) {
	
	 PlayerPrefs.SetString("PlayerName", n);
	
	}
	
	/// <summary>
	/// The previous instance is removed with DestroyImmediate, so it is gone before the new one is
	/// created.
	/// </summary>
	public void SpawnCar(int c) {
	
	if (car != null)
		DestroyImmediate(car);

	 car = Instantiate(Cars[c], spawn.position, spawn.rotation);
	 
	 // Flags an auction lot, so GoBack knows to respawn the player's saved car.
	 if(AuctionMode)
	  car.GetComponent<Car> ().random_car = true;
	 
	 car.transform.position = spawn.position;
	 car.transform.rotation = spawn.rotation;
	 
	 /* CARS STATS */
	 
	 car.GetComponent<Car> ().WaitMode = true;
	 car.GetComponent<Car> ().Driveble = false;
	 car.GetComponent<Car> ().RevEngineSound.pitch = 0;
	 
	 // Instantiate appends "(Clone)", which is seven characters, so "S13(Clone)" is shown as
	 // "S13".
	 CarName.text = car.name.Substring(0, car.name.Length-7).ToUpper();
	 
	 // Started as a coroutine so that the power label is written after a short wait rather than
	 // immediately.
	 StartCoroutine(Reset_Power());
	 
	/* ============== */
		
	}
	
	public IEnumerator Reset_Power() {
	
	 yield return new WaitForSeconds (0.01f);
	 // Shows SHP plus THP with no decimals; for example, 180 plus 40 is shown as "220 HP".
	 CarPower.text = (car.GetComponent<Car> ().SHP + car.GetComponent<Car> ().THP).ToString("F0")+" HP";
	
	}
	
	void Awake () {
	
	 // Restores the saved car index; with no saved key this is 0, the first prefab.
	 c = PlayerPrefs.GetInt("Car");
	 SpawnCar(c);
	 
	 // Keeps a single music object across scenes: it is created only when no random_song exists
	 // and is then marked DontDestroyOnLoad.
	 if(FindObjectOfType<random_song>() == null) {
	 
	    GameObject m = Instantiate(music, Vector3.zero, Quaternion.identity);
		DontDestroyOnLoad(m);
		
	 }
	
	}

	// Use this for initialization
	void Start () {
	
	 Application.targetFrameRate = 60;

	 // Each of these first-run blocks runs once per device, because it sets its own marker key to
	 // 1.
	 if(PlayerPrefs.GetInt("NewGameYen") != 1) {

	  PlayerPrefs.SetInt("Yen", 10);      
	  PlayerPrefs.SetInt("NewGameYen", 1);	    

	 }   
	 
	 // A new game starts with 12000 cash and a random player name and opens the car picker;
	 // FirstCar set to 0 stops GoBack from leaving that picker until a car is bought.
	 if(PlayerPrefs.GetInt("NewGame") != 1) {

	  PlayerPrefs.SetInt("Cash", 12000);      
	  PlayerPrefs.SetString("PlayerName", "Player"+Random.Range(10000, 98765));
	  
	  GoCarsMenu ();
	  PlayerPrefs.SetInt("FirstCar", 0);
	  PlayerPrefs.SetInt("ControlsMode", 1);
	  
	  PlayerPrefs.SetInt("NewGame", 1);	    

	 }   
	 
     if(PlayerPrefs.GetInt("NewGraphics") != 1) {

	  PlayerPrefs.SetInt("GraphicsLevel", 1);
	  PlayerPrefs.SetInt("NewGraphics", 1);	    

	 }	 
	 
	 Bank.text = PlayerPrefs.GetInt("Cash")+"$";
	 Yen_Text.text = PlayerPrefs.GetInt("Yen")+"¥";
	 
	 CarPower.text = 0+" HP";
	 
	 if(Random.Range(0, 3) == 1) {
	 
	 }
	 
	 // An interstitial is shown only after 60 seconds of play and then half the time, because the
	 // integer Range(0, 2) returns 0 or 1.
	 if(Time.time > 60 && Random.Range(0, 2) == 1) {
	 
	  ad_manager.ShowAd();
	 
	 }
	 
	 // The integer Range(0, 4) returns 0 to 3, so the video-reward button appears about one time
	 // in four.
	 if(Random.Range(0, 4) == 2) {
	 
	  WatchVideoButton.SetActive(true);
	 
	 }
	 
	 player_name.text = PlayerPrefs.GetString("PlayerName");
	 
	 // Team is stored one-based, so subtracting one gives the array index.
	 if(PlayerPrefs.GetInt("Team") > 0) {
	 
	  team_name.text = teams[PlayerPrefs.GetInt("Team")-1];
	  team_image.sprite = team_icons[PlayerPrefs.GetInt("Team")-1];
	  
	  team_name.transform.parent.gameObject.SetActive(true);
	 
	 } else {
	 
 	  team_name.transform.parent.gameObject.SetActive(false);
	 
	 }
	 
	}
	
	void FixedUpdate () {
	
	 // Setting the brake every step keeps the showroom car from rolling.
	 car.GetComponent<Car> ().BrakeValue = 1;
	 
	 MainMenu.SetActive(MainMenuMode);
	 TuningMenu.SetActive(TuningMode);
	 EngineMenu.SetActive(EngineMode);
	 EnginePartMenu.SetActive(EnginePartMode);
	 WheelsMenu.SetActive(WheelsMode);
	 PaintMenu.SetActive(PaintMode);
	 LikeGameMenu.SetActive(LikeGameMode);
	 TracksMenu.SetActive(TracksMode);
	 SetupMenu.SetActive(SetupMode);
	 eShopMenu.SetActive(eShopMode);
	 CarsMenu.SetActive(CarsMode);
	 SettingsMenu.SetActive(SettingsMode);
	 ConsoleMenu.SetActive(ConsoleMode);
	 TeamsMenu.SetActive(TeamsMode);
	 AuctionMenu.SetActive(AuctionMode);
	 
	 if(AuctionMode) {
	 
	  // With Unity's default fixed timestep of 0.02 s, bid_timer counts roughly in seconds, so a
	  // lot closes about 4 s after the last bid.
	  if(bid_timer < 4) {
	  
	   bid_timer += 0.02f;
	   
	   // When the wait runs out and rival bids remain, a rival raises the bid by 100 to 700 (the
	   // integer Range(1, 8) times 100). FakeBid also resets bid_timer, which keeps the lot open.
	   if(wait_timer > 0) {
	   
	    wait_timer -= 0.02f;
	   
	   } else if(total_bids > 0) {
	   
	    FakeBid(Random.Range(1, 8)*100);
	    wait_timer = Random.Range(0.3f, 2.9f);
	    total_bids --;
	   
	   }
	  
	  } else if(MyBid == false) {
	  
	   bid_timer = 0;
	   
	   SpawnCar(Random.Range(0, Cars.Length));
	   
	   // Price/350 uses integer division; for a price of 35000 this gives 100*100 = 10000, and a
	   // random 400 to 1900 is then added.
	   starting_bid = (car.GetComponent<Car> ().Price/350)*100+Random.Range(4, 20)*100;
	   current_bid = starting_bid;
	   
	   status_bid.text = current_bid+"$";
	   
	   wait_timer = Random.Range(0.3f, 3.9f);
	   
	   total_bids = Random.Range(10, 30);
	   
	   bid_country.text = "Starting bid";
	  
	  } else {
	  
	   MyBid = false;
	   bid_timer = 0;
	   
	   PlayerPrefs.SetInt("Cash", PlayerPrefs.GetInt("Cash")-current_bid);
	   PlayerPrefs.SetInt(car.name, 1);
	   
	   GoBack ();
	  
	  }
	  
	  // Shows how much of the countdown has passed; a bid_timer of 2 fills half of the indicator.
	  status_indicator.fillAmount = bid_timer/4;
	 
	 }
	 
	 if(MainMenuMode) {
	 
	  // PingPong over Time.time/3 goes from 0 to 1 and back every 6 seconds; dividing by 1.5 caps
	  // it at about 0.67, and the two images fade in opposite directions.
	  float detail = Mathf.PingPong(Time.time/3, 1)/1.5f;
	  
	  menu_detail1.color = new Color(detail, detail, detail);
	  menu_detail2.color = new Color(1-detail, 1-detail, 1-detail);
	 
	 }
	 
	 if(eShopMode) {
	 
	  // Slides the shop list toward -(page+1)*230, closing 10% of the gap each step; page 0
	  // targets -230, which is the same as the resting value below.
	  list_parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(Mathf.Lerp(list_parent.GetComponent<RectTransform>().anchoredPosition.x, (shop_page+1)*-230f, 0.1f), 0);
	 
	 } else {
	 
	  list_parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(-230, 0);
	 
	 }
	 
	 if(TuningMode) {
	 
	  // The inventory grid uses 200-unit pages with a -160 offset, so page 0 targets -360.
	  inv_grid.GetComponent<RectTransform>().anchoredPosition = new Vector2(Mathf.Lerp(inv_grid.GetComponent<RectTransform>().anchoredPosition.x, (shop_page+1)*-200f-160, 0.1f), 187);
	 
	 } else {
	 
	  inv_grid.GetComponent<RectTransform>().anchoredPosition = new Vector2(-230, 187);
	 
	 }
	
	}
	
	/// <summary>
	/// Starts the online chain: connecting leads to OnJoinedLobby, which joins a random room; if
	/// that fails a room is created, and either room callback loads DriftTrack2.
	/// </summary>
	public void GoOnline() {
	 
	 Loading.SetActive(true);
	 
	 PhotonNetwork.ConnectUsingSettings(game_version);
	  
     // Turns on receiving for Photon interest group 1 and sets 30 sends per second.
     PhotonNetwork.networkingPeer.SetReceivingEnabled(1, true);

     PhotonNetwork.sendRate = 30;
	 PhotonNetwork.offlineMode = false;
	 
	 Click1 ();
	
	}
	
	public void GoTeams() {
	
	 TeamsMode = true;
	 
	 MainMenuMode = false;
	 
	 Click1 ();
	
	}
	
	/// <summary>
	/// team is one-based. The price check happens before anything is saved, and the cost is
	/// deducted after the new team is stored.
	/// </summary>
	public void SelectTeam(int team) {
	
	 if(PlayerPrefs.GetInt("Cash") >= team_price[team-1]) {
	
	  PlayerPrefs.SetInt("Team", team);
	  
	  if(PlayerPrefs.GetInt("Team") > 0) {

	   team_name.text = teams[PlayerPrefs.GetInt("Team")-1];
	   team_image.sprite = team_icons[PlayerPrefs.GetInt("Team")-1];
	  
   	   PlayerPrefs.SetInt("Cash", PlayerPrefs.GetInt("Cash")-team_price[PlayerPrefs.GetInt("Team")-1]);
	  
	   team_name.transform.parent.gameObject.SetActive(true);
	 
	  } else {
	 
 	   team_name.transform.parent.gameObject.SetActive(false);
	 
	  }
	 
	  GoBack ();

	  Click1();
	 
	 } 
	
	}
	
	public void OnJoinedLobby () {

        PhotonNetwork.JoinRandomRoom();
		
    }
	
	void OnPhotonRandomJoinFailed()
    {
        // A null room name lets the server assign one.
        PhotonNetwork.CreateRoom(null);
    }
	
	/// <summary>
	/// When the server is at its user limit, the loading screen is hidden so the player can try
	/// again.
	/// </summary>
	public void OnPhotonMaxCccuReached () {

     Click1 ();	
	 Loading.SetActive(false);
	
	}
	
	void OnJoinedRoom () {
	
	 Loading.SetActive(true);
	
	 Click1 ();
	 PhotonNetwork.LoadLevel("DriftTrack2");
    
	}
	
	void OnCreatedRoom () {
	
	 Loading.SetActive(true);
	 
	 Click1 ();
	 PhotonNetwork.LoadLevel("DriftTrack2");
	
	}
	
	public void ExitGame () {
	
	 Loading.SetActive(true);
	 
	 Click1 ();
	 Application.Quit();
	
	}

    public void GoTrack(string v) {
	
	 Loading.SetActive(true);
	 
	 // Loads the scene named v asynchronously, behind the loading screen.
	 Application.LoadLevelAsync(v);
	 
	 Click1 ();
	
	}
	
	public void GoTracksMenu() {
	
	 TracksMode = true;
	 
	 MainMenuMode = false;
	 
	 Click1 ();
	
	}
	
	public void GoConsole() {
	
	 ConsoleMode = true;
	 
	 MainMenuMode = false;
	 
	 Click1 ();
	
	}
	
	/// <summary>
	/// Entering the auction costs one yen; with no yen only the refusal click plays.
	/// </summary>
	public void GoAuctions() {
	
	 if(PlayerPrefs.GetInt("Yen") >= 1) {
	
	  PlayerPrefs.SetInt("Yen", PlayerPrefs.GetInt("Yen")-1);
	
      Yen_Text.text = PlayerPrefs.GetInt("Yen")+"¥";
	
	 AuctionMode = true;
	 
	 MainMenuMode = false;
	 
	 SpawnCar(Random.Range(0, Cars.Length));
	 
	 starting_bid = (car.GetComponent<Car> ().Price/350)*100+Random.Range(4, 20)*100;
	 current_bid = starting_bid;
	 // next_bid is always 250 above current_bid and is shown on the bid button.
	 next_bid = current_bid+250;
	 
	 status_bid.text = current_bid+"$";
	 bid_now_text.text = "BID: "+next_bid+"$";
	 bid_country.text = "Starting bid";
	 
	 wait_timer = Random.Range(0.3f, 3.9f);
	 
	 total_bids = Random.Range(10, 30);
	 
	 GarageVisual.SetActive(false);
	 AuctionVisual.SetActive(true);
	 
	 Click1 ();

	 } else {
	 
	  Click2 ();
	 
	 }
	
	}
	
	/// <summary>
	/// A bid is accepted only if the player is not already leading and their cash covers the new
	/// total. Resetting bid_timer restarts the 4-unit countdown that FixedUpdate uses to close the
	/// lot.
	/// </summary>
	public void Bid(int bid) {
	
	 if(MyBid == false && PlayerPrefs.GetInt("Cash") >= current_bid+bid) {
	
	 MyBid = true;
	 bid_timer = 0;
     
     current_bid += bid;
     next_bid = current_bid + 250;
	 
	 status_bid.text = current_bid+"$";
	 bid_now_text.text = "Waiting...";
	 bid_country.text = "You!";
	 
	 // A player bid also uses up one of the rival bids still to come.
	 if(total_bids > 0) total_bids --;
	 
	 Click1 ();
	 
	 } else {
	 
	  Click2 ();
	 
	 }
	
	}
	
	/// <summary>
	/// A rival bid takes the lead from the player, so MyBid is cleared and the player may bid
	/// again; a random country is shown as the bidder.
	/// </summary>
	public void FakeBid(int bid) {
	
	  MyBid = false;
	  bid_timer = 0;
      
	  current_bid += bid;
      next_bid = current_bid + 250;
	 
	  status_bid.text = current_bid+"$";
	  bid_now_text.text = "BID: "+next_bid+"$";
	  
	  bid_country.text = bid_countries[Random.Range(0, bid_countries.Length)];
	  
	  Click2 ();
	
	}
	
	/// <summary>
	/// Fills the car page for the car already spawned; the car counts as owned when its name key
	/// equals 1.
	/// </summary>
	public void GoCarsMenu() {
	
	 CarsMode = true;
	 
	 /* CARS INFORMATION */
	 
	 country_name.text = countries[car.GetComponent<Car> ().country_index];
	 country_image.sprite = country_icons[car.GetComponent<Car> ().country_index];
	 
	 car_price_text.text = car.GetComponent<Car> ().Price+"$";
	 
	if(PlayerPrefs.GetInt(car.name) != 1){
	 
	 buy_text.text = "buy";
	 car_price_text.text = car.GetComponent<Car> ().Price+"$";
	 
	 } else {
	 
	 buy_text.text = "select";
	 car_price_text.text = "owned";
	 
	 }
	
	 MainMenuMode = false;
	 
	 Click1 ();
	
	}
	
	/// <summary>
	/// Stops at the last prefab, just as PrevCar stops at index 0; the labels are refreshed for the
	/// newly spawned car.
	/// </summary>
	public void NextCar () {
	
	 if(c < Cars.Length-1) {
	 
	  c ++;
	 
	  SpawnCar(c);
	  Reset_Power ();
	  
	 /* CARS INFORMATION */
	 
	 country_name.text = countries[car.GetComponent<Car> ().country_index];
	 country_image.sprite = country_icons[car.GetComponent<Car> ().country_index];
	 
	
	if(PlayerPrefs.GetInt(car.name) != 1){
	 
	 buy_text.text = "buy";
	 car_price_text.text = car.GetComponent<Car> ().Price+"$";
	 
	 } else {
	 
	 buy_text.text = "select";
	 car_price_text.text = "owned";
	 
	 }
	 
	 /* ====================== */
	 
	 Click1 ();
	 
	 }
	 
	}
	
	public void PrevCar () {
	
	 if(c > 0) {
	 
	  c --;
	 
      SpawnCar(c);
	  Reset_Power ();
	  
	 /* CARS INFORMATION */
	 
	 country_name.text = countries[car.GetComponent<Car> ().country_index];
	 country_image.sprite = country_icons[car.GetComponent<Car> ().country_index];
	 
	
	if(PlayerPrefs.GetInt(car.name) != 1){
	 
	 buy_text.text = "buy";
	 car_price_text.text = car.GetComponent<Car> ().Price+"$";
	 
	 } else {
	 
	 buy_text.text = "select";
	 car_price_text.text = "owned";
	 
	 }
	 
	 /* ====================== */
	 
	 Click1 ();
	 
	 }
	 
	}
	
	/// <summary>
	/// An unowned car that the player can afford is paid for, marked owned and selected, and
	/// FirstCar set to 1 lets GoBack leave the picker. An owned car is simply selected. If the car
	/// cannot be afforded, nothing happens.
	/// </summary>
	public void BuyCar () {
	
	 if(PlayerPrefs.GetInt(car.name) != 1){
	 
	 if(PlayerPrefs.GetInt("Cash") >= car.GetComponent<Car>().Price) { 
	 
	  PlayerPrefs.SetInt("Cash", PlayerPrefs.GetInt("Cash")-car.GetComponent<Car>().Price);
      PlayerPrefs.SetInt(car.name, 1);
	  
	  PlayerPrefs.SetInt("Car", c);
	  PlayerPrefs.SetInt("FirstCar", 1);
	  
	  Bank.text = PlayerPrefs.GetInt("Cash")+"$";
	  Yen_Text.text = PlayerPrefs.GetInt("Yen")+"¥";
	  
	  Click1();
	  
	  GoBack();

	 }
	 
	 } else {
	 
	  PlayerPrefs.SetInt("Car", c);
	  GoBack();
	 
	 }
	 
	}
	
	public void GoTuningMenu() {
	
      TuningMode = true;
	 
	  MainMenuMode = false;
	  
	  LoadInventory ();
	 
	  Click1 ();  
 
    }	
	
    /// <summary>
    /// The shop lists the children of the car's category transform. Child 0 is skipped, which is
    /// why length is childCount-1 and GetChild(i+1) is used.
    /// </summary>
    public void Go_eShop(string category) {
	
	 current_category = category;
	
     shop_page = 0;	
	
	 int length = car.transform.Find(category).childCount-1;
 
     parts_list = new string [length];
	
     /* DESTROY ALL BUTTONS SAVE FX !" */

     for(int i = 1; i < list_parent.childCount; i++) {

     Destroy (list_parent.GetChild(i).gameObject);     
	
     }   

     for(int i = 0; i < parts_list.Length; i++) {

      parts_list[i] = car.transform.Find(category).GetChild(i+1).name;
  
      GameObject obj = Instantiate(list_parent.GetChild(0).gameObject, Vector3.zero, Quaternion.identity);	 
      obj.transform.SetParent(list_parent);
      obj.transform.localScale = new Vector3(1,1,1);
      obj.GetComponent<RectTransform>().localPosition = Vector3.zero;
      obj.GetComponent<RectTransform>().localEulerAngles = Vector3.zero;      
	  // Buttons are placed 230 units apart, so the third part sits at x = 460.
	  obj.GetComponent<RectTransform>().anchoredPosition = new Vector3(i*230, 0, 0);
      
	  /* BUTTON INFORMATION */
 	  obj.transform.Find("ico").GetComponent<Image>().sprite = Resources.Load<Sprite>("Parts/"+current_category+"/"+parts_list[i]+"/icon");
	  obj.transform.Find("text").GetComponent<Text>().text = parts_list[i];
 
 	  // Each part folder in Resources holds an "icon" sprite and an "info" prefab that carries
 	  // part_info with its price and hp.
 	  part_info target_part_info = Resources.Load<GameObject>("Parts/"+current_category+"/"+parts_list[i]+"/info").GetComponent<part_info>();
 
 	  obj.transform.Find("price").GetComponent<Text>().text = target_part_info.price+"$";
	  obj.transform.Find("power").GetComponent<Text>().text = target_part_info.hp+" HP";
	  /* ~ */

      obj.SetActive(true);
	  
	  // Copied into a local inside the loop body so that each listener captures its own part name.
	  string target_part_name = parts_list[i];
	  
	  obj.GetComponent<Button>().onClick.AddListener(()=>BuyPartNow(target_part_name));
	  
     }	
	
	 eShopMode = true;
	 
	 MainMenuMode = false;
	 
	 Click1 ();  
	
	}
	
	/// <summary>
	/// Stores the price, power and name for OkBuy; the confirm dialog opens only if the player has
	/// enough cash.
	/// </summary>
	public void BuyPartNow (string name) {
	
	 part_info target_part_info = Resources.Load<GameObject>("Parts/"+current_category+"/"+name+"/info").GetComponent<part_info>();
 
	 part_price = target_part_info.price;
	 part_power = target_part_info.hp;
	 buy_part_name = name;
	
	 if(PlayerPrefs.GetInt("Cash") >= part_price) { 
	
	 BuyDialog.SetActive(true);
	 
	 BuyDialog.transform.Find("Text").GetComponent<Text>().text = "Buy "+name+" for "+part_price+"$ ?";
	 
	 Click1();

	 } else {
	 
	 /* NOT ENOUGH MONEY */
	 
	 Click2();
	 
	 }
	 
	}
	
	public void OkBuy () {
	
   	 // Finds the first empty one of the 100 slots and writes "category/part" into it; setting i to
   	 // 100 ends the search. If every slot is full, nothing is bought and the dialog stays open.
   	 for(int i = 0; i < 100; i++) {
     
	  if(PlayerPrefs.GetString("slot"+i) == null || PlayerPrefs.GetString("slot"+i).Length == 0) {
	  
	   if(PlayerPrefs.GetInt("Cash") >= part_price) {
	  
	    PlayerPrefs.SetInt("Cash", PlayerPrefs.GetInt("Cash")-part_price);
        
	    PlayerPrefs.SetString("slot"+i, current_category+"/"+buy_part_name);
    
	    i = 100;
		
	    BuyDialog.SetActive(false);
		
	   } 
	  
	  }
     }	
	 
	 Bank.text = PlayerPrefs.GetInt("Cash")+"$";
	 Yen_Text.text = PlayerPrefs.GetInt("Yen")+"¥";
	 
	 Click1 ();  
	 
    } 
	
	public void No () {
	
	 BuyDialog.SetActive(false);
	 
	 Click1 ();  
	
	}
	
	public void PrevShopPage () {
	
	 if(shop_page > 0) {
	 
	 shop_page --;
	 
	 Click1 ();
	 
	 }
	
	}
	
	public void NextShopPage () {
	
	 // Paging stops once the last three cards are in view; with five parts the pages run from 0 to
	 // 2, and with three or fewer there is no paging.
	 if(shop_page < parts_list.Length-3) {
	 
	 shop_page ++;
	 
	 Click1 ();
	 
	 }
	
	}
	
	public void LoadInventory () {
	
     shop_page = 0;	
	
	 // Reads all 100 slots; a missing key comes back as an empty string, so empty slots get no
	 // card.
	 parts_list = new string [100];
	
     /* DESTROY ALL BUTTONS SAVE FX !" */

     for(int i = 1; i < inv_grid.childCount; i++) {

     Destroy (inv_grid.GetChild(i).gameObject);     
	
     }   
	
	 for(int i = 0; i < parts_list.Length; i++) {

      parts_list[i] = PlayerPrefs.GetString("slot"+i);
      
	  if(parts_list[i] != null && parts_list[i].Length > 0) {
	  
	   if(parts_list[i].Contains("/")) {
		  
		// Slot strings are "category/part", so p is the category and n is the part name.
		string n = parts_list[i].Split('/')[1];
		string p = parts_list[i].Split('/')[0];
  
		GameObject obj = Instantiate(inv_grid.GetChild(0).gameObject, Vector3.zero, Quaternion.identity);	 
        obj.transform.SetParent(inv_grid);
        obj.transform.localScale = new Vector3(1,1,1);
        obj.GetComponent<RectTransform>().localPosition = Vector3.zero;
        obj.GetComponent<RectTransform>().localEulerAngles = Vector3.zero;      
      
	    /* BUTTON INFORMATION */
 	    obj.transform.Find("ico").GetComponent<Image>().sprite = Resources.Load<Sprite>("Parts/"+p+"/"+n+"/icon");
	    obj.transform.Find("text").GetComponent<Text>().text = n;
 
 	    part_info part_data = Resources.Load<GameObject>("Parts/"+p+"/"+n+"/info").GetComponent<part_info>();
 
 	    // Cards show the resale value, half the price with no decimals; a 300 part shows "150$".
 	    obj.transform.Find("price").GetComponent<Text>().text = (part_data.price/2f).ToString("F0")+"$";
	    
	    obj.transform.Find("power").GetComponent<Text>().text = part_data.hp+" HP";
	    /* ~ */
	    
		if(PlayerPrefs.GetString("slot_car_equipped"+i) != null && PlayerPrefs.GetString("slot_car_equipped"+i).Length > 0) {
		 
		 if(PlayerPrefs.GetString("slot_car_equipped"+i) == car.name) {
		 
		  obj.transform.Find("action/install/Text").GetComponent<Text>().text = "unequip"; 
		  obj.transform.Find("using").gameObject.SetActive(true);
		  
		 } else {
		 
		  obj.transform.Find("car").gameObject.SetActive(true);
		  
		  string car_name = PlayerPrefs.GetString("slot_car_equipped"+i).Substring(0, PlayerPrefs.GetString("slot_car_equipped"+i).Length-7);
		  
		  obj.transform.Find("car/Text").GetComponent<Text>().text = ""+car_name+"\nequipped"; 
		  obj.GetComponent<Button>().enabled = false;	  
		 
		 }
		
		} else {

		 obj.transform.Find("action/install/Text").GetComponent<Text>().text = "equip"; 		

	    // car.name+category holds the part fitted to this car in that category, so each car takes
	    // one part per category and other parts of that category are blocked.
	    if(PlayerPrefs.GetString(car.name+p).Length > 0) {
		 
		  if(n != PlayerPrefs.GetString(car.name+p)) {
		
		  obj.transform.Find("cant_equip").gameObject.SetActive(true);
		  obj.GetComponent<Button>().enabled = false;
		
		  }
		 
		}
	   }
		
	    obj.SetActive(true);
		
		// Copied so that each listener keeps its own slot index.
		int target_slot_action = i;
	  
	    obj.GetComponent<Button>().onClick.AddListener(()=>ActionPart(target_slot_action));
		
		// Passed to EquipPart as "<category>/<part>/<slot>".
		string equip_info = parts_list[i]+"/"+i;
		
		obj.transform.Find("action/install").GetComponent<Button>().onClick.AddListener(()=>EquipPart(equip_info));
		
		// Passed to SellPart as "<slot>/<resale price>".
		string sell_info = i+"/"+(part_data.price/2f).ToString("F0");
		
		obj.transform.Find("action/sell").GetComponent<Button>().onClick.AddListener(()=>SellPart(sell_info));
	  
	  }
      }	
      }
	
    } 
	
	public void ActionPart(int slot) {
	
	 // Cards follow the template, so slot i is taken to be child i+1. This holds while the filled
	 // slots are packed from 0, which OkBuy's first-empty search and SellPart's shifting keep
	 // true.
	 inv_grid.GetChild(slot+1).transform.Find("action").gameObject.SetActive(true);
	 
	 Click1 ();
	
	}
	
	/// <summary>
	/// Acts as a toggle. A free slot is fitted to this car and recorded under car.name+category; a
	/// slot fitted to this car is cleared. A slot on another car is left as it is, and the view is
	/// refreshed either way.
	/// </summary>
	public void EquipPart (string text_info) {
	
	 string n = text_info.Split('/')[1];
	 string p = text_info.Split('/')[0];
	 int slot_id = int.Parse(text_info.Split('/')[2]);
	
  	 part_info target_part_info = Resources.Load<GameObject>("Parts/"+p+"/"+n+"/info").GetComponent<part_info>();
 	 part_power = target_part_info.hp;	
	 
	 if(PlayerPrefs.GetString("slot_car_equipped"+slot_id) == null || PlayerPrefs.GetString("slot_car_equipped"+slot_id).Length == 0) {
	  
	   PlayerPrefs.SetString("slot_car_equipped"+slot_id, car.name);
	   PlayerPrefs.SetString(car.name+p, n);
	 
	 } else if(PlayerPrefs.GetString("slot_car_equipped"+slot_id) == car.name) {
	 
	   PlayerPrefs.SetString("slot_car_equipped"+slot_id, string.Empty);
	   PlayerPrefs.SetString(car.name+p, string.Empty);

	 }
	 
	 inv_grid.GetChild(slot_id+1).transform.Find("action").gameObject.SetActive(false);
	 
	 // After the prefs change, the Car reapplies its parts, and the power label and inventory are
	 // rebuilt from that state.
	 car.GetComponent<Car>().SetAllParts ();
	  
	 CarPower.text = (car.GetComponent<Car> ().SHP + car.GetComponent<Car> ().THP).ToString("F0")+" HP";
	  
	 LoadInventory ();
	 
	}
	
	/// <summary>
	/// Credits the resale price and then closes the gap by moving each later slot and its
	/// fitted-car marker down by one, until the next slot is empty. For example, with slots 0 to 3
	/// filled, selling slot 1 gives 1←2, 2←3, and slot 3 cleared.
	/// </summary>
	public void SellPart (string info) {
	
	 int i = int.Parse(info.Split('/')[0]);
	 int price = int.Parse(info.Split('/')[1]);
	
	 PlayerPrefs.SetInt("Cash", PlayerPrefs.GetInt("Cash")+price);
	 string equipped = PlayerPrefs.GetString("slot_car_equipped"+i);
	
	  // Uses parts_list from the last LoadInventory to know which slots were filled; setting j to
	  // 100 ends the loop.
	  for(int j = i; j < parts_list.Length; j++) {
	 
      if(parts_list[j].Length > 0) {
	  
	   if(PlayerPrefs.GetString("slot"+(j+1)).Length > 0) {
	  
	    PlayerPrefs.SetString("slot"+j, PlayerPrefs.GetString("slot"+(j+1)));
	    PlayerPrefs.SetString("slot_car_equipped"+j, PlayerPrefs.GetString("slot_car_equipped"+(j+1)));
        
	   } else  {
	  
	    PlayerPrefs.SetString("slot"+j, string.Empty);
	    PlayerPrefs.SetString("slot_car_equipped"+j, string.Empty);
        
	    j = 100;
	  
	   }

      }
	 }	 
	 
	 // parts_list still holds the sold part here, so its category can be read; the per-car
	 // category key is cleared only if the part was fitted to the current car.
	 string p = parts_list[i].Split('/')[0];
	 if(equipped != null && equipped.Length > 0 && equipped == car.name) {
	 
	    PlayerPrefs.SetString(car.name+p, string.Empty);
	 
	 }
	
	 car.GetComponent<Car>().SetAllParts ();
	  
	 Bank.text = PlayerPrefs.GetInt("Cash")+"$";
	 Yen_Text.text = PlayerPrefs.GetInt("Yen")+"¥";
	 
	 CarPower.text = (car.GetComponent<Car> ().SHP + car.GetComponent<Car> ().THP).ToString("F0")+" HP";
	  
	 LoadInventory ();
	 
	 Click1 ();  
	
	}
	
	public void GoEngineMenu () {
	
	 EngineMode = true;
	 
	 TuningMode = false;
	 
	 Click1 ();  
	
	}
	
	public void GoSettings () {
	
	 SettingsMode = true;
	 
	 MainMenuMode = false;
	 
	 Click1 ();  

	}
	
	public void SetGraphicsLevel (int level) {
	
	 PlayerPrefs.SetInt("GraphicsLevel", level);
	  
	 Camera.main.GetComponent<GraphicSettings>().SetGraphics ();		
	
	 Click1 ();  
	 
	}
	
	public void SetControlsMode (int mode) {
	
	 PlayerPrefs.SetInt("ControlsMode", mode);
	
	 Click1 ();  
	
	}
	
	public void SetGearboxMode (int mode) {
	
	 PlayerPrefs.SetInt("ManualGearbox", mode);
	
	 Click1 ();  
	
	}
	
	/// <summary>
	/// Five part names set a fixed price and horsepower per stage; any other name keeps the
	/// previous values. The saved stage is read back, and for example Turbo at stage 2 costs 2100$
	/// and shows "+ 80 HP".
	/// </summary>
	public void GoEnginePart (string name) {
	
     EngineMode = false;	
	 EnginePartMode = true;	
	
     EnginePartName = name;	
	
	 if(name == "Pistons") {
	 
	  part_default_price = 300;
	  upgrade_power = 5;
	 
	 }
	 
	 if(name == "Exhaust") {
	 
	  part_default_price = 220;
	  upgrade_power = 4;
	 
	 }
	 
	 if(name == "Turbo") {
	 
	  part_default_price = 1050;
	  upgrade_power = 40;
	 
	 }
	 
	 if(name == "Intake") {
	 
	  part_default_price = 260;
	  upgrade_power = 3;
	 
	 }
	 
	 if(name == "ECU") {
	 
	  part_default_price = 340;
	  upgrade_power = 6;
	 
	 }	 
	  
	 stage = PlayerPrefs.GetInt(car.name+EnginePartName);
	 
	part_price = part_default_price * stage;
	 
	/* CARS STATS */
	
	if(PlayerPrefs.GetInt(car.name+EnginePartName+stage) != 1){

	 engine_price.text = part_price+"$";
	 engine_price.transform.parent.gameObject.SetActive(true);
	 
	}else {
	 
	 engine_price.transform.parent.gameObject.SetActive(false);
	 
	}
	
	upgrade_text.text = "+ "+upgrade_power * stage+" HP";
	
	/* ============== */
	 
	}
	
	/// <summary>
	/// Previews up to stage 5 without saving anything; only InstallStage stores the chosen stage.
	/// </summary>
	public void NextStage () {
	
	 if(stage < 5) {
	 
	  stage ++;
	 
	  part_price = part_default_price * stage;
	 
	/* CARS STATS */
	
	if(PlayerPrefs.GetInt(car.name+EnginePartName+stage) != 1){

	 engine_price.text = part_price+"$";
	 engine_price.transform.parent.gameObject.SetActive(true);
	 
	}else {
	 
	 engine_price.transform.parent.gameObject.SetActive(false);
	 
	}
	
	upgrade_text.text = "+ "+upgrade_power * stage+" HP";
	 
	/* ============== */
    car.GetComponent<Car>().SetPower ();
	
    }
	
	}
	
	public void PrevStage () {
	
	 if(stage > 0) {
	 
	  stage --;
	 
	  part_price = part_default_price * stage;
	  
	/* CARS STATS */
	
	if(PlayerPrefs.GetInt(car.name+EnginePartName+stage) != 1){

	 engine_price.text = part_price+"$";
	 engine_price.transform.parent.gameObject.SetActive(true);
	 
	}else {
	 
	 engine_price.transform.parent.gameObject.SetActive(false);
	 
	}
	
	upgrade_text.text = "+ "+upgrade_power * stage+" HP";
	 
	/* ============== */
    car.GetComponent<Car>().SetPower ();
	
    }
	
	}
	
	/// <summary>
	/// An unbought stage is paid for only if cash suffices, then marked bought and selected. A
	/// stage already bought is just selected. Stage 0 costs 0, so it can always be taken.
	/// </summary>
	public void InstallStage () {
	
	 if(PlayerPrefs.GetInt(car.name+EnginePartName+stage) != 1) {
	  
	 if(PlayerPrefs.GetInt("Cash") >= part_price) {
	 
	  PlayerPrefs.SetInt("Cash", PlayerPrefs.GetInt("Cash")-part_price);
	  
	  PlayerPrefs.SetInt(car.name+EnginePartName+stage, 1);
	  PlayerPrefs.SetInt(car.name+EnginePartName, stage);
	  
	  car.GetComponent<Car>().SetPower ();
	  
	  GoBack();
	 
	 }
	 
	 } else {
	 
	  PlayerPrefs.SetInt(car.name+EnginePartName, stage);
	  
	  car.GetComponent<Car>().SetPower ();
	  
	  GoBack();
	 
	 }
	
	}
	
	public void GoSetupMenu () {
	
	 SetupMode = true;
	 
	 TuningMode = false;
	 
	 // Gear ratios are stored per car; a car with no saved value reads 0.
	 gear1.transform.Find("Handle Slide Area/Handle/value").GetComponent<Text>().text = PlayerPrefs.GetFloat(car.name+"Gear1").ToString("F2");
	 gear1.value = PlayerPrefs.GetFloat(car.name+"Gear1");
	 
	 gear2.transform.Find("Handle Slide Area/Handle/value").GetComponent<Text>().text = PlayerPrefs.GetFloat(car.name+"Gear2").ToString("F2");
	 gear2.value = PlayerPrefs.GetFloat(car.name+"Gear2");
	 
	 gear3.transform.Find("Handle Slide Area/Handle/value").GetComponent<Text>().text = PlayerPrefs.GetFloat(car.name+"Gear3").ToString("F2");
	 gear3.value = PlayerPrefs.GetFloat(car.name+"Gear3");
	 
	 gear4.transform.Find("Handle Slide Area/Handle/value").GetComponent<Text>().text = PlayerPrefs.GetFloat(car.name+"Gear4").ToString("F2");
	 gear4.value = PlayerPrefs.GetFloat(car.name+"Gear4");
	 
	 gear5.transform.Find("Handle Slide Area/Handle/value").GetComponent<Text>().text = PlayerPrefs.GetFloat(car.name+"Gear5").ToString("F2");
	 gear5.value = PlayerPrefs.GetFloat(car.name+"Gear5");	

	 gear6.transform.Find("Handle Slide Area/Handle/value").GetComponent<Text>().text = PlayerPrefs.GetFloat(car.name+"Gear6").ToString("F2");
	 gear6.value = PlayerPrefs.GetFloat(car.name+"Gear6");	

	 gear7.transform.Find("Handle Slide Area/Handle/value").GetComponent<Text>().text = PlayerPrefs.GetFloat(car.name+"Gear7").ToString("F2");
	 gear7.value = PlayerPrefs.GetFloat(car.name+"Gear7");
	 
	 Click1 ();  
	
	}
	
	public void Set1Gear (float value) {
	
	 // Each SetNGear writes the slider value under the car prefix and mirrors it on the handle
	 // with two decimals.
	 PlayerPrefs.SetFloat(car.name+"Gear1", value);
	 gear1.transform.Find("Handle Slide Area/Handle/value").GetComponent<Text>().text = value.ToString("F2");
	
	}
	
	public void Set2Gear (float value) {
	
	 PlayerPrefs.SetFloat(car.name+"Gear2", value);
	 gear2.transform.Find("Handle Slide Area/Handle/value").GetComponent<Text>().text = value.ToString("F2");
	 
	}
	
	public void Set3Gear (float value) {
	
	 PlayerPrefs.SetFloat(car.name+"Gear3", value);
	 gear3.transform.Find("Handle Slide Area/Handle/value").GetComponent<Text>().text = value.ToString("F2");
	 
	}
	
	public void Set4Gear (float value) {
	
	 PlayerPrefs.SetFloat(car.name+"Gear4", value);
	 gear4.transform.Find("Handle Slide Area/Handle/value").GetComponent<Text>().text = value.ToString("F2");
	 
	}
	
	public void Set5Gear (float value) {
	
	 PlayerPrefs.SetFloat(car.name+"Gear5", value);
	 gear5.transform.Find("Handle Slide Area/Handle/value").GetComponent<Text>().text = value.ToString("F2");
	 
	}
	
	public void Set6Gear (float value) {
	
	 PlayerPrefs.SetFloat(car.name+"Gear6", value);
	 gear6.transform.Find("Handle Slide Area/Handle/value").GetComponent<Text>().text = value.ToString("F2");
	 
	}
	
	public void Set7Gear (float value) {
	
	 PlayerPrefs.SetFloat(car.name+"Gear7", value);
	 gear7.transform.Find("Handle Slide Area/Handle/value").GetComponent<Text>().text = value.ToString("F2");
	 
	}
	
	public void GoWheelsMenu () {
	
	 WheelsMode = true;
	 
	 TuningMode = false;
	 
	 // The saved rim index selects the starting wheel; the price panel shows when that rim has not
	 // been bought for this car.
	 wheel = PlayerPrefs.GetInt(car.name+"Rims");
	 
	 	if(PlayerPrefs.GetInt(car.name+"Wheel"+wheel) != 1){

	 		wheels_price.SetActive(true);
	 	
		} else {
	 	
	 		wheels_price.SetActive(false);
		
		}
		
	}
	
	public void NextWheel () {
	
	 // Browsing only previews the rims on the car; GoBack puts the saved rims back.
	 if(wheel < 6) {
	 
	  wheel ++;
	 
		if(PlayerPrefs.GetInt(car.name+"Wheel"+wheel) != 1){
	 	
	 		wheels_price.SetActive(true);
	 	
		} else {
	 	
	 		wheels_price.SetActive(false);
		
		}
		
	car.GetComponent<Car>().SetRims (wheel);
		
	 } 
	 
	}
	
	public void PrevWheel () {
	
	 if(wheel > 0) {
	 
	  wheel --;
	 
		if(PlayerPrefs.GetInt(car.name+"Wheel"+wheel) != 1){
	 	
	 		wheels_price.SetActive(true);
	 	
		} else {
	 	
	 		wheels_price.SetActive(false);
		
		}
		
	  car.GetComponent<Car>().SetRims (wheel);
		
	 } 
	 
	}
	
	/// <summary>
	/// Every rim costs a flat 1200; an owned rim is just selected. If the rim cannot be afforded,
	/// nothing is saved and the menu stays open.
	/// </summary>
	public void InstallWheel () {
	
	 if(PlayerPrefs.GetInt(car.name+"Wheel"+wheel) != 1) {
	 
	  if(PlayerPrefs.GetInt("Cash") >= 1200) {
	 
	   PlayerPrefs.SetInt(car.name+"Wheel"+wheel, 1);
       PlayerPrefs.SetInt(car.name+"Rims", wheel);
	  
	   PlayerPrefs.SetInt("Cash", PlayerPrefs.GetInt("Cash")-1200);
	  
 	   GoBack();

	  } 
	 
	 } else {
	 
	 PlayerPrefs.SetInt(car.name+"Rims", wheel);
	   
	 GoBack();
	 
	 }

	 Click1();
	
	}
	
	public void GoPaintMenu () {
	
 	 PaintMode = true;
	 
	 MainMenuMode = false;
	 
	 SetPaintPart ("Body");
	 
	 Click1 ();  
	
	}
	
	/// <summary>
	/// Reapplies the saved body and rim colours so that an unsaved preview is dropped when the
	/// target changes; a car with no saved colour reads 0, which is black.
	/// </summary>
	public void SetPaintPart (string str) {
	
	 car.GetComponent<Car>().SetBodyColor (new Color(PlayerPrefs.GetFloat(car.name+"BodyColorR"), PlayerPrefs.GetFloat(car.name+"BodyColorG"), PlayerPrefs.GetFloat(car.name+"BodyColorB")));
	 car.GetComponent<Car>().SetRimsColor (new Color(PlayerPrefs.GetFloat(car.name+"RimsColorR"), PlayerPrefs.GetFloat(car.name+"RimsColorG"), PlayerPrefs.GetFloat(car.name+"RimsColorB")));
	
	 paint_part = str; 
	 
	 Click1();
	
	}
	
	public void SetHUE (float value) {
	
	 h=value;
	 
	 PreviewColor ();

	}
	
	public void SetS (float value) {
	
	 s=value;
	 
	 PreviewColor ();
	 
	}
	
	public void SetV (float value) {
	
	 v=value;
	 
	 PreviewColor ();
	 
	}
	
	/// <summary>
	/// Each save costs 200 and stores the colour the Car currently holds, which is the last preview
	/// applied.
	/// </summary>
	public void SaveColor () {

	 
	 if(paint_part == "Body") {
	 
	  if(PlayerPrefs.GetInt("Cash") >= 200) {

	   PlayerPrefs.SetInt("Cash", PlayerPrefs.GetInt("Cash")-200);
      
	   PlayerPrefs.SetFloat(car.name+"BodyColorR", car.GetComponent<Car> ().BodyColor.r);
	   PlayerPrefs.SetFloat(car.name+"BodyColorG", car.GetComponent<Car> ().BodyColor.g);
	   PlayerPrefs.SetFloat(car.name+"BodyColorB", car.GetComponent<Car> ().BodyColor.b);
	  
	   Bank.text = PlayerPrefs.GetInt("Cash")+"$";
	   Yen_Text.text = PlayerPrefs.GetInt("Yen")+"¥";
	  
	   GoBack ();
	 
	  } 
	 
	 }
	 
	 if(paint_part == "Rims") {
	 
	  if(PlayerPrefs.GetInt("Cash") >= 200) {
	 
	   PlayerPrefs.SetInt("Cash", PlayerPrefs.GetInt("Cash")-200);
	 
	   PlayerPrefs.SetFloat(car.name+"RimsColorR", car.GetComponent<Car> ().RimsColor.r);
	   PlayerPrefs.SetFloat(car.name+"RimsColorG", car.GetComponent<Car> ().RimsColor.g);
	   PlayerPrefs.SetFloat(car.name+"RimsColorB", car.GetComponent<Car> ().RimsColor.b);
	  
	   Bank.text = PlayerPrefs.GetInt("Cash")+"$";
	   Yen_Text.text = PlayerPrefs.GetInt("Yen")+"¥";
	  
 	   GoBack ();
	 
	  } 
	 }
	 
	 Click1 ();  
	
		
	}

	/// <summary>
	/// Converts the hue through six 60-degree segments, scales the result by v, and then blends it
	/// toward the gray level v by (1-s). For example, h = 30, s = 0.5 and v = 0.8 gives (0.8, 0.4,
	/// 0), which becomes (0.8, 0.6, 0.4).
	/// </summary>
	public void PreviewColor () {

  	  // A hue outside 0 to 360 leaves this transparent black.
  	  Color preview_color = Color.clear;
	
	  if(h >= 0 && h <= 60) {
	  
	  float r = 1;
	  float g = h / 60;	  
	  float b = 0;

	  preview_color = new Color (r, g, b);
	    
	  }
	  
	  if(h > 60 && h <= 120) {
	  
	  float r = 1-((h-60)/60);
	  float g = 1;	  
	  float b = 0;

	  preview_color = new Color (r, g, b);
	    
	  }
	  
	  if(h > 120 && h <= 180) {
	  
	  float r = 0;
	  float g = 1;	  
	  float b = ((h-120)/60);

	  preview_color = new Color (r, g, b);
	    
	  }	
	  
	  if(h > 180 && h <= 240) {
	  
	  float r = 0;
	  float g = 1-((h-180)/60);	  
	  float b = 1;

	  preview_color = new Color (r, g, b);
	    
	  }	
	  
      if(h > 240 && h <= 300) {
	  
	  float r = (h-240)/60;
	  float g = 0;	  
	  float b = 1;

	  preview_color = new Color (r, g, b);
	    
	  }	
	  
	  if(h > 300 && h <= 360) {
	  
	  float r = 1;
	  float g = 0;	  
	  float b = 1-((h-300)/60);

	  preview_color = new Color (r, g, b);
	    
	  }	
	  
	  preview_color.r *= v;
	  preview_color.g *= v;
	  preview_color.b *= v;
	  
	  preview_color.r += (v - preview_color.r)*(1-s);
	  preview_color.g += (v - preview_color.g)*(1-s);
	  preview_color.b += (v - preview_color.b)*(1-s);
	  
	  
	  // The part not being painted is reset to its saved colour, so only one part shows a preview.
	  if(paint_part == "Body") {
	 
	    car.GetComponent<Car>().SetBodyColor (preview_color);
	 
	  } else {
	  
	    car.GetComponent<Car>().SetBodyColor (new Color(PlayerPrefs.GetFloat(car.name+"BodyColorR"), PlayerPrefs.GetFloat(car.name+"BodyColorG"), PlayerPrefs.GetFloat(car.name+"BodyColorB")));
	  
	  }
	  
	  
	  if(paint_part == "Rims") {
	 
	    car.GetComponent<Car>().SetRimsColor (preview_color);
	 
	  } else {
	  
 	    car.GetComponent<Car>().SetRimsColor (new Color(PlayerPrefs.GetFloat(car.name+"RimsColorR"), PlayerPrefs.GetFloat(car.name+"RimsColorG"), PlayerPrefs.GetFloat(car.name+"RimsColorB")));
	  
	  }
	  
	}
	
	/// <summary>
	/// Each open screen steps up one level: top-level screens go to the main menu, engine, setup
	/// and wheels go to tuning, and engine part goes to engine. Parent checks run before child
	/// checks, so a single call never steps up two levels.
	/// </summary>
	public void GoBack () {
	
	 /* BACK TO MAIN MENU */

	 if(TuningMode == true) {
	 
	  MainMenuMode = true;
	  TuningMode = false;
	 
	 }
	
	 if(TracksMode == true) {
	 
	  MainMenuMode = true;
	  TracksMode = false;
	 
	 }
	 
	 if(eShopMode == true) {
	 
	  MainMenuMode = true;
	  eShopMode = false;
	 
	 }
	 
	 if(SettingsMode == true) {
	 
	  MainMenuMode = true;
	  SettingsMode = false;
	 
	 }
	 
	 if(ConsoleMode == true) {
	 
	  MainMenuMode = true;
	  ConsoleMode = false;
	 
	 }	 
	 
	 if(TeamsMode == true) {
	 
	  MainMenuMode = true;
	  TeamsMode = false;
	 
	 }	 
	 

	 // Leaving the auction restores the garage visuals and respawns the saved car if the lot was a
	 // different or random car.
	 if(AuctionMode == true) {
	 
	  GarageVisual.SetActive(true);
	  AuctionVisual.SetActive(false);
	  AuctionMode = false;
	 
      if(c != PlayerPrefs.GetInt("Car") || car.GetComponent<Car>().random_car) {
	  
	   SpawnCar (PlayerPrefs.GetInt("Car"));
	  
	  }

	  MainMenuMode = true;
	 
	 }
	

	 if(CarsMode == true) {
	 
      // The car picker can be left only once FirstCar is 1, which keeps a new player there until a
      // car is bought.
      if(PlayerPrefs.GetInt("FirstCar") == 1) {	 
	 
	  MainMenuMode = true;
	  CarsMode = false;
	  
	  if(c != PlayerPrefs.GetInt("Car")) {
	  
	   SpawnCar (PlayerPrefs.GetInt("Car"));
	  
	  }

	  }
	 
	 }
	 
	 // Throws away any unsaved paint preview.
	 if(PaintMode == true) {
	 
	  car.GetComponent<Car>().SetBodyColor (new Color(PlayerPrefs.GetFloat(car.name+"BodyColorR"), PlayerPrefs.GetFloat(car.name+"BodyColorG"), PlayerPrefs.GetFloat(car.name+"BodyColorB")));
	   car.GetComponent<Car>().SetRimsColor (new Color(PlayerPrefs.GetFloat(car.name+"RimsColorR"), PlayerPrefs.GetFloat(car.name+"RimsColorG"), PlayerPrefs.GetFloat(car.name+"RimsColorB")));
	  
	  MainMenuMode = true;
	  PaintMode = false;
	 
	 }
	 
     if(EngineMode == true) {
	 
	  TuningMode = true;
	  EngineMode = false;
	 
	 }
	 
     if(SetupMode == true) {
	 
	  TuningMode = true;
	  SetupMode = false;
	 
	 }	
	 
	 if(WheelsMode == true) {
	 
	  TuningMode = true;
	  WheelsMode = false;
	  
	  car.GetComponent<Car>().SetRims (PlayerPrefs.GetInt(car.name+"Rims"));
	 
	 }
	
     
     if(EnginePartMode == true) {
	 
	  EngineMode = true;
	  EnginePartMode = false;
	 
	 }

	 // Every back step closes the buy dialog and refreshes the money, yen and power labels.
	 BuyDialog.SetActive(false);

	 Bank.text = PlayerPrefs.GetInt("Cash")+"$";
	 Yen_Text.text = PlayerPrefs.GetInt("Yen")+"¥"; 
	 
	 CarPower.text = (car.GetComponent<Car> ().SHP + car.GetComponent<Car> ().THP).ToString("F0")+" HP";
	 
	 Click2 ();  
	
	}
	
	public void Click1 () {
	
	 click1.Play();
	
	}
	
	public void Click2 () {
	
	 click2.Play();
	
	}
	
	public void GoYoutube () {
	
	Application.OpenURL(YoutubeLink);
	
	}
	
	public void GoTwitter () {
	
	Application.OpenURL(TwitterLink);
	
	}
	
	public void GoPinterest () {
	
	Application.OpenURL(PinterestLink);
	
	}
	
	public void GoInstagram () {
	
	Application.OpenURL(InstagramLink);
	
	}
	
	/// <summary>
	/// Opening the store link and closing the prompt both set RateGame to 1 and return to the main
	/// menu.
	/// </summary>
	public void RateGame () {
	
	Application.OpenURL(GooglePlayLink);
	
	LikeGameMode = false;
	 
	MainMenuMode = true;
	
	PlayerPrefs.SetInt("RateGame", 1);
	
	}	
	
	public void CloseLikeMenu () {
	 
	LikeGameMode = false;
	 
	MainMenuMode = true;
	
	PlayerPrefs.SetInt("RateGame", 1);
	
	}	
}
