/*
 * Simulates a drivable car on four WheelColliders, covering engine, gearbox, steering, friction,
 * camera, sound and optional multiplayer sync. Awake caches wheels and seeds first-run tuning into
 * PlayerPrefs. Start then decides whether this copy simulates or only mirrors a networked owner,
 * and applies colors, gear ratios and parts from PlayerPrefs, from random picks or from AI
 * randomization. On the owning copy, FixedUpdate treats the engine sound's pitch as the engine
 * speed: it feeds the power curve, the rev limiter and auto-shift decisions, and the resulting
 * power becomes wheel torque. Input, AI and the shift coroutines all write the shared Throttle,
 * Brake, Clutch and Steer values that FixedUpdate reads. The owner broadcasts its pose each
 * physics step, and remote copies interpolate toward it.
 */
using UnityEngine;
using System.Collections;

public class Car : MonoBehaviour {

    /// <summary>
    /// Pose last received through SendData; remote copies lerp their position toward target_pos
    /// each physics step and snap straight to target_rot.
    /// </summary>
    Vector3 target_pos;
    Vector3 target_rot;
    public int year;
    public int country_index;
    /// <summary>
    /// Divided by 7000 to give the pitch ceiling that acts as the rev limiter, so 7000 gives 1.0
    /// and 8400 gives 1.2.
    /// </summary>
    public int MaxRPM = 7000;
    /// <summary>
    /// Seconds that ShiftUp and ShiftDown hold the clutch in before the gear number changes.
    /// </summary>
    public float ShiftTime = 0.05f;
    /// <summary>
    /// Largest steer angle in degrees; every steer target is clamped to plus or minus this value.
    /// </summary>
    public int SteerLock = 40;
    PhotonView netview;
    /// <summary>
    /// True when offline or when this client owns the network view; it selects full simulation in
    /// FixedUpdate over pure interpolation.
    /// </summary>
    public bool isMine;
    public bool isOnline;
    public GameObject player_info;
    /// <summary>
    /// When false, player input is replaced by zero throttle and steer with the handbrake held, and
    /// drift scoring is skipped.
    /// </summary>
    public bool Driveble = true;
    /// <summary>
    /// Skips the PlayerPrefs first-run seeding and makes Start use random colors and
    /// SetAllRandomParts.
    /// </summary>
    public bool random_car;
    public int Price;
    public GameObject smoke;
    public GameObject crash_fx;
    /// <summary>
    /// Every friction stiffness is divided by (1 + Snow), so 0 leaves grip unchanged and 1 halves
    /// it.
    /// </summary>
    public float Snow;

    DriftScore score_manager;
    /// <summary>
    /// Each entry names a child transform holding part variants; the same name is the PlayerPrefs
    /// key suffix and the Resources folder under "Parts/".
    /// </summary>
    public string[] parts_categories;

    public Color BodyColor;
    public Color RimsColor;
    /// <summary>
    /// Evaluated at the engine sound pitch to scale wheel power, so its x axis is in pitch units
    /// rather than rpm.
    /// </summary>
    public AnimationCurve HP;
    /// <summary>
    /// Multipliers for the speed and rpm dashboard needle angles.
    /// </summary>
    public float speed_factor = 1;
    public float rpm_factor = 1;
    /// <summary>
    /// SHP is base power and THP is power added by parts; FixedUpdate combines them into WHP, which
    /// is multiplied by 13 and split between the axles.
    /// </summary>
    public int SHP;
    public int THP;
    public float WHP;

    public bool AI;
    public Transform driver;
    public UnityEngine.AI.NavMeshAgent navi;
    public Vector3 destination;

    //sound
    public AudioSource RevEngineSound;
    /// <summary>
    /// Switched on by SetPower or by a saved or random Turbo part; it enables spool, blow-off and
    /// full-boost sounds.
    /// </summary>
    public bool Turbo = false;
    public AudioSource TurboSound;
    public AudioSource FullBoostSound;
    public AudioSource BOVSound;
    public AudioSource FullBoostBOVSound;
    public AudioSource BackfireSound;
    /// <summary>
    /// Latches that keep the blow-off sound and lift-off backfire from repeating during one
    /// throttle lift; they reset whenever throttle is pressed.
    /// </summary>
    bool BOV_played;
    bool BF_played;
    public GameObject Brakes;
    public ParticleSystem Backfire;
    public float NOS_Amount;
    /// <summary>
    /// Added to SHP + THP in the power formula only while NOS_Active is true.
    /// </summary>
    public float NOS_Power;
    public bool NOS_Active;
    /// <summary>
    /// Turbo part power scaled by 1/210, so a 105 hp turbo gives 0.5.
    /// </summary>
    public float turbo_bar;

    /// <summary>
    /// Set by the shift coroutines for ShiftTime seconds; the automatic box will not start another
    /// shift while it is true.
    /// </summary>
    public bool Shifting;
    public WheelCollider FL;
    public WheelCollider FR;
    public WheelCollider RL;
    public WheelCollider RR;
	Transform FLWheel;
	Transform FRWheel;
	Transform RLWheel;
	Transform RRWheel;

	public float Speed;
	public float rpm;
	[Range(0, 6)]
	public float[] gears;
	/// <summary>
	/// -1 is reverse, 0 neutral and 1 up to gears.Length the forward gears.
	/// </summary>
	public int gear;
	/// <summary>
	/// Torque and rpm split, where 0 is front drive and 1 rear drive; 0.3 sends 70% of torque to
	/// the front wheels and 30% to the rear.
	/// </summary>
	public float DriveTrain;

	public float ThrottleValue;
	public float BrakeValue;
    public float EBrakeValue;
	public float SteerValue;
	/// <summary>
	/// 1 means fully disengaged; power is multiplied by (1 - ClutchValue), and FixedUpdate eases it
	/// back toward 0.
	/// </summary>
	public float ClutchValue;

    Vector3 localVel;
    public bool AutoGearBox;
    public Transform InteriorWheel;
    public Transform Cam;
    /// <summary>
    /// Resting camera offset captured in Awake; the camera is lerped around this point each step.
    /// </summary>
    Vector3 CamTargetPos;
    public Transform RPM_dash;
    public Transform Speed_dash;

    public bool LaunchControl;
    public bool WaitMode;
    public MeshRenderer[] body_paints;
    public MeshRenderer[] rims_paints;
    WheelHit hitR;
    WheelHit hitL;

    /// <summary>
    /// Suspension distance and part indices last applied; they are kept so SendCarInfo can replay
    /// the same look on other clients.
    /// </summary>
    float curent_drop;
    int current_rims;
    int current_exhaust;
    int current_misc;


