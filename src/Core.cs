/*
 * Sets up and drives the game's single persistent MonoBehaviour, reachable through the static
 * instance. On Awake it seeds default save keys, hides the effect objects, starts a server time
 * check and authenticates on iPhone. On Start it configures Futile scaling, loads atlases, shows
 * the Intro page and starts a looping shader tween. It then routes page changes through GoToPage,
 * bridges native calls for ads, progress dialogs, purchases and leaderboards to iPhone externs or
 * Android Java classes, and receives native callbacks that update coins, items, spin chances and
 * friend score lists.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using System.Runtime.InteropServices;

using Hashtable = System.Collections.Hashtable;

/// <summary>
/// Lives for the whole session; static fields and native callbacks reach the current page and save
/// data through this one object.
/// </summary>
public class Core : MonoBehaviour {
    public GameObject particle_explosion;
    public GameObject particle_star;
    public GameObject particle_diamond;
	public GameObject particle_bomb;
	public GameObject particle_levelup;
	public GameObject particle_fireL;
	public GameObject particle_fireR;
    public GameObject particle_singlePuzzleEffect;
    
    /// <summary>
    /// Assigned in Awake, after Archive has run, so it stays null until the first Awake finishes.
    /// </summary>
    public static Core instance;
    /// <summary>
    /// Current screen on the Futile stage. Start sets it to Intro, and GoToPage replaces it.
    /// Several handlers cast it to a concrete page type.
    /// </summary>
    public FContainer page;
    public IAP iapCache;
    public TextAsset LevelData;
    public bool isPaihangPoppedInside = false;
    public FLabel playerName;
    public bool nameTextfieldPoppedUp = false;
    public int currentFriendIndex = 0;
    public bool playerIsTop = false;
    public bool shouldShowDailyRewards = false;
    public DateTime now;
    public List<Goal> goals;
    public bool shouldAutoFly = false;
    /// <summary>
    /// Shared deadline for every command queued by DelayToExecute, in Time.time seconds.
    /// </summary>
    private float _delayedTime;
	/// <summary>
	/// Multicast delegate holding all pending delayed commands. It is null when nothing is queued.
	/// </summary>
	private Action _command;

    public GameObject depthCamera;
    
    [DllImport("__Internal")]
    public static extern void GCAuth();
    [DllImport("__Internal")]
    public static extern void GCshowLeaderboard (string catalog);
    [DllImport("__Internal")]
    public static extern void GCloadPlayerAndFriends (string catalog);
    [DllImport("__Internal")]
    public static extern void GCReportScore(string score, string catalog);
    [DllImport("__Internal")]
    public static extern void GCReportAchievement(string achid);
    [DllImport("__Internal")]
    public static extern void GCChallenge(string catalog, string playerID, string score);
    
    [DllImport("__Internal")]
    public static extern void ShowExchange();
    [DllImport("__Internal")]
    public static extern string getMacAddress();
    [DllImport("__Internal")]
    public static extern void SinaShare();
    [DllImport("__Internal")]
    public static extern void SinaShareResult(string coins);
    [DllImport("__Internal")]
    public static extern void SinaExit();

    [DllImport("__Internal")]
	public static extern void IshowAD();
	[DllImport("__Internal")]
	public static extern void IhideAD();
    [DllImport("__Internal")]
    public static extern void alertReview();
    [DllImport("__Internal")]
    public static extern void showMoreGames();
    [DllImport("__Internal")]
    public static extern void IshowMBProgress(string text);
    [DllImport("__Internal")]
    public static extern void IcloseMBProgress();
    [DllImport("__Internal")]
    public static extern void IIAPPurchase(string str);
    [DllImport("__Internal")]
    public static extern void IshowFullScreenAD();
    [DllImport("__Internal")]
    public static extern void IAPRestore();
    [DllImport("__Internal")]
    public static extern void showOfferWalls();
    [DllImport("__Internal")]
    public static extern void checkPoints();
    [DllImport("__Internal")]
    public static extern void initTracker();
    [DllImport("__Internal")]
    public static extern bool isOfferWallsEnabled();
    [DllImport("__Internal")]
    public static extern bool shouldEnableChallenge();
    [DllImport("__Internal")]
    public static extern bool sendTracker(string str);
    [DllImport("__Internal")]
    public static extern string GetServerDate();

    
    /// <summary>
    /// Each platform wrapper calls the iPhone extern on iPhone, the matching static Java method on
    /// Android, and does nothing on any other platform.
    /// </summary>
    public static void showAD()
    {
		if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
			IshowAD();
		}
		else if (Application.platform == RuntimePlatform.Android)
        {
            // A new Java class handle is made per call and released by the using block.
            using (AndroidJavaClass NativeClass1 = new AndroidJavaClass ("com.pridelio.Base"))
            {
                NativeClass1.CallStatic("c2d_open_ad");
            }
		}
	}
	
	public static void hideAD()
    {
		if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
			IhideAD();
		}
		else if (Application.platform == RuntimePlatform.Android)
        {
            using (AndroidJavaClass NativeClass1 = new AndroidJavaClass ("com.pridelio.Base"))
            {
                NativeClass1.CallStatic("c2d_close_ad");
            }
		}
	}

    /// <summary>
    /// On Android the text is not passed on; only the native progress dialog is shown.
    /// </summary>
    public static void showMBProgress(string text)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            IshowMBProgress(text);
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            using (AndroidJavaClass NativeClass1 = new AndroidJavaClass ("com.pridelio.fangkuai.Functions"))
            {
                NativeClass1.CallStatic("showProgress");
            }
        }
    }

    public static void showFullScreenAD()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            IshowFullScreenAD();
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            using (AndroidJavaClass NativeClass1 = new AndroidJavaClass ("com.pridelio.Base"))
            {
                NativeClass1.CallStatic("c2d_show_popupad");
            }
        }
    }
    

    public static void closeMBProgress()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            IcloseMBProgress();
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            using (AndroidJavaClass NativeClass1 = new AndroidJavaClass ("com.pridelio.fangkuai.Functions"))
            {
                NativeClass1.CallStatic("closeProgress");
            }
        }
    }

    /// <summary>
    /// On Android the store id is turned into the numeric index the Java payment call expects. For
    /// example, "...mao33" maps to 6.
    /// </summary>
    public static void IAPPurchase(string str)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            IIAPPurchase(str);
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            Hashtable dict = new Hashtable(){
                {"com.pridelio.fangkuai.s0", "0"},
                {"com.pridelio.fangkuai.s1", "1"},
                {"com.pridelio.fangkuai.s2", "2"},
                {"com.pridelio.fangkuai.s3", "3"},
                {"com.pridelio.fangkuai.mao0", "4"},
                {"com.pridelio.fangkuai.mao1", "5"},
                {"com.pridelio.fangkuai.mao33", "6"},
                {"com.pridelio.fangkuai.mao68", "7"},
                {"com.pridelio.fangkuai.mao98", "8"},
                {"com.pridelio.fangkuai.mao6", "9"},
                {"com.pridelio.fangkuai.mao7", "10"},
                {"com.pridelio.fangkuai.mao8", "11"},
                {"com.pridelio.fangkuai.mao9", "12"}
            };

            // The table values are strings, so they are converted before being passed as the
            // integer argument.
            int value = Convert.ToInt16(dict[str]);
            using (AndroidJavaClass NativeClass1 = new AndroidJavaClass ("com.pridelio.Base"))
            {
                NativeClass1.CallStatic("c2d_pay",value);
            }
        }
    }
	
	/// <summary>
	/// Seeds defaults in three independent blocks, each keyed on a marker that the block itself
	/// creates. On a fresh install all three run in order. A save that already has "music" but
	/// lacks "energy" or "classicScore" only gets the later blocks, and existing values are left
	/// untouched.
	/// </summary>
	private void Archive()
    {
        // "music" marks the first block, so every key here is written only once per fresh save.
        if (PlayerPrefs.HasKey("music") == false)
        {
            // Stars for levels 1 to 100 start at zero.
            for (int i=1; i<=100; ++i)
            {
                Functions.SaveData("l"+i+"stars", "0");
            }
            Functions.SaveData("coin", "0");
            Functions.SaveData("selectedCharacter", "0");
            Functions.SaveData("unlockedCharacters", "1");
            Functions.SaveData("unlockedLevel", "1");
            Functions.SaveData("item-1", "0");
            Functions.SaveData("item-2", "0");
            Functions.SaveData("item-3", "0");
            Functions.SaveData("item-4", "0");
            Functions.SaveData("item-5", "0");
            Functions.SaveData("dailyCount", "1");
            Functions.SaveData("fixedRoad", "0");
            Functions.SaveData("reviewed", "no");

            PlayerPrefs.SetString("music", "on");
			PlayerPrefs.SetString("tutorial", "on");
            PlayerPrefs.SetString("tutorial-fever", "on");
            PlayerPrefs.SetString("tutorial-counter", "on");
        }
		if (Functions.hasKey("energy") == false)
        {
			Functions.SaveData("item-6", "0");
			Functions.SaveData("item-7", "0");
			Functions.SaveData("item-8", "0");
			Functions.SaveData("item-9", "0");
			Functions.SaveData("energy", "5");
			Functions.SaveData("showAD", "true");

            // set purchaseCount
            PlayerPrefs.SetInt("purchaseCount", 0);
            PlayerPrefs.SetInt("firstPurchase", 0);
            PlayerPrefs.SetInt("secondPurchase", 0);

            // All thirteen character flags are cleared first, then character 1 is set to true, so
            // exactly one starts available.
            for (int i=1; i<=13;++i)
            {
                Functions.SaveData("c"+i+"b", "false");
            }
            Functions.SaveData("c1b", "true");

            Functions.SaveData("gift", "false");
		}

        if (Functions.hasKey("classicScore") == false)
        {
            Functions.SaveData("classicScore", "0");
            Functions.SaveData("survivalScore", "0");
            Functions.SaveData("spinnerChance", "3");
            // The tutorial is switched back on even if the first block already set it.
            PlayerPrefs.SetString("tutorial", "on");
            PlayerPrefs.SetInt("roundCount", 0);
            PlayerPrefs.SetInt("showTutorial4", 1);
            PlayerPrefs.SetInt("showTutorial16", 1);
            PlayerPrefs.SetInt("showTutorial8", 1);
            PlayerPrefs.SetInt("showTutorial13", 1);
            PlayerPrefs.SetInt("showTutorial14", 1);
            PlayerPrefs.SetInt("powerupTutorial", 1);
            PlayerPrefs.SetString("tutorial-matrix", "on");
            // This adds to the stored coin value instead of overwriting it. On a fresh install the
            // first block has already set coin to "0", so the balance becomes 35000.
            gainCoins("35000");
        }
    }

    /// <summary>
    /// Only acts on iPhone. It stores the reported MAC on first run. Later, if the reported value
    /// differs from the stored one, every PlayerPrefs key is deleted.
    /// </summary>
    private void checkMacAddress()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            string mac = getMacAddress();
            if (Functions.hasKey("macAddress") == false)
            {
                Functions.SaveData("macAddress", mac);
            }
            else
            {
                string old = Functions.LoadData("macAddress");
                if (old != mac)
                {
                    // 重装了, 清空
                    PlayerPrefs.DeleteAll();
                }
            }
        }
    }
    
	/// <summary>
	/// Archive runs first, so the saved keys read elsewhere exist before any other setup.
	/// </summary>
	private void Awake()
    {
		Archive();
		
        instance = this;
        useGUILayout = false;
        Go.defaultEaseType = GoEaseType.Linear;
        Go.duplicatePropertyRule = GoDuplicatePropertyRuleType.RemoveRunningProperty;
        Go.logLevel = GoLogLevel.None;

        // GameObject.Find only returns active objects, so each effect must be active in the scene
        // at load. A missing one makes the following SetActive call throw.
        particle_singlePuzzleEffect = GameObject.Find("singlePuzzleEffect");
        particle_singlePuzzleEffect.SetActive(false);
        particle_explosion = GameObject.Find("FX Explosion Fireball 1 Large");
        particle_explosion.SetActive(false);
        particle_star = GameObject.Find("FX_Mix");
        particle_star.SetActive(false);
        particle_diamond = GameObject.Find("FX Fire Glow");
        particle_diamond.SetActive(false);
		particle_bomb = GameObject.Find("Bomb");
		particle_bomb.SetActive(false);
		particle_levelup = GameObject.Find("Levelup");
		particle_levelup.SetActive(false);
		particle_fireL = GameObject.Find("FireL");
		particle_fireL.SetActive(false);
		particle_fireR = GameObject.Find("FireR");
		particle_fireR.SetActive(false);

        // Runs in the background; shouldShowDailyRewards stays false until the server reply
        // arrives.
        StartCoroutine(dailyCheck());
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            GCAuth();
        }
    }

    /// <summary>
    /// Builds the Futile resolution from the screen aspect ratio. For a 640x1136 portrait screen
    /// the ratio is 1.775, which is over 1.5, so scaleCoeff is 1.5/1.775, about 0.845. At 640x960
    /// the ratio is exactly 1.5, so scaleCoeff stays 1.0.
    /// </summary>
    void Start() {
        float application_width = 960;
        float application_height = (float)Screen.height / (float)Screen.width;
        float scaleCoeff = application_height > 1.5f ? 1.5f / application_height : 1.0f;
        Settings.spriteScale = 1.0f;
        Settings.s_scale = scaleCoeff;
        FutileParams fparams = new FutileParams (false, false, true, true);
        fparams.AddResolutionLevel (application_width, scaleCoeff, 1.0f, "");
        fparams.origin = new Vector2 (0.5f, 0.5f);
        Futile.instance.Init (fparams);
        // Futile must be initialised before the sound manager is muted from the saved preference.
        if (PlayerPrefs.GetString("music") == "off") FSoundManager.MuteMusic();

        // Tests for a 9:16 screen in slot units. For 1080x1920, ratio is round(1080/9) = 120,
        // numSlot is round(1920/120) = 16 and width is round(1080/120) = 9, so the flag is set.
        float ratio = Mathf.Round((float)Futile.screen.pixelWidth / 9.0f);
        float numSlot = Mathf.Round((float)Futile.screen.pixelHeight / ratio);
        float width    = Mathf.Round((float)Futile.screen.pixelWidth / ratio);
        if (width==9 && numSlot==16) {
            Settings.is_9x16 = true;
        }
        
        Futile.atlasManager.LoadImage("Images/img_topavatar");
        Futile.atlasManager.LoadAtlas("Images/atlas1");
        Futile.atlasManager.LoadAtlas("Images/atlas2");
        Futile.atlasManager.LoadAtlas("Images/atlas3");
        Futile.atlasManager.LoadAtlas("Images/atlas4");
        Futile.atlasManager.LoadAtlas("Images/atlas5");
        Futile.atlasManager.LoadAtlas("Images/atlas_point");
        
        // Only Simplified Chinese gets the cn character atlas; every other language uses the en
        // atlas.
        if (Application.systemLanguage == SystemLanguage.ChineseSimplified) {
            Futile.atlasManager.LoadAtlas("Images/atlas_characters_cn");
        } else {
            Futile.atlasManager.LoadAtlas("Images/atlas_characters_en");
        }
        
        Futile.buttonsTouchable = true;
        
        page = new Intro();
        Futile.stage.AddChild(page);
        
        createSecondCamera();
        
        // Tweens the Z_T4Color property from its current 1.6 to 3.2 over 1.4 seconds. It loops
        // ping-pong forever under id -10, and Update pushes the value to the shader each frame.
        Go.to(this, 1.4f, new GoTweenConfig().setId(-10).floatProp("Z_T4Color", 3.2f, false).setEaseType(GoEaseType.CircIn).setIterations(-1, GoLoopType.PingPong));

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            checkPoints();
            initTracker();
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            using (AndroidJavaClass NativeClass1 = new AndroidJavaClass ("com.pridelio.Base"))
            {
            	Debug.Log("Calling restore from game");
            	// Restore IAP order
                NativeClass1.CallStatic("c2d_restore_order");
            }
        }
    }

    /// <summary>
    /// Waits the given seconds on this MonoBehaviour's coroutine, then runs the command once.
    /// </summary>
    IEnumerator InvokeCallback(float time, Action command) {
        yield return new WaitForSeconds(time);
        command();
    }

    public void Invoke(float time, Action command) {
        StartCoroutine(InvokeCallback(time, command));
    }
    
    /// <summary>
    /// Fetches server time as text and parses it with the invariant culture. On a request error it
    /// logs and stops, leaving now and the reward flag unchanged.
    /// </summary>
    IEnumerator dailyCheck() {
        WWW www = new WWW("http://gameserver.example/tmp_4_hww/time.php");
        yield return www;
        if (www.error != null) {
			Debug.Log(www.error);
            yield break;
        }
        now = Convert.ToDateTime(www.text, CultureInfo.InvariantCulture);
        
        Debug.Log("Time received.");
        
        // The first successful check stores the raw server text as startDate and flags rewards.
        if (Functions.hasKey("startDate") == false) {
            Debug.Log("Init startDate");
            Functions.SaveData("startDate", www.text);
            shouldShowDailyRewards = true;
        } else {
            // startDate is never rewritten here, so the interval always counts from the first
            // stored date. Only whole days count: 23 hours gives Days 0, so no reward is flagged.
            DateTime startDate = Convert.ToDateTime(Functions.LoadData("startDate"), CultureInfo.InvariantCulture);
            System.TimeSpan interval = now - startDate;
            if (interval.Days >= 1) {
                shouldShowDailyRewards = true;
            }
        }
    }
    
    /// <summary>
    /// Sweep position sent to the shader's _Range. It cycles from -1 up to just past 1.
    /// </summary>
    float Z_T4Value = -1f;
    float _Z_T4Color = 1.6f;
    public float Z_T4Color
    {
        get
        {
            return _Z_T4Color;
        }
        set
        {
            _Z_T4Color = value;
        }
    }
    /// <summary>
    /// Adds 0.005 per frame and wraps back to -1 once the value exceeds 1, so one sweep takes about
    /// 400 frames and depends on frame rate.
    /// </summary>
    void Update()
    {
        Z_T4Value = (Z_T4Value > 1f) ? -1f : Z_T4Value + 0.005f;
        FShader.Z_T4Mat.SetFloat("_Range",Z_T4Value);
        FShader.Z_T4Mat.SetFloat("_Color", _Z_T4Color);
    }
    
    /// <summary>
    /// Only the first queued command subscribes updateForDelay, which keeps it from being added
    /// twice. Each call also resets the shared deadline, so all queued commands run together after
    /// the most recently set delay, even if earlier ones asked for less.
    /// </summary>
    public void DelayToExecute(float time, Action command) {
        _delayedTime = Time.time + time;
        if (_command == null) {
            Futile.instance.SignalUpdate += updateForDelay;
        }
        _command += command;
    }
    
    
    /// <summary>
    /// One list per leaderboard category, each sorted by descending score and filled by
    /// GCFriendInfoHandler.
    /// </summary>
    public List<GCPlayer> classicFriendList = new List<GCPlayer>();
    public List<GCPlayer> roadFriendList = new List<GCPlayer>();
    public List<GCPlayer> survivalFriendList = new List<GCPlayer>();
    
    public string GCPlayerID = string.Empty;

    
    /// <summary>
    /// Runs every pending command in one invocation, then clears the delegate and unsubscribes so
    /// the next DelayToExecute subscribes again.
    /// </summary>
    void updateForDelay() {
        if (Time.time > _delayedTime) {
            _command();
            _command = null;
            Futile.instance.SignalUpdate -= updateForDelay;
        }
    }

    /// <summary>
    /// Counts whole 30-minute periods since the stored energyTime, parsed with the current culture.
    /// For example, 95 minutes gives 3. It returns 0 when no energyTime is stored, and a stored
    /// time in the future gives a negative result.
    /// </summary>
    public int getGainedEnegry() {
        if (Functions.hasKey("energyTime") == false) {
            return 0;
        } else {
            DateTime energyTime = Convert.ToDateTime(Functions.LoadData("energyTime"));
            DateTime now = DateTime.Now;
            double minutes = (now - energyTime).TotalMinutes;
            int gained = Mathf.FloorToInt((float)minutes / 30);
            return gained;
        }
    }
    
    /// <summary>
    /// On pause, a running Game page is paused through its own button handler. On resume on iPhone,
    /// it re-authenticates, rechecks points and shows the banner again if the player is in a Game
    /// and ads are still on.
    /// </summary>
    void OnApplicationPause(bool paused) {
        if (paused == true && page != null) {
            // The exact type is compared, so a subclass of Game does not match.
            if (page.GetType() == typeof(Game) && ((Game)page).isPaused == false) {
                ((Game)page).HandlePauseSignalPress(null);
            }
        } else if (paused == false && page != null) {
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                GCAuth();
                checkPoints();
                if (page.GetType() == typeof(Game) && Functions.LoadData("showAD") == "true") {
                    showAD();
                }
            }
        }
    }
    
    /// <summary>
    /// Requires page to be set already, which Start does. Map atlases are freed when leaving the
    /// Map. Otherwise the scene images are freed and the banner hidden only when the next page is
    /// not a Game, so moving into a Game keeps them.
    /// </summary>
    public void GoToPage(FContainer newOne) {
        page.RemoveFromContainer();
        if (page.GetType() == typeof(Map)) {
            Futile.atlasManager.UnloadAtlas("Images/map1");
            Futile.atlasManager.UnloadAtlas("Images/map2");
        } else {
            if (newOne.GetType() != typeof(Game)) {
                for (int i=1; i<=13; ++i) {
                    Futile.atlasManager.UnloadImage("Images/img_scene" + i);
                }
                hideAD();
            }
        }

        // Clears the renderer and forces asset unloading and garbage collection before the new
        // page is added, so the old page's resources can be released first.
        Futile.stage.renderer.Clear();
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        
        page = newOne;
        Futile.stage.AddChild(page);
    }
    
    /// <summary>
    /// Clones FutileCamera once; later calls find "DepthCamera" and do nothing. The clone renders
    /// only the TransparentFX layer and clears only depth. Its depth of 100 makes it draw after
    /// lower-depth cameras.
    /// </summary>
    public void createSecondCamera()
    {
        GameObject depthCam = GameObject.Find("DepthCamera");
        if (depthCam == null)
        {
            GameObject FutileCam = GameObject.Find("FutileCamera");
            depthCamera = (GameObject)Instantiate(FutileCam);
            depthCamera.name = "DepthCamera";
            depthCamera.camera.cullingMask = 1<<LayerMask.NameToLayer("TransparentFX");
            depthCamera.camera.near = -200.0f;
            depthCamera.camera.far = 200.0f;
            depthCamera.camera.clearFlags = CameraClearFlags.Depth;
            depthCamera.camera.depth = 100;
        }
    }

    /// <summary>
    /// Friend lists for all three leaderboards are requested only while the road list is still
    /// empty.
    /// </summary>
    public void receiveGCPlayerID(string ID)
    {
        GCPlayerID = ID;
        if (roadFriendList.Count == 0)
        {
            GCloadPlayerAndFriends("com.pridelio.fangkuai.road");
            GCloadPlayerAndFriends("com.pridelio.fangkuai.highscore");
            GCloadPlayerAndFriends("com.pridelio.fangkuai.survival");
        }
    }

    /// <summary>
    /// The JSON object holds a "cate" category plus entries keyed by player id, each an array of
    /// name and score. Any category other than highscore or survival fills the road list. The list
    /// is cleared and rebuilt each time.
    /// </summary>
    public void GCFriendInfoHandler(string json)
    {
        Hashtable obj = (Hashtable)MiniJSON.jsonDecode(json);
        string catagory = obj["cate"].ToString();
        List<GCPlayer> list = catagory=="com.pridelio.fangkuai.highscore" ? classicFriendList : (catagory=="com.pridelio.fangkuai.survival" ? survivalFriendList : roadFriendList);
        list.Clear();

        obj.Remove("cate");

        // Scores are keyed by name, so two entries with the same name keep only the later score.
        Dictionary<string, long> dict = new Dictionary<string, long>();
        foreach (DictionaryEntry item in obj) {
            ArrayList arr = (ArrayList)item.Value;
            dict[arr[0].ToString()] = Convert.ToInt64(arr[1]);
        }

        List<KeyValuePair<string, long>> sortedList = dict.ToList();
        // Sorts by descending score. For example, entries A with 50 and B with 90 come out as B,
        // then A.
        sortedList.Sort(delegate(KeyValuePair<string, long> firstPair,
                                 KeyValuePair<string, long> nextPair)
                        {
                            return nextPair.Value.CompareTo(firstPair.Value);
                        });
        
        foreach(KeyValuePair<string, long> pair in sortedList) {
            GCPlayer player = new GCPlayer();
            player.playerName = pair.Key;
            player.playerScore = pair.Value.ToString();
            // Recovers the player id by finding the first entry whose name matches.
            foreach (DictionaryEntry item in obj)
            {
                ArrayList arr = (ArrayList)item.Value;
                if (arr[0].ToString() == player.playerName) {
                    player.playerID = item.Key.ToString();
                    break;
                }
            }

            list.Add(player);

            // A cached avatar file is the id with ":" replaced by "_", plus ".png". It is loaded
            // only if that file already exists.
            string fname = player.playerID.Replace(":", "_");
            string avarFilePath = Application.persistentDataPath + "/" + fname + ".png";
            if (File.Exists(avarFilePath)) {
                StartCoroutine(GCWWWLoadAvatar(avarFilePath, player));
            }
        }
    }
    
    /// <summary>
    /// Reads the file through WWW and assigns the texture after logging any error, so the
    /// assignment happens on failure too.
    /// </summary>
    IEnumerator GCWWWLoadAvatar(string avatarFilePath, GCPlayer player)
    {
        string url = "file://" + avatarFilePath;
        WWW www = new WWW(url);
        yield return www;
        if (www.error != null) {
			Debug.Log(www.error);
        }
        player.texture = www.texture;
    }
    
    
    /// <summary>
    /// Every purchase turns ads off first. The s0 to s3 products only add spin chances and return
    /// before purchaseCount is incremented.
    /// </summary>
    public void receivePurchaseInfo(string productID) {
        Functions.SaveData("showAD", "false"); // 所有的购买都关闭广告
        
        if (productID == "com.pridelio.fangkuai.s0") {
            GM.GiveSpinChance(62);
            return;
        } else if (productID == "com.pridelio.fangkuai.s1") {
            GM.GiveSpinChance(30);
            return;
        } else if (productID == "com.pridelio.fangkuai.s2") {
            GM.GiveSpinChance(17);
            return;
        } else if (productID == "com.pridelio.fangkuai.s3") {
            GM.GiveSpinChance(5);
            return;
        }
        
        string _prev = string.Empty;

        int hasPurchased = PlayerPrefs.GetInt("purchaseCount");
        hasPurchased += 1;
        PlayerPrefs.SetInt("purchaseCount", hasPurchased);
        
        if (productID == "com.pridelio.fangkuai.mao6") {
            Functions.SaveData("item-6", "1");
            // These branches cast page to Mall, so they need the Mall page to be showing. The Mall
            // is rebuilt with the same previous-page value to refresh its contents.
            _prev = ((Mall)page)._prev;
            GoToPage(new Mall(_prev));
        } else if (productID == "com.pridelio.fangkuai.mao7") {
            Functions.SaveData("item-7", "1");
            _prev = ((Mall)page)._prev;
            GoToPage(new Mall(_prev));
        } else if (productID == "com.pridelio.fangkuai.mao8") {
            // Appends ids 2 to 7 to the comma-separated unlocked list and sets each matching c{i}b
            // flag.
            string ids = "2,3,4,5,6,7";
            string tmp = Functions.LoadData("unlockedCharacters");
            tmp += "," + ids;
            Functions.SaveData("unlockedCharacters", tmp);
            for (int i=2; i<=7; ++i) {
                Functions.SaveData("c"+i+"b", "true");
            }
            Functions.SaveData("item-8", "1");
            _prev = ((Mall)page)._prev;
            GoToPage(new Mall(_prev));
        } else if (productID == "com.pridelio.fangkuai.mao9") {
            string ids = "8,9,10,11,12,13";
            string tmp = Functions.LoadData("unlockedCharacters");
            tmp += "," + ids;
            Functions.SaveData("unlockedCharacters", tmp);
            for (int i=8; i<=13; ++i) {
                Functions.SaveData("c"+i+"b", "true");
            }
            Functions.SaveData("item-9", "1");
            _prev = ((Mall)page)._prev;
            GoToPage(new Mall(_prev));
        } else {
            // Coin packs. An id not in this table makes the indexer throw KeyNotFoundException
            // before any coins are added.
            Dictionary<string, int> coindict = new Dictionary<string, int>(){
                {"com.pridelio.fangkuai.mao0", 50000},
                {"com.pridelio.fangkuai.mao1", 110000},
                {"com.pridelio.fangkuai.mao33", 280000},
                {"com.pridelio.fangkuai.mao68", 660000},
                {"com.pridelio.fangkuai.mao98", 980000}
            };
            long coins = coindict[productID];
            gainCoins(coins.ToString());
            // Refreshes the coin display in the cached IAP object after the balance is saved.
            iapCache.UpdateCoin();
        }
    }

    /// <summary>
    /// Assumes the current page is a GameOverClassic; the string argument is ignored.
    /// </summary>
    public void disableShareButton(string str) {
        ((GameOverClassic)page).disableShareButton();
    }

    /// <summary>
    /// The stored value is parsed as a long, increased by amount, and saved back as text.
    /// </summary>
    public void gainAmount(string name, int amount) {
        long oldamount = Convert.ToInt64(Functions.LoadData(name));
        oldamount += amount;
        Functions.SaveData(name, oldamount.ToString());
    }
    
    /// <summary>
    /// The amount arrives as text. The special value "review" grants 10000 once: for example, 500
    /// becomes 10500 and "reviewed" becomes "yes", so a second call adds nothing. Any other string
    /// must parse as a number.
    /// </summary>
    public void gainCoins(string amount) {
        long oldCoin = Convert.ToInt64(Functions.LoadData("coin"));
        if (amount == "review") {
            if (Functions.LoadData("reviewed") == "no") {
                oldCoin += 10000;
                Functions.SaveData("reviewed", "yes");
            }
        } else {
            oldCoin += Convert.ToInt64(amount);
        }
        Functions.SaveData("coin", oldCoin.ToString());
    }
    
    /// <summary>
    /// Achievements are reported only on iPhone; other platforms ignore the call.
    /// </summary>
    public void reportAch(string id) {
        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            GCReportAchievement(id);
        }
    }

    //访问服务器获取时间
    public bool HttpGetTime() {
        // Asks the Android Java class for the server date. A null result or a string of length 1
        // or less counts as failure and returns false.
        string datestring = null;
        using (AndroidJavaClass NativeClass1 = new AndroidJavaClass ("com.pridelio.fangkuai.Functions"))
        {
            datestring = NativeClass1.CallStatic<string>("GetServerDate");
        }
        
        if (datestring != null && datestring.Length > 1) {
            // The first success stores the server time as spinnerTime and the local time as
            // fakeSpinnerTime, the two clocks the spinner timer compares.
            if (Functions.hasKey("spinnerTime") == false) {
                Functions.SaveData("fakeSpinnerTime", DateTime.Now.ToString());
                Functions.SaveData("spinnerTime", datestring);
                return true;
            }
            
            DateTime oldTime = Convert.ToDateTime(Functions.LoadData("spinnerTime"), CultureInfo.InvariantCulture);
            System.TimeSpan interval = Convert.ToDateTime(datestring, CultureInfo.InvariantCulture) - oldTime;
            double hrs = interval.TotalHours;
            Debug.Log(hrs);
            // Once more than 4 server hours have passed, one spin chance is given only if none
            // remain, and both stored times restart from now.
            if (hrs > 4) {
                if (GM.getSpinChance() == 0) {
                    GM.GiveSpinChance(1);
                }
                Functions.SaveData("fakeSpinnerTime", DateTime.Now.ToString());
                Functions.SaveData("spinnerTime", datestring);
                        
                return true;
            }
            
            // Local hours since fakeSpinnerTime. If that is over 4 or negative while the server
            // says under 4, the local anchor is moved to now minus the server hours. For example,
            // with 1.5 server hours and a local clock moved 6 hours ahead, the anchor becomes now
            // minus 1.5 hours.
            DateTime fakeTime = Convert.ToDateTime(Functions.LoadData("fakeSpinnerTime"));
            DateTime now = DateTime.Now;
            double interval2 = (now - fakeTime).TotalHours;
            if (interval2 > 4 || interval2 < 0) {
                if (hrs < 4) {
                    fakeTime = DateTime.Now.AddHours(-hrs);
                    Functions.SaveData("fakeSpinnerTime", fakeTime.ToString());
                }
            }
            // True is returned whenever a date came back, whether or not anything changed.
            return true;
        } else {
            Debug.Log(datestring);
            return false;
        }
    }
    
    void OnGUI() {
    }

    void OnDrawGizmos() {
    }
}