    /// <summary>
    /// Wheel colliders and visuals are looked up by fixed child paths, so a prefab missing
    /// FL/Collider, FL/Wheel or CAM will throw here.
    /// </summary>
    void Awake () {
        netview = GetComponent<PhotonView>();
        FL = transform.Find("FL/Collider").GetComponent<WheelCollider>();
        FR = transform.Find("FR/Collider").GetComponent<WheelCollider>();
        RL = transform.Find("RL/Collider").GetComponent<WheelCollider>();
        RR = transform.Find("RR/Collider").GetComponent<WheelCollider>();        
        FLWheel = transform.Find("FL/Wheel");
        FRWheel = transform.Find("FR/Wheel");
        RLWheel = transform.Find("RL/Wheel");
        RRWheel = transform.Find("RR/Wheel");
        // Shifts the body's center of mass 0.25 down and 0.2 forward from its current value, which
        // steadies roll and pitch.
        GetComponent<Rigidbody>().centerOfMass += new Vector3(0, -0.25f, 0.2f);
        Cam = transform.Find("CAM");
        // Captured before any camera motion so later offsets are relative to the authored
        // position.
        CamTargetPos = Cam.localPosition;

        

        if (!random_car)
        {
            // The per-car NewCar flag marks first launch; seeding white colors and stock ratios
            // then keeps SetGearBox from reading unset keys as zero ratios.
            if (PlayerPrefs.GetInt(gameObject.name + "NewCar") != 1)
            {
                PlayerPrefs.SetFloat(gameObject.name + "BodyColorR", 1);
                PlayerPrefs.SetFloat(gameObject.name + "BodyColorG", 1);
                PlayerPrefs.SetFloat(gameObject.name + "BodyColorB", 1);
                PlayerPrefs.SetFloat(gameObject.name + "RimsColorR", 1);
                PlayerPrefs.SetFloat(gameObject.name + "RimsColorG", 1);
                PlayerPrefs.SetFloat(gameObject.name + "RimsColorB", 1);
                PlayerPrefs.SetInt(gameObject.name + "Wheel0", 1);
                PlayerPrefs.SetFloat(gameObject.name + "Gear1", gears[0]);
                PlayerPrefs.SetFloat(gameObject.name + "Gear2", gears[1]);
                PlayerPrefs.SetFloat(gameObject.name + "Gear3", gears[2]);
                PlayerPrefs.SetFloat(gameObject.name + "Gear4", gears[3]);
                PlayerPrefs.SetFloat(gameObject.name + "Gear5", gears[4]);
                PlayerPrefs.SetFloat(gameObject.name + "Gear6", gears[5]);                
                // A seventh ratio is saved only for cars whose gears array has one.
                if (gears.Length > 6)
                {
                    PlayerPrefs.SetFloat(gameObject.name + "Gear7", gears[6]);
                }
                PlayerPrefs.SetInt(gameObject.name + "NewCar", 1);
            }
        }


        // score_manager stays null when the scene has no DriftScore.
        if (FindObjectOfType<DriftScore>() != null)
            score_manager = FindObjectOfType<DriftScore>();

        //SET SMOKE SYSTEM
        var tmp = Instantiate(smoke, FL.transform.position, Quaternion.identity);
        tmp.transform.parent = FL.transform;
        tmp.name = "smoke";

        var tmp2 = Instantiate(smoke, FR.transform.position, Quaternion.identity);
        tmp2.transform.parent = FR.transform;
        tmp2.name = "smoke";

        var tmp3 = Instantiate(smoke, RL.transform.position, Quaternion.identity);
        tmp3.transform.parent = RL.transform;
        tmp3.name = "smoke";

        var tmp4 = Instantiate(smoke, RR.transform.position, Quaternion.identity);
        tmp4.transform.parent = RR.transform;
        tmp4.name = "smoke";
    }


    /// <summary>
    /// Only materials whose name contains "Body" are recolored, which leaves glass, trim and
    /// similar slots alone on multi-material renderers. Reading renderer.materials gives
    /// per-renderer instances, so one car's paint does not change others that share the asset.
    /// </summary>
    public void SetBodyColor(Color color)
    {
        for (int i = 0; i < body_paints.Length; i++)
        {
            if (body_paints[i].materials.Length > 1)
            {
                for (int j = 0; j < body_paints[i].materials.Length; j++)
                {
                    if (body_paints[i].materials[j].name.Contains("Body"))
                    {
                        body_paints[i].materials[j].color = color;
                    }
                }
            }
            else
            {
                if (body_paints[i].material.name.Contains("Body"))
                {
                    body_paints[i].material.color = color;
                }
            }
        }
        // Stored so OnPhotonPlayerConnected can send the color actually shown, including random or
        // AI colors.
        BodyColor = color;
    }

    /// <summary>
    /// Single-material rim renderers are recolored whole; with several materials only slot 1
    /// changes.
    /// </summary>
    public void SetRimsColor(Color color)
    {
        for (int i = 0; i < rims_paints.Length; i++)
        {
            if (rims_paints[i].materials.Length == 1)
            {
                rims_paints[i].material.color = color;
            }
            else
            {
                rims_paints[i].materials[1].color = color;
            }
        }
        RimsColor = color;
    }

    /// <summary>
    /// Under each wheel's WHEEL/Rims/Rims, only the child at index rim is activated and all others
    /// are hidden. For example, rim 2 with five children shows child 2. An index past the child
    /// count hides every rim.
    /// </summary>
    public void SetRims(int rim)
    {
        for (int i = 0; i < FLWheel.transform.Find("WHEEL/Rims/Rims").childCount; i++)
        {
            if (i == rim)
            {
                FLWheel.transform.Find("WHEEL/Rims/Rims").GetChild(i).gameObject.SetActive(true);
            }
            else
            {
                FLWheel.transform.Find("WHEEL/Rims/Rims").GetChild(i).gameObject.SetActive(false);
            }
        }

        for (int i = 0; i < FRWheel.transform.Find("WHEEL/Rims/Rims").childCount; i++)
        {
            if (i == rim)
            {
                FRWheel.transform.Find("WHEEL/Rims/Rims").GetChild(i).gameObject.SetActive(true);
            }
            else
            {
                FRWheel.transform.Find("WHEEL/Rims/Rims").GetChild(i).gameObject.SetActive(false);
            }
        }

        for (int i = 0; i < RLWheel.transform.Find("WHEEL/Rims/Rims").childCount; i++)
        {
            if (i == rim)
            {
                RLWheel.transform.Find("WHEEL/Rims/Rims").GetChild(i).gameObject.SetActive(true);
            }
            else
            {
                RLWheel.transform.Find("WHEEL/Rims/Rims").GetChild(i).gameObject.SetActive(false);
            }
        }

        for (int i = 0; i < RRWheel.transform.Find("WHEEL/Rims/Rims").childCount; i++)
        {
            if (i == rim)
            {
                RRWheel.transform.Find("WHEEL/Rims/Rims").GetChild(i).gameObject.SetActive(true);
            }
            else
            {
                RRWheel.transform.Find("WHEEL/Rims/Rims").GetChild(i).gameObject.SetActive(false);
            }
        }

    }



    /// <summary>
    /// Reads ratios saved under Gear1..Gear7; these keys are filled by Awake's first-run seeding or
    /// by other code writing the same keys.
    /// </summary>
    public void SetGearBox()
    {
        gears[0] = PlayerPrefs.GetFloat(gameObject.name + "Gear1");
        gears[1] = PlayerPrefs.GetFloat(gameObject.name + "Gear2");
        gears[2] = PlayerPrefs.GetFloat(gameObject.name + "Gear3");
        gears[3] = PlayerPrefs.GetFloat(gameObject.name + "Gear4");
        gears[4] = PlayerPrefs.GetFloat(gameObject.name + "Gear5");
        gears[5] = PlayerPrefs.GetFloat(gameObject.name + "Gear6");
        if (gears.Length > 6)
        {
            gears[6] = PlayerPrefs.GetFloat(gameObject.name + "Gear7");
        }
    }

    /// <summary>
    /// Weighted sum of upgrade levels: Pistons 5, Exhaust 4, Intake 3, Turbo 40 and ECU 6 per
    /// level, so Pistons 2 with Turbo 1 gives 10 + 40 = 50. Any Turbo level above zero also
    /// switches on turbo sounds.
    /// </summary>
    public void SetPower()
    {
        THP = PlayerPrefs.GetInt(gameObject.name + "Pistons") * 5 + 
            PlayerPrefs.GetInt(gameObject.name + "Exhaust") * 4 + 
            PlayerPrefs.GetInt(gameObject.name + "Intake") * 3 + 
            PlayerPrefs.GetInt(gameObject.name + "Turbo") * 40 + 
            PlayerPrefs.GetInt(gameObject.name + "ECU") * 6;
        if (PlayerPrefs.GetInt(gameObject.name + "Turbo") > 0)
        {
            Turbo = true;
        }        
    }

    /// <summary>
    /// For each category, every variant is hidden, then the saved one is shown and its hp is read
    /// from its Resources info prefab. The totals and indices are reset first so repeated calls do
    /// not add power twice.
    /// </summary>
    public void SetAllParts()
    {
        THP = 0;
        turbo_bar = 0;
        curent_drop = 0;
        current_misc = 0;
        current_exhaust = 0;
        for (int k = 0; k < parts_categories.Length; k++)
        {
            Transform category = transform.Find(parts_categories[k]);
            int current_index = 0;
            // current_index ends as the position of the child whose name matches the saved string,
            // or stays 0 if none matches.
            for (int j = 0; j < category.childCount; j++)
            {
                if (PlayerPrefs.GetString(gameObject.name + parts_categories[k]) == category.GetChild(j).name)
                {
                    current_index = j;
                }
                category.GetChild(j).gameObject.SetActive(false);
            }
            // A non-empty saved name is looked up as a child; an empty string falls through to the
            // stock child at index 0.
            if (PlayerPrefs.GetString(gameObject.name + parts_categories[k]).Length > 0)
            {
                category.Find(PlayerPrefs.GetString(gameObject.name + parts_categories[k])).gameObject.SetActive(true);
                int hp = Resources.Load<GameObject>("Parts/" + parts_categories[k] + "/" + PlayerPrefs.GetString(gameObject.name + parts_categories[k]) + "/info").GetComponent<part_info>().hp;
                THP += hp;
                if (parts_categories[k] == "Misc")
                {
                    current_misc = current_index;
                }                
                if (parts_categories[k] == "Exhaust")
                {
                    current_exhaust = current_index;
                }
                if (parts_categories[k] == "Turbo")
                {
                    Turbo = true;
                    // turbo_bar is derived from the turbo part's hp, for example 105 hp gives 0.5.
                    turbo_bar = hp / 210f;
                }
                if (parts_categories[k] == "Rims")
                {
                    SetRims(current_index);
                    current_rims = current_index;
                }                
            }
            else
            {
                category.GetChild(0).gameObject.SetActive(true);
                if (parts_categories[k] == "Rims")
                {
                    SetRims(0);
                }
            }
            // Drop follows 0.3 / (1 + index/6): index 0 gives 0.3, 3 gives 0.2 and 6 gives 0.15.
            // With no saved coilover the index is 0, so the stock 0.3 is applied.
            if (parts_categories[k] == "Coilovers")
            {
                SetDrop(0.3f / (1f + current_index / 6f));
                curent_drop = 0.3f / (1f + current_index / 6f);
            }
        }

        // Only the owning client, when connected, pushes its colors, drop and part indices to
        // everyone else after parts change.
        if (PhotonNetwork.connected && isMine)
            netview.RPC("SendCarInfo", PhotonTargets.Others,
            new Vector3(PlayerPrefs.GetFloat(gameObject.name + "BodyColorR"), PlayerPrefs.GetFloat(gameObject.name + "BodyColorG"), PlayerPrefs.GetFloat(gameObject.name + "BodyColorB")),
            new Vector3(PlayerPrefs.GetFloat(gameObject.name + "RimsColorR"), PlayerPrefs.GetFloat(gameObject.name + "RimsColorG"), PlayerPrefs.GetFloat(gameObject.name + "RimsColorB")),
            curent_drop, current_rims, current_exhaust, current_misc);
    }

    /// <summary>
    /// The same suspension distance is applied to all four wheels.
    /// </summary>
    public void SetDrop(float v)
    {
        FL.suspensionDistance = v;
        FR.suspensionDistance = v;
        RL.suspensionDistance = v;
        RR.suspensionDistance = v;
    }

    /// <summary>
    /// Ownership is settled before parts are applied, because only the owning copy configures and
    /// simulates the car.
    /// </summary>
    void Start()
    {
        //SET ONLINE
        if (PhotonNetwork.connected)
        {
            isMine = netview.isMine;
            if (isMine)
            {
                // Tells every other client to attach this player's name label to their copy of the
                // car.
                netview.RPC("SendPlayerInfo", PhotonTargets.Others, PlayerPrefs.GetString("PlayerName"));
            }
        }
        else
        {
            isMine = true;
        }
        isOnline = PhotonNetwork.connected;

        if (isMine)
        {
            //GEARBOX
            if (AI)
            {
                AutoGearBox = true;
                for (int i = 0; i < gears.Length; i++)
                {
                    gears[i] *= Random.Range(0.93f, 1.07f);
                }
                // Random.Range(-1, 2) clamped to 0..1 leaves roughly a third of each channel at 0,
                // a third at 1 and a third in between, which favours strong colors.
                SetBodyColor(new Color(
                    Mathf.Clamp(Random.Range(-1f, 2f), 0f, 1f),
                    Mathf.Clamp(Random.Range(-1f, 2f), 0f, 1f),
                    Mathf.Clamp(Random.Range(-1f, 2f), 0f, 1f)
                   ));
            }
            else
            {
                if (!random_car)
                {
                    //SET PARTS
                    SetBodyColor(new Color(
                    PlayerPrefs.GetFloat(gameObject.name + "BodyColorR"),
                    PlayerPrefs.GetFloat(gameObject.name + "BodyColorG"),
                    PlayerPrefs.GetFloat(gameObject.name + "BodyColorB")
                    ));

                    SetRimsColor(new Color(
                    PlayerPrefs.GetFloat(gameObject.name + "RimsColorR"),
                    PlayerPrefs.GetFloat(gameObject.name + "RimsColorG"),
                    PlayerPrefs.GetFloat(gameObject.name + "RimsColorB")
                    ));
                    // Saved ratios and parts are loaded for a player car; SetAllParts also
                    // broadcasts the resulting look when online.
                    SetGearBox();
                    SetAllParts();
                }
                else
                {
                    SetBodyColor(new Color(
                        Mathf.Clamp(Random.Range(-1f, 2f), 0f, 1f),
                        Mathf.Clamp(Random.Range(-1f, 2f), 0f, 1f),
                        Mathf.Clamp(Random.Range(-1f, 2f), 0f, 1f)
                       ));

                    SetRimsColor(new Color(
                        Mathf.Clamp(Random.Range(-1f, 2f), 0f, 1f),
                        Mathf.Clamp(Random.Range(-1f, 2f), 0f, 1f),
                        Mathf.Clamp(Random.Range(-1f, 2f), 0f, 1f)
                       ));
                    SetAllRandomParts();
                }
            }

            // Shifts from neutral into first gear after ShiftTime, with the clutch released
            // through the usual shift path.
            StartCoroutine(ShiftUp());
        }
        else
        {
            // A remote copy is kinematic with colliders off, so only received poses move it and it
            // does not push local physics.
            GetComponent<Rigidbody>().isKinematic = true;
            GetComponent<BoxCollider>().enabled = false;
            transform.Find("Roof").GetComponent<BoxCollider>().enabled = false;
            transform.Find("Headlights").gameObject.SetActive(false);
        }        
    }

    /// <summary>
    /// Spawns the name label as a child of this car so it follows the car.
    /// </summary>
    [PunRPC]
    void SendPlayerInfo(string name)
    {
        GameObject tmp = Instantiate(player_info, transform.position, transform.rotation);
        tmp.transform.parent = transform;
        tmp.transform.Find("name").GetComponent<TextMesh>().text = name;
    }



    /// <summary>
    /// The owning copy runs the whole simulation; remote copies only place wheels, interpolate the
    /// pose and toggle their model by camera distance.
    /// </summary>
    void FixedUpdate () {
        if (isMine)
        {
            //SPEED/RPM
            if (DriveTrain < 0.5f)
                rpm = (Mathf.Abs(FL.rpm) + Mathf.Abs(FR.rpm)) / 2;
            else
                rpm = (Mathf.Abs(RL.rpm) + Mathf.Abs(RR.rpm)) / 2;

            // Body speed in m/s times 2.4, so 10 m/s reads 24; every speed threshold in this class
            // uses this scale.
            Speed = GetComponent<Rigidbody>().velocity.magnitude * 2.4f;
            // Velocity in car space, with x as sideslip and z as forward; x/(1 + |z|) serves below
            // as a slip-angle measure for steering, friction and camera.
            localVel = transform.InverseTransformDirection(GetComponent<Rigidbody>().velocity);

            //BACKFIRE && BOV && TURBO
            if (Turbo)
            {
                // Spool volume eases toward throttle/2 times (pitch - 0.3); at full throttle and
                // pitch 1.0 the target is 0.35, and pitch at or below 0.3 gives silence.
                TurboSound.volume = Mathf.Lerp(TurboSound.volume, 1f  * ThrottleValue / 2f * Mathf.Clamp(RevEngineSound.pitch - 0.3f, 0, 10), 0.15f);
                TurboSound.pitch = Mathf.Lerp(TurboSound.pitch, RevEngineSound.pitch * 1.0f, 0.1f);
                FullBoostSound.pitch = 0.9f + TurboSound.pitch * 0.1f;
                // Full boost needs throttle, an engaged clutch (below 0.1), spool volume above
                // 0.16 and pitch above 0.45. Its volume also raises power by (1 + volume/4), up to
                // 17.5% at 0.7.
                if (ThrottleValue > 0 && ClutchValue < 0.1f)
                {
                    if (TurboSound.volume > 0.16f)
                    {
                        
                        if (RevEngineSound.pitch > 0.45f)
                        {
                            FullBoostSound.volume = Mathf.Lerp(FullBoostSound.volume, 0.7f, 0.04f);
                        }
                        else
                        {                            
                            FullBoostSound.volume = Mathf.Lerp(FullBoostSound.volume, 0, 0.2f);
                        }
                    }
                    else
                    {
                        FullBoostSound.volume = Mathf.Lerp(FullBoostSound.volume, 0, 0.2f);
                    }
                }
                else
                {
                    FullBoostSound.volume = Mathf.Lerp(FullBoostSound.volume, 0, 0.2f);
                }                
                // Pressing throttle re-arms the lift-off blow-off and backfire; releasing it
                // triggers them.
                if (ThrottleValue > 0)
                {
                    BOV_played = false;
                    BF_played = false;
                }
                else
                {
                    if (!BOV_played)
                    {
                        // Blow-off plays only when the spool pitch is above 0.3; the full-boost
                        // variant is added above engine pitch 0.9, both at four times the spool
                        // volume.
                        if (TurboSound.pitch > 0.3f)
                        {
                            if (RevEngineSound.pitch > 0.9f)
                            {
                                FullBoostBOVSound.volume = TurboSound.volume * 4;
                                FullBoostBOVSound.Play();
                            }
                            BOVSound.volume = TurboSound.volume * 4;
                            BOVSound.Play();
                            BOV_played = true;
                        }
                        // Random.Range(0, 10) returns 0..9, so > 5 gives a 40% backfire chance on
                        // each step until the blow-off latch is set.
                        if (RevEngineSound.pitch > 0.3f && Random.Range(0, 10) > 5)
                        {
                            Backfire.Emit(1);
                            Backfire.transform.GetChild(0).GetComponent<ParticleSystem>().Emit(1);
                            BackfireSound.volume = RevEngineSound.volume;
                            BackfireSound.Play();
                        }
                    }
                }
            }
            else
            {
                TurboSound.volume = 0;
            }

            //SOUND ENGINE            
            RevEngineSound.volume = Mathf.Clamp(RevEngineSound.pitch * 0.9f*(1 +ThrottleValue), 0.3f, 1);
            if (gear > 0)
            {
                // At or above MaxRPM/7000 the limiter branch runs instead: the pitch drops by 0.15
                // and the driven wheels get 2000 brake torque split by DriveTrain.
                if (RevEngineSound.pitch < MaxRPM / 7000f)
                {
                    if (ClutchValue > 0)
                    {                        
                        // With the clutch slipping, pitch is pulled toward the wheel-derived value
                        // (1 - clutch)(1 + rpm/9)/(145/ratio). With clutch 0, rpm 400 and ratio 3
                        // that is 45.4/48.3, about 0.94, clamped to 0.1..limit+0.01.
                        RevEngineSound.pitch = Mathf.Lerp(RevEngineSound.pitch, Mathf.Clamp((1 - ClutchValue) * (1 + rpm / 9f) / (145 / gears[gear - 1]), 0.1f, MaxRPM / 7000f + 0.01f), 0.2f);
                        if (RevEngineSound.pitch < MaxRPM / 7000f)
                        {
                            // Free revving from throttle grows with clutch slip: at full throttle
                            // and clutch 1 the pitch rises by about 0.23 per step.
                            RevEngineSound.pitch += ThrottleValue / 19f * ClutchValue * 4.4f;
                        }
                        else
                        {
                            RevEngineSound.volume = 0.3f;
                            RevEngineSound.pitch -= 0.15f;
                            // Random.Range(0, 3) == 2 gives a one-in-three backfire pop on each
                            // limiter hit above pitch 0.7.
                            if (Random.Range(0, 3) == 2 && RevEngineSound.pitch > 0.7f)
                            {
                                BackfireSound.volume = TurboSound.volume * 4;
                                BackfireSound.Play();
                            }
                        }
                    }
                }
                else
                {
                    RevEngineSound.volume = 0.3f;
                    RevEngineSound.pitch -= 0.15f;
                    FL.brakeTorque = (1 - DriveTrain) * 2000;
                    FR.brakeTorque = (1 - DriveTrain) * 2000;
                    RL.brakeTorque = DriveTrain * 2000;
                    RR.brakeTorque = DriveTrain * 2000;
                }


                if (gear >= 0)
                {
                    // Power is given only while wheel rpm is under the gear's ceiling 150/ratio
                    // times MaxRPM/7000. With ratio 3 and MaxRPM 7000, that needs 1 + rpm/10 < 50,
                    // so rpm below 490; past it WHP is -30 as engine braking.
                    if (1 + rpm / 10f < 150 / gears[gear - 1] * (MaxRPM / 7000f))
                    {
                        if (gear == 1)
                        {
                            // Below Speed 20 in first gear a launch formula is used instead of the
                            // curve: (SHP + THP) times 1 + 1/(1 + Speed/2), so the factor is 2 at
                            // standstill and 1.1 at Speed 18.
                            if (Speed > 20)
                            {
                                if (!NOS_Active)
                                {
                                    // Normal power is clutch engagement times throttle times total
                                    // power times boost times gear factor times the HP curve at
                                    // current pitch; ratio 3 gives a gear factor of 0.6.
                                    WHP = (1 - ClutchValue) * ThrottleValue * (SHP + THP) * (1 + FullBoostSound.volume / 4f) * (0.1f + gears[gear - 1] / 6f) * HP.Evaluate(RevEngineSound.pitch);
                                }
                                else
                                {
                                    WHP = (1 - ClutchValue) * ThrottleValue * (SHP + THP + NOS_Power) * (1 + FullBoostSound.volume / 4f) * (0.1f + gears[gear - 1] / 6f) * HP.Evaluate(RevEngineSound.pitch);
                                }
                            }
                            else
                            {                                
                                WHP = (SHP + THP) * (1 + 1 / (1 + Speed / 2)) *  (1 - ClutchValue) * ThrottleValue;
                            }
                        }
                        else
                        {
                            if (!NOS_Active)
                            {
                                WHP = (1 - ClutchValue) * ThrottleValue * (SHP + THP) * (1 + FullBoostSound.volume / 4f) * (0.1f + gears[gear - 1] / 6f) * HP.Evaluate(RevEngineSound.pitch);
                            }
                            else
                            {
                                WHP = (1 - ClutchValue) * ThrottleValue * (SHP + THP + NOS_Power) * (1 + FullBoostSound.volume / 4f) * (0.1f + gears[gear - 1] / 6f) * HP.Evaluate(RevEngineSound.pitch);
                            }
                        }

                    }
                    else
                    {
                        if (gear != 0)
                        {
                            WHP = -30;
                        }
                    }

                }

            }
            else if (gear == -1)
            {
                // Reverse always uses the first ratio. The manual box drives it with throttle, the
                // automatic box with the brake input, and WHP is negative so the car moves
                // backward.
                if (1 + rpm / 10f < 150 / gears[0] * (MaxRPM / 7000f))
                {
                    if (!AutoGearBox)
                    {
                        WHP = -ThrottleValue * (SHP + THP) * (0.1f + gears[0] / 6f) * HP.Evaluate(RevEngineSound.pitch);
                    }
                    else
                    {
                        WHP = -BrakeValue * (SHP + THP) * (0.1f + gears[0] / 6f) * HP.Evaluate(RevEngineSound.pitch);
                    }
                }
                else
                {
                    WHP = -30;
                }
                RevEngineSound.pitch = Mathf.Lerp(RevEngineSound.pitch, Mathf.Clamp((1 - ClutchValue) * (1 + rpm / 9f) / (145 / gears[0]), 0.1f, MaxRPM / 7000f + 0.01f), 0.2f);
                if (RevEngineSound.pitch < MaxRPM / 7000f)
                {                        
                    RevEngineSound.pitch += ThrottleValue / 19f * ClutchValue * 4.4f;
                }
                else
                {
                        
                    RevEngineSound.volume = 0.3f;
                    RevEngineSound.pitch -= 0.15f;
                    // In reverse the limiter backfire also requires a turbo.
                    if (Turbo && Random.Range(0, 3) == 2 && RevEngineSound.pitch > 0.7f )
                    {
                        BackfireSound.volume = TurboSound.volume * 4;
                        BackfireSound.Play();
                    }
                }                
            }
            else
            {
                // Neutral gives no power. Below Speed 20, throttle revs the engine by throttle/19
                // per step with 0.01 idle decay; above it the pitch only decays.
                WHP = 0;
                if (!LaunchControl)
                {
                    if (RevEngineSound.pitch < MaxRPM / 7000f)
                    {
                        if (RevEngineSound.pitch > 0.1f)
                        {
                            if (Speed < 20f)
                            {
                                RevEngineSound.pitch += ThrottleValue / 19f - 0.01f;
                            }
                            else
                            {
                                RevEngineSound.pitch += 0 - 0.01f;
                            }
                        }
                        else
                        {
                            RevEngineSound.pitch += ThrottleValue / 19f;
                        }
                    }
                    else
                    {
                        RevEngineSound.volume = 0.3f;
                        RevEngineSound.pitch -= 0.15f;
                    }
                }
                else
                {
                    // Launch control holds revs near pitch 0.75: it climbs at throttle/25 per
                    // step, then falls back by 0.13 with a one-in-three backfire.
                    if (RevEngineSound.pitch < 0.75f)
                    {
                        if (RevEngineSound.pitch > 0.1f)
                        {
                            RevEngineSound.pitch += ThrottleValue / 25f - 0.01f;
                        }
                        else
                        {
                            RevEngineSound.pitch += ThrottleValue / 25f;
                        }
                    }
                    else
                    {
                        RevEngineSound.volume = 0.3f;
                        RevEngineSound.pitch -= 0.13f;
                        if (Random.Range(0, 3) == 2)
                        {
                            Backfire.Emit(1);
                            Backfire.transform.GetChild(0).GetComponent<ParticleSystem>().Emit(1);
                            BackfireSound.volume = RevEngineSound.volume;
                            BackfireSound.Play();
                        }
                    }
                }
            }                   

            //BRAKES
            Brakes.SetActive(BrakeValue>0);
            // Extra braking drag of 5000 times BrakeValue is applied only while moving forward
            // faster than 2 m/s.
            if (localVel.z > 2)
            {
                GetComponent<Rigidbody>().AddForce(transform.forward * -(5000 * BrakeValue));
            }
            //STEER
            if (!AI)
            {
                if (gear >= 0)
                {
                    // The steer target shrinks with speed, SteerValue*SteerLock/(1 + Speed/45),
                    // plus automatic counter-steer from sideslip. At Speed 45 with full lock 40
                    // the driver input gives 20 degrees.
                    FL.steerAngle = Mathf.Clamp(Mathf.Lerp(FL.steerAngle, SteerValue * SteerLock / (1 + Speed / 45) + localVel.x / (1 + localVel.z / 12) * 6, 0.3f), -SteerLock, SteerLock);
                    FR.steerAngle = Mathf.Clamp(Mathf.Lerp(FR.steerAngle, SteerValue * SteerLock / (1 + Speed / 45) + localVel.x / (1 + localVel.z / 12) * 6, 0.3f), -SteerLock, SteerLock);
                }
                else
                {
                    // In reverse the counter-steer term is dropped and the lerp is slower.
                    FL.steerAngle = Mathf.Clamp(Mathf.Lerp(FL.steerAngle, SteerValue * SteerLock / (1 + Speed / 45), 0.25f), -SteerLock, SteerLock);
                    FR.steerAngle = Mathf.Clamp(Mathf.Lerp(FR.steerAngle, SteerValue * SteerLock / (1 + Speed / 45), 0.25f), -SteerLock, SteerLock);
                }
            }
            else
            {
                // AI steering uses the full lock with no speed reduction, but keeps the
                // counter-steer.
                FL.steerAngle = Mathf.Clamp(Mathf.Lerp(FL.steerAngle, SteerValue * SteerLock + localVel.x / (1 + localVel.z / 12) * 6, 0.3f), -SteerLock, SteerLock);
                FR.steerAngle = Mathf.Clamp(Mathf.Lerp(FR.steerAngle, SteerValue * SteerLock + localVel.x / (1 + localVel.z / 12) * 6, 0.3f), -SteerLock, SteerLock);
            }

            if (!AI)
            {
                // The interior wheel turns six times the road-wheel angle; the needles are
                // proportional to pitch and speed.
                InteriorWheel.localEulerAngles = new Vector3(0, FL.steerAngle * 6, 0);
                RPM_dash.localEulerAngles = new Vector3(0, RevEngineSound.pitch * 170 * rpm_factor, 0);
                Speed_dash.localEulerAngles = new Vector3(0, Speed * 1.3f * speed_factor, 0);
            }


            // Speed cap for the current gear: at or above 110/ratio a 20000 backward force is
            // applied, so ratio 1 caps near 110 and ratio 2 near 55.
            if (gear > 0 && Speed >= 110f / gears[gear - 1])
            {
                GetComponent<Rigidbody>().AddForce(transform.forward * -20000);
            }

            //CLUTCH
            if (Speed < 20)
            {
                 ClutchValue = Mathf.Lerp(ClutchValue, 0, 0.09f);
            }
            else
            {
                ClutchValue = Mathf.Lerp(ClutchValue, 0, 0.4f);
            }


            //MOTOR TORQUE
            FL.motorTorque = WHP * (1 - DriveTrain) * 13;
            FR.motorTorque = WHP * (1 - DriveTrain) * 13;
            RL.motorTorque = WHP * DriveTrain * 13;
            RR.motorTorque = WHP * DriveTrain * 13;

            //BRAKE TORQUE
            if (!AutoGearBox)
            {
                FL.brakeTorque = BrakeValue * 1500;
                FR.brakeTorque = BrakeValue * 1500;
                RL.brakeTorque = BrakeValue * 500 + EBrakeValue * 5000;
                RR.brakeTorque = BrakeValue * 500 + EBrakeValue * 5000;
            }
            else
            {

                // The automatic box doubles as reverse selection. Moving forward, it brakes hard
                // and leaves reverse for first. Stopped or rolling back, the brake alone engages
                // reverse, and throttle selects first.
                if (localVel.z > 0.1f)
                {
                    FL.brakeTorque = BrakeValue * 3200;
                    FR.brakeTorque = BrakeValue * 3200;
                    RL.brakeTorque = BrakeValue * 1000 + EBrakeValue * 5000;
                    RR.brakeTorque = BrakeValue * 1000 + EBrakeValue * 5000;
                    if (gear < 0)
                    {
                        gear = 1;
                    }
                }
                else
                {
                    FL.brakeTorque = 0;
                    FR.brakeTorque = 0;
                    RL.brakeTorque = EBrakeValue * 5000;
                    RR.brakeTorque = EBrakeValue * 5000;
                    if (ThrottleValue == 0)
                    {
                        if (BrakeValue > 0)
                        {
                            gear = -1;
                        }

                    }
                    else
                    {
                        gear = 1;
                    }
                }
            }
            

            //AUTO GEARBOX
            if (!WaitMode)
            {
                if (AutoGearBox)
                {
                    if (!Shifting)
                    {
                        if (gear > 0)
                        {
                            // Upshift near the limiter (MaxRPM/7100) once Speed exceeds 70/ratio;
                            // downshift below half that pitch and under 40/ratio. With ratio 2
                            // that means upshifting above Speed 35 and downshifting below 20.
                            if (RevEngineSound.pitch > (MaxRPM / 7100f) && Speed > 70 / gears[gear - 1])
                            {
                                StartCoroutine(ShiftUp());
                            }
                            if (gear > 1)
                            {
                                if (RevEngineSound.pitch < (MaxRPM / 7100f) / 2 && Speed < 40 / gears[gear - 1])
                                {
                                    StartCoroutine(ShiftDown());
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                EBrakeValue = 1;
                gear = 0;
            }


            //CONTROL 
            if (!AI)
            {
                if (Driveble)
                {
                    // Windows runs keyboard control and Android or iOS runs tilt control; other
                    // platforms leave the inputs untouched.
                    if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
                    {
                        PC_Control();
                    }

                    if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
                    {
                        Mobile_Control();
                    }
                }
                else
                {
                    ThrottleValue = 0;
                    BrakeValue = 0;
                    EBrakeValue = 1;
                    SteerValue = 0;
                }
            }
            else
            {                
                // The AI steers toward a NavMeshAgent cloned from the scene object AI_Navi. On the
                // step that creates it, no input is set, so driving starts on the next step.
                AutoGearBox = true;
                if (driver == null)
                {
                    driver = new GameObject("DRIVER").transform;
                    driver.transform.parent = transform;
                    driver.transform.localPosition = Vector3.zero;
                }
                if (navi == null)
                {                    
                    navi = Instantiate(GameObject.Find("AI_Navi"), GameObject.Find("AI_Navi").transform.position, Quaternion.identity).GetComponent<UnityEngine.AI.NavMeshAgent>();
                }
                else
                {
                    // A new random child of CityItemSpots becomes the destination once the agent
                    // is within 10 of the current one, or when none has been set yet (zero
                    // vector).
                    if (Vector3.Distance(navi.transform.position, destination) < 10)
                    {
                        destination = GameObject.Find("CityItemSpots").transform.GetChild(Random.Range(0, GameObject.Find("CityItemSpots").transform.childCount)).position;
                        navi.SetDestination(destination);
                    }
                    else
                    {
                        if (destination == Vector3.zero)
                        {
                            destination = GameObject.Find("CityItemSpots").transform.GetChild(Random.Range(0, GameObject.Find("CityItemSpots").transform.childCount)).position;
                            navi.SetDestination(destination);
                        }
                    }

                    //SET AI SPEED
                    if (Vector3.Distance(transform.position, navi.transform.position) > 20)
                    {
                        navi.speed = 0;
                        if (Vector3.Distance(transform.position, navi.transform.position) > 30)
                        {
                            navi.transform.position = transform.position;
                        }
                    }
                    else
                    {
                        navi.speed = 500;
                    }

                    // After LookAt, the driver's local yaw y (0..360) gives the target's
                    // direction. At 95 or less it is ahead-right: steer y/90 at full throttle. Up
                    // to 180 it is behind-right, and up to 265 behind-left, both braking. Above
                    // that it is ahead-left: steer -(360 - y)/90. So y = 30 steers 0.33 and y =
                    // 330 steers -0.33.
                    driver.LookAt(navi.transform.position);
                    if (driver.localEulerAngles.y <= 95)
                    {
                        SteerValue = driver.localEulerAngles.y / 90;
                        ThrottleValue = 1;
                        BrakeValue = 0;
                    }
                    else
                    {
                        if (driver.localEulerAngles.y < 180)
                        {
                            SteerValue = -driver.localEulerAngles.y / 90;
                            ThrottleValue = 0;
                            BrakeValue = 1;
                        }
                        else
                        {
                            if (driver.localEulerAngles.y < 265)
                            {
                                SteerValue = (360 - driver.localEulerAngles.y) / 90;
                                ThrottleValue = 0;
                                BrakeValue = 1;
                            }
                            else
                            {
                                SteerValue = -(360 - driver.localEulerAngles.y) / 90;
                                ThrottleValue = 1;
                                BrakeValue = 0;
                            }
                        }
                    }
                    // Brake is scaled by 1 + SteerValue, so steering -0.5 halves it and steering
                    // +0.5 raises it to 1.5.
                    BrakeValue *= 1 + SteerValue;                   

                    // The AI cuts throttle above 10 + 70(1 - |steer|): about 80 going straight and
                    // 10 at full lock.
                    if (Speed > 10 + 70 * ( 1 - Mathf.Abs(SteerValue)))
                    {
                        ThrottleValue *= 0;
                    }
                }
            }

            //CAM
            Cam.localPosition = Vector3.Lerp(Cam.localPosition, new Vector3(CamTargetPos.x, CamTargetPos.y - Mathf.Abs(Mathf.Clamp(localVel.x / (1 + Mathf.Abs(localVel.z)) * 15, -20, 20) / 50), Speed / 120 - ThrottleValue * 0.1f + BrakeValue * 0.22f + Mathf.Abs(Mathf.Clamp(localVel.x / (1 + Mathf.Abs(localVel.z)) * 20, -20, 20) / 30)), 0.06f);
            // Camera yaw follows the slip angle within ±50 degrees; in reverse it faces backward.
            if (gear != -1)
            {
                Cam.localEulerAngles = new Vector3(0, Mathf.Clamp(localVel.x / (1 + Mathf.Abs(localVel.z)) * 25, -50, 50), 0);
            }
            else
            {
                Cam.localEulerAngles = new Vector3(0, 180, 0);
            }

            //WHEELS VIZ
            FLWheel.Rotate(FL.rpm / 60 * 360 * Time.deltaTime, 0, 0);
            FLWheel.localEulerAngles = new Vector3(FLWheel.localEulerAngles.x, FL.steerAngle - FLWheel.localEulerAngles.z, FLWheel.localEulerAngles.z);

            FRWheel.Rotate(FR.rpm / 60 * 360 * Time.deltaTime, 0, 0);
            FRWheel.localEulerAngles = new Vector3(FRWheel.localEulerAngles.x, FR.steerAngle - FRWheel.localEulerAngles.z, FRWheel.localEulerAngles.z);

            RLWheel.Rotate(RL.rpm / 60 * 360 * Time.deltaTime, 0, 0);
            RRWheel.Rotate(RR.rpm / 60 * 360 * Time.deltaTime, 0, 0);

            // Only the position comes from the collider pose; spin and steer rotation are set
            // separately above.
            ApplyLocalPositionToVisuals(FL);
            ApplyLocalPositionToVisuals(FR);
            ApplyLocalPositionToVisuals(RL);
            ApplyLocalPositionToVisuals(RR);

            //SET FRICTION
            SetFriction(FL);
            SetFriction(FR);
            SetFriction(RL);
            SetFriction(RR);

            //SCORE DRIFT
            if (Driveble)
            {
                RR.GetGroundHit(out hitR);
                RL.GetGroundHit(out hitL);

                if (hitL.collider != null && hitR.collider != null)
                {
                    if (Speed >= 30)
                    {
                        if (gear > 0)
                        {
                            if (Mathf.Abs(hitL.sidewaysSlip) > 0.4f && Mathf.Abs(hitR.sidewaysSlip) > 0.4f)
                            {
                                score_manager.drifting = true;
                            }
                            else
                            {
                                score_manager.drifting = false;
                            }
                        }
                        else
                        {
                            score_manager.drifting = false;
                        }
                    }
                    else
                    {
                        score_manager.drifting = false;
                    }
                }
                else
                {
                    score_manager.drifting = false;
                }

            }



            if (isOnline)
            {
                // Pose, engine pitch, rpm and front steer angle are sent to others every physics
                // step.
                netview.RPC("SendData", PhotonTargets.Others, transform.position, transform.eulerAngles, RevEngineSound.pitch, rpm, FL.steerAngle);
            }
        }
        else
        {
            // The remote copy spins all visual wheels from the single received rpm and eases its
            // position 15% per step toward the last received pose.
            ApplyLocalPositionToVisuals(FL);
            ApplyLocalPositionToVisuals(FR);
            ApplyLocalPositionToVisuals(RL);
            ApplyLocalPositionToVisuals(RR);
            FLWheel.Rotate(rpm / 60 * 360 * Time.deltaTime, 0, 0);
            FLWheel.localEulerAngles = new Vector3(FLWheel.localEulerAngles.x, FL.steerAngle - FLWheel.localEulerAngles.z, FLWheel.localEulerAngles.z);

            FRWheel.Rotate(rpm / 60 * 360 * Time.deltaTime, 0, 0);
            FRWheel.localEulerAngles = new Vector3(FRWheel.localEulerAngles.x, FR.steerAngle - FRWheel.localEulerAngles.z, FRWheel.localEulerAngles.z);

            RLWheel.Rotate(rpm / 60 * 360 * Time.deltaTime, 0, 0);
            RRWheel.Rotate(rpm / 60 * 360 * Time.deltaTime, 0, 0);

            RevEngineSound.volume = 0.7f;
            transform.position = Vector3.Lerp(transform.position, target_pos, 0.15f);
            transform.eulerAngles = target_rot;
            // The remote model and shadow are shown only within 80 units of the main camera, and
            // are toggled only when that state changes.
            if (Vector3.Distance(transform.position, Camera.main.transform.position) < 80)
            {
                if (!transform.Find("Model").gameObject.activeInHierarchy)
                {
                    transform.Find("shadow").gameObject.SetActive(true);
                    transform.Find("Model").gameObject.SetActive(true);
                }
            }
            else
            {
                if (transform.Find("Model").gameObject.activeInHierarchy)
                {
                    transform.Find("shadow").gameObject.SetActive(false);
                    transform.Find("Model").gameObject.SetActive(false);
                }
            }
        }        
    }

    /// <summary>
    /// Random jolt of up to 0.1 degrees per axis, reduced at speed: at Speed 90 it is divided by
    /// 10.
    /// </summary>
    public void ShakeCam()
    {
        GameObject.FindGameObjectWithTag("MainCamera").transform.Rotate(Random.Range(-0.1f, 0.1f) / (1 + Speed / 10f), Random.Range(-0.1f, 0.1f) / (1 + Speed / 10f), Random.Range(-0.1f, 0.1f) / (1 + Speed / 10f));
    }

    /// <summary>
    /// Runs on remote copies; the received pitch sets the engine sound directly and the steer angle
    /// turns both front colliders.
    /// </summary>
    [PunRPC]
    void SendData(Vector3 pos, Vector3 rot, float engine_sound, float target_rpm, float angle) {
        target_pos = pos;
        target_rot = rot;
        RevEngineSound.pitch = engine_sound;
        rpm = target_rpm;
        FL.steerAngle = angle;
        FR.steerAngle = angle;
    }

    /// <summary>
    /// Replays the owner's look on a remote copy: rims, ride height, colors and the Misc and
    /// Exhaust variants.
    /// </summary>
    [PunRPC]
    void SendCarInfo(Vector3 body_color, Vector3 rims_color, float drop, int rims, int exhaust, int misc) {
        SetRims(rims);
        SetDrop(drop);        
        SetBodyColor(new Color(body_color.x, body_color.y, body_color.z));
        SetRimsColor(new Color(rims_color.x, rims_color.y, rims_color.z));
        SetAPart("Misc", misc);
        SetAPart("Exhaust", exhaust);
    }

    /// <summary>
    /// Shows only the child at index and hides the rest; an out-of-range index hides every variant.
    /// </summary>
    public void SetAPart(string Category, int index)
    {
        Transform category_transform = transform.Find(Category);
        for (int i = 0; i < category_transform.childCount; i++)
        {
            if (i == index)
            {
                category_transform.GetChild(i).gameObject.SetActive(true);
            }
            else
            {
                category_transform.GetChild(i).gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// A newly joined player gets this car's look and name directly. The body color comes from the
    /// stored field, so random and AI colors match, while the rims color is read from PlayerPrefs.
    /// </summary>
    void OnPhotonPlayerConnected(PhotonPlayer player)
    {
        if (isMine) {
            netview.RPC("SendCarInfo", player,
            new Vector3(BodyColor.r, BodyColor.g, BodyColor.b),
            new Vector3(PlayerPrefs.GetFloat(gameObject.name + "RimsColorR"), PlayerPrefs.GetFloat(gameObject.name + "RimsColorG"), PlayerPrefs.GetFloat(gameObject.name + "RimsColorB")),
            curent_drop, current_rims, current_exhaust, current_misc);
            netview.RPC("SendPlayerInfo", player, PlayerPrefs.GetString("PlayerName"));
        }        
    }


    /// <summary>
    /// Discrete key presses are read here each frame rather than in FixedUpdate, so single presses
    /// are not missed between physics steps.
    /// </summary>
    void Update () {
        if (!AI && isMine)
        {
            if (Input.GetKeyDown(KeyCode.LeftShift))
            {
                StartCoroutine(ShiftUp());
            }

            if (Input.GetKeyDown(KeyCode.LeftControl))
            {
                StartCoroutine(ShiftDown());
            }

            if (Input.GetKeyDown(KeyCode.L))
                LaunchControl = !LaunchControl;

            // UpArrow at low speed fully opens the clutch for a launch; FixedUpdate then eases it
            // back in.
            if (Input.GetKeyDown(KeyCode.UpArrow) && Speed < 10)
            {
                ClutchValue = 1;
            }
            if (Input.GetKeyDown(KeyCode.G))
            {
                AutoGearBox = !AutoGearBox;
            }
        }
    }

    /// <summary>
    /// Opens the clutch, waits ShiftTime, then raises the gear unless already at gears.Length. The
    /// clutch re-engages at 0.2 when pitch is above 0.7, otherwise it starts fully open.
    /// </summary>
    public IEnumerator ShiftUp() {
        ClutchValue = 1;
        Shifting = true;

        if (Turbo)
        {
            if (!BOV_played)
            {
                if (TurboSound.pitch > 0.3f && RevEngineSound.pitch > 0.9f)
                {
                }
                // With a turbo and no blow-off yet played, Random.Range(0, 10) > 2 gives a 70%
                // backfire on each upshift; spool sound is then cut.
                if (Random.Range(0, 10) > 2)
                {
                    Backfire.Emit(1);
                    Backfire.transform.GetChild(0).GetComponent<ParticleSystem>().Emit(1);
                    BackfireSound.volume = RevEngineSound.volume;
                    BackfireSound.Play();
                }
            }
            TurboSound.volume = 0;
        }
        RevEngineSound.volume = 0.4f;

        yield return new WaitForSeconds(ShiftTime);
        if (gear < gears.Length)
            gear++;
        if (RevEngineSound.pitch > 0.7f)
        {            
            ClutchValue = 0.2f;
        }
        else
        {
            ClutchValue = 1;
        }

        Shifting = false;
    } 

    /// <summary>
    /// After ShiftTime the gear drops one step, down to reverse at -1. Above pitch 0.7 there is a
    /// 70% backfire, and the clutch is left fully open to re-engage in FixedUpdate.
    /// </summary>
    public IEnumerator ShiftDown() {
        ClutchValue = 1;
        Shifting = true;
        yield return new WaitForSeconds(ShiftTime);
        if (RevEngineSound.pitch > 0.7f && Random.Range(0, 10) > 2)
        {
            Backfire.Emit(1);
            Backfire.transform.GetChild(0).GetComponent<ParticleSystem>().Emit(1);
            BackfireSound.volume = RevEngineSound.volume;
            BackfireSound.Play();
        }
        if (gear > -1)
            gear--;
        ClutchValue = 1;
        RevEngineSound.volume = 0.3f;
        Shifting = false;
    }

    /// <summary>
    /// Only tilt steering is set here, doubled and clamped to ±1, and only when the saved
    /// ControlsMode is 0.
    /// </summary>
    public void Mobile_Control() {
        //SET CONTROLS
        if (PlayerPrefs.GetInt("ControlsMode") == 0)
        {
            SteerValue = Mathf.Clamp(Input.acceleration.x * 2, -1f, 1f);
        }
    }

    /// <summary>
    /// Space holds both clutch and handbrake. Releasing it clears only the handbrake, and the
    /// clutch then eases back in FixedUpdate.
    /// </summary>
    public void PC_Control() {
        //Keybord
        if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow))
        {
            ThrottleValue = 1;
        }
        else
        {
            ThrottleValue = 0;
        }
        if (Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow))
        {
            BrakeValue = 1;
        }
        else
        {
            BrakeValue = 0;
        }
        if (Input.GetKey(KeyCode.Space))
        {
            ClutchValue = 1;
            EBrakeValue = 1;
        }
        else
        {
            EBrakeValue = 0;
        }
        SteerValue = Input.GetAxis("Horizontal");
    }

	/// <summary>
	/// The visual is the collider's sibling named "Wheel"; only its world position is copied from
	/// the collider pose.
	/// </summary>
	void ApplyLocalPositionToVisuals(WheelCollider collider) {
		Transform tr = collider.transform.parent.transform.Find("Wheel");
		Vector3 pos = new Vector3();
		Quaternion quat = new Quaternion();
		collider.GetWorldPose(out pos, out quat);
		tr.transform.position = pos;
	}

    /// <summary>
    /// Grip changes only while the wheel touches ground. Lateral and longitudinal stiffness both
    /// fall with slip and snow, and FL and FR are recognised by reference to pick the front
    /// formula.
    /// </summary>
    void SetFriction(WheelCollider wheel) {
        WheelHit hit;
        wheel.GetGroundHit(out hit);
        WheelFrictionCurve sidewayFriction = wheel.sidewaysFriction;
        WheelFrictionCurve forwardFriction = wheel.forwardFriction;

        if (hit.collider != null)
        {
            if (wheel != FL && wheel != FR)
            {
                if (EBrakeValue == 0)
                {
                    // Rear lateral grip is 2 divided by slip terms. Going straight with no
                    // wheelspin it is 2/1/1.4, about 1.43, and forward slip of 0.2 lowers it to
                    // 2/2.4, about 0.83.
                    sidewayFriction.stiffness = 2 / (1 + Mathf.Abs(Mathf.Clamp(localVel.x, -Mathf.Abs(localVel.z), Mathf.Abs(localVel.z)) / 2) / (1 + Mathf.Abs(localVel.z)) * 0.5f) / (0.4f + (1 + Mathf.Abs(hit.forwardSlip * 5))) / (1 + Snow);
                    // A slip measure of 100 or more, meaning deep drift angles, adds grip with
                    // throttle, up to 1.77 times at full throttle; 145 or more adds another 1.2
                    // times.
                    if (Mathf.Abs(localVel.x / (1 + Mathf.Abs(localVel.z)) * 90) >= 100)
                    {
                        sidewayFriction.stiffness *= 1 + ThrottleValue / 1.3f;
                    }
                    if (Mathf.Abs(localVel.x / (1 + Mathf.Abs(localVel.z)) * 90) >= 145)
                    {
                        sidewayFriction.stiffness *= 1.2f;
                    }
                }
                else
                {                    
                    // The handbrake sets rear lateral grip to a flat 0.4 so the rear steps out.
                    sidewayFriction.stiffness = 0.4f / (1 + Snow);
                }
            }
            else
            {
                // Front grip uses gentler sideslip and wheelspin terms than the rear; with no slip
                // it is also about 1.43.
                sidewayFriction.stiffness = 2 / (1 + Mathf.Abs(Mathf.Clamp(localVel.x, -Mathf.Abs(localVel.z), Mathf.Abs(localVel.z)) / 6) / (1 + Mathf.Abs(localVel.z)) * 3) / (0.4f + (1 + Mathf.Abs(hit.forwardSlip * 1.4f))) / (1 + Snow);
            }
            // Longitudinal grip is 3 with no sideways slip and 1.5 at slip 0.67, cut by a further
            // 1.2 at extreme slip angles.
            forwardFriction.stiffness = 3 / (1 + Mathf.Abs(hit.sidewaysSlip * 1.5f)) / (1 + Snow);

            if (Mathf.Abs(localVel.x / (1 + Mathf.Abs(localVel.z)) * 90) >= 140)
            {
                forwardFriction.stiffness /= 1.2f;
            }

            wheel.forwardFriction = forwardFriction;
            wheel.sidewaysFriction = sidewayFriction;
        }
    }

    public void OnCollisionEnter(Collision col)
    {
        // A crash effect spawns at the first contact point for impacts above Speed 5.
        if (Speed > 5)
        {
            Instantiate(crash_fx, col.contacts[0].point, Quaternion.identity);
        }
    }




    /// <summary>
    /// Randomized version of SetAllParts. Each category has a 50% chance of a random non-stock
    /// variant (index 1 to childCount - 1) and otherwise shows stock child 0. Power, turbo, rims
    /// and drop are derived the same way, but no RPC is sent.
    /// </summary>
    public void SetAllRandomParts()
    {
        THP = 0;
        turbo_bar = 0;
        curent_drop = 0;
        current_misc = 0;
        current_exhaust = 0;
        for (int k = 0; k < parts_categories.Length; k++)
        {
            Transform category = transform.Find(parts_categories[k]);
            int current_index = 0;
            for (int j = 0; j < category.childCount; j++)
            {
                // Each pass redraws the index, so the value from the last pass is the one used.
                current_index = Random.Range(1, category.childCount);
                category.GetChild(j).gameObject.SetActive(false);
            }
            // Random.Range(0, 2) returns 0 or 1, giving an even chance of fitting a part.
            if (Random.Range(0, 2) == 1)
            {
                string random_name = category.GetChild(current_index).name;
                category.Find(random_name).gameObject.SetActive(true);
                int hp = Resources.Load<GameObject>("Parts/" + parts_categories[k] + "/" + random_name + "/info").GetComponent<part_info>().hp;
                THP += hp;
                if (parts_categories[k] == "Misc")
                {
                    current_misc = current_index;
                }                
                if (parts_categories[k] == "Exhaust")
                {
                    current_exhaust = current_index;
                }
                if (parts_categories[k] == "Turbo")
                {
                    Turbo = true;
                    turbo_bar = hp / 210f;
                }
                if (parts_categories[k] == "Rims")
                {
                    SetRims(current_index);
                    current_rims = current_index;
                }

            }
            else
            {
                category.GetChild(0).gameObject.SetActive(true);
                if (parts_categories[k] == "Rims")
                {
                    SetRims(0);
                }
            }
            // Ride height follows the same mapping as in SetAllParts, using current_index.
            if (parts_categories[k] == "Coilovers")
            {
                SetDrop(0.3f / (1f + current_index / 6f));
                curent_drop = 0.3f / (1f + current_index / 6f);
            }
        }
    }
}
