/*
 * Runs one level as a scene-wide singleton: Begin reads level settings, plants the first nodule
 * and starts the repeating timers, and LateUpdate concludes the level with Victory or Defeat.
 * Other code calls RequestCensus after changes, and the next LateUpdate recounts roaming juice,
 * socket energy and infected nodules, which feed the percentage properties. Every few seconds
 * UnloadJuices sends stored nutrients, energy and poison into the tree as packs from the first
 * nodule, grants a boost at each nectar step and sets snow. TimeKick chains real-time tweens that
 * slow and then speed Time.timeScale before easing it back to 1.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/level/Overlord")]
public class Overlord : MonoBehaviour
{
    public bool ignoreLevelStats = false;
    public LevelRecord levelRecord;
    private float startTime;

    public InputMode inputMode;
    public bool isPaused = false;
    public Seasons seasons;
    public Weather weather;
    /// <summary>
    /// Assigned in Start, so ME returns the Overlord whose Start ran last, and null before any has.
    /// </summary>
    static Overlord SINGLETON = null;

    public Transform[] branchFabs = new Transform[1];
    public ProtoFruit[] fruitFabs = new ProtoFruit[1];
    public Transform fruitSocketFab;
    public Transform gateFab;
    public Transform infectionFab;
    public Transform victorFab;
    public Material branchMatInfected;
    public Material branchMatHealthy;
    public Material trailMaterial;
    public Enemy[] enemyFabs = new Enemy[1];

    public PatternType startPattern = default(PatternType);
    public int storedPoison = 0;
    public int roamingNutrients = 0;
    public int roamingEnergy = 0;
    public int roamingPoison = 0;
    public int _nectar = 0;
    /// <summary>
    /// Nectar and total energy at the previous AvarageProductions call, used to get the change over
    /// each 10-second window.
    /// </summary>
    private int _nectar_lastmeasured = 0;
    public float nectarProdAvrg = 0f;
    private int _energy_lastmeasured = 0;
    public float energyProdAvrg = 0f;
    public int nodInfected = 0;
    public Nodule firstNod;
    public bool levelConcluded = false;
    public bool levelVictory = false;

    /// <summary>
    /// UnloadJuices runs every unloadJuiceTime seconds and puts at most unloadJuiceMax units into
    /// each pack.
    /// </summary>
    private float unloadJuiceTime = 5f;
    private int unloadJuiceMax = 100;



    public bool censusPending = true;
    public int storedNutrients = 1000;
    public int storedEnergy = 100;
    public int capEnergy = 100;
    public int nectarGoal = 2000;
    public float nectarDecayTime = 1f;
    /// <summary>
    /// Nectar step between boosts; boostNextAt holds the next threshold and boostsSoFar the number
    /// already granted.
    /// </summary>
    int boostStep = 1000;
    int boostNextAt = 0;
    int boostsSoFar = 0;

    public float spawnCreditBaseMul = 3f;
    public float spawnScaleProgress = 2f;

    public Dictionary<FruitType, int> fruitCounts = new Dictionary<FruitType, int>();

    private float lastUpdateRealTime;
    /// <summary>
    /// Real seconds from the previous LateUpdate to this Update, so unaffected by Time.timeScale;
    /// the first frame measures from startup because lastUpdateRealTime starts at 0.
    /// </summary>
    public float deltaRealTime;
    public int nodMax = 10000;
    public List<Nodule> nodAll = new List<Nodule>();
    public List<Enemy> enemyAll = new List<Enemy>();
    public List<JuicePack> juicepackAll = new List<JuicePack>();
    public List<FSocket> socketAll = new List<FSocket>();
    public List<InfeCyst> infectionAll = new List<InfeCyst>();
    public Color mainColor = Color.white;
    public Color wormColor = Color.red;
    public Color[] juiceColors = new Color[4];

    public bool allowConclusion = true;
    public bool slowTimeEnabled = true;
    public static Overlord ME { get { return SINGLETON; } }
    public int totalEnergy { get { return storedEnergy + roamingEnergy; } }
    public int totalNutrients { get { return storedNutrients + roamingNutrients; } }
    public int totalPoison { get { return storedPoison + roamingPoison; } }
    /// <summary>
    /// Room left for growth: with nodMax 10000 and 120 nodules, 9880.
    /// </summary>
    public int capNutrients { get { return nodMax - nodCount; } }
    public int capPoison { get { return nodCount + totalNutrients; } }
    /*
     * Nectar accumulating here serves as a sort of score, 
     * the full amount is needed to reach enlightment. 
     * The accumulation value gradually decays. 
     */
    public int nectar
    {
        get { return _nectar; }
        set
        {
            _nectar = value;
            if (seasons)
                seasons.progressRatio = percVP;
        }
    }

    public float biohazzard
    {
        // With 100 nodules, base 3, percVP 0.5 and scale 2: 100 * (3 + 3 * 0.5 * 2) = 600, so the
        // value grows with tree size and with nectar progress.
        get { return nodCount * (spawnCreditBaseMul + spawnCreditBaseMul * percVP * spawnScaleProgress); }
    }

    // PERCENTAGES - for use by lots of other functions
    public float percTS { get { return Mathf.Clamp((float)nodCount / nodMax, 0f, 1f); } }
    public float percVP { get { return Mathf.Clamp((float)nectar / nectarGoal, 0f, 1f); } }
    public float percEN { get { return Mathf.Clamp((float)totalEnergy / capEnergy, 0f, 1f); } }
    public float percNU { get { return Mathf.Clamp((float)totalNutrients / capNutrients, 0f, 1f); } }
    public float percPO { get { return Mathf.Clamp((float)totalPoison / capPoison, 0f, 1f); } }
    public float percHE {
        // 1 with no infected nodules and 0 when all are infected; 40 nodules with 10 infected give
        // (10 - 40) / (0 - 40) = 0.75.
        get { return Mathf.InverseLerp(nodCount, 0f, nodInfected); }
    }

    public int nodCount
    {
        // Walks the child hierarchy on each read, so every property built on it recounts.
        get { return GetComponentsInChildren<Nodule>().Length; }
    }
    public bool newGrowthAllowed
    {
        get { return nodCount < nodMax; }
    }

    public StatLevel levelstats
    {
        get { return GameSession.ME.currentLevelStats; }
    }

    public bool isConcludable
    {
        get
        {
            if (!allowConclusion)
                return false;
            if (levelConcluded)
                return false;
            // A level can only conclude once at least one fruit socket exists.
            if (socketAll.Count > 0)
                return true;
            return false;
        }
    }

    void Awake()
    {
        // Subscribed here and removed in OnDestroy.
        GUIManager.OnDrawGUI += this.DrawGUI;
    }

    void Start()
    {

        SINGLETON = this;
        levelRecord = LevelRecord.Make();
        startTime = Time.time;
        if (!SpriteParticle.INITIALIZED)
            SpriteParticle.Init();

        ScreenOverlay.ME.FadeOutAll(7f);
        SpriteParticle.ClearAll();
        seasons = transform.Find("Seasons").GetComponent<Seasons>();
        weather = transform.Find("Weather").GetComponent<Weather>();

        // Counts are zeroed here before Begin, whose NectarDecay call reads the Flower entry.
        for (int i = 0; i < ProtoFruit.NUMBER_OF_TYPES; i++)
        {
            fruitCounts[(FruitType)i] = 0;
        }
        GameObject.Find("Player").GetComponent<PlayerCamControl>().LookAt(ME.transform.position + Vector3.up * 10, 6, 0);
        ChangeColors();
        Begin();
    }



    void Update()
    {
        deltaRealTime = Time.realtimeSinceStartup - lastUpdateRealTime;
        // Danger is 0 while health is at or above 0.75, rises as it falls and reaches 1 at 0.25;
        // health 0.5 gives 0.5.
        ScreenOverlay.ME.danger = Mathf.InverseLerp(0.75f, 0.25f, percHE);

    }

    void LateUpdate()
    {
        lastUpdateRealTime = Time.realtimeSinceStartup;
        // The recount runs at most once per frame however many RequestCensus calls arrived, and
        // before the conclusion test so that test sees fresh infection counts.
        if (censusPending)
            Census();
        // Victory is tested before defeat, so reaching the goal and losing all health in one frame
        // concludes once, as a victory.
        if (isConcludable)
        {
            if (nectar >= nectarGoal)
                Victory();
            else if (percHE <= 0)
                Defeat();
        }
    }

    void DrawGUI()
    {
    }

    void OnDestroy()
    {
        RemoveListeners();
        GUIManager.OnDrawGUI -= DrawGUI;
    }

    public void Victory()
    {
        GMessenger.Broadcast(GameEvent.Victory, gameObject);
        levelVictory = true;
        Conclusion();
    }

    public void Defeat()
    {
        GMessenger.Broadcast(GameEvent.Defeat, gameObject);
        levelVictory = false;
        Conclusion();
    }

    void Conclusion()
    {
        GMessenger.Broadcast(GameEvent.SealGates);
        GMessenger.Broadcast(GameEvent.FruitInputAllow, gameObject, false);
        levelRecord.time = Time.time - startTime;
        // Set before TimeKickRestore so TimeKickUpdate keeps writing Time.timeScale even when
        // paused, and before UnloadJuices so that call clears snow and grants no boost.
        levelConcluded = true;
        TimeKickRestore();
        UnloadJuices();
        // The final unload above changes the counts, so the next LateUpdate recounts.
        RequestCensus();
        // Stops the UnloadJuices, AvarageProductions and NectarDecay timers; the iTween restore
        // started above is not an Invoke and keeps running.
        this.CancelInvoke();
        ConclusionMenu.ME.Advance();
    }

    public void Begin()
    {
        if (ignoreLevelStats)
        {
            Debug.Log("Basic level stats ignored, using Inspector values");
        }
        else
        {
            nodMax = levelstats.maxTreeSize;
            // A VPGoal of 1500 at multiplier 1 rounds to 1500, and the next line raises it to the
            // 2000 floor.
            nectarGoal = Mathf.RoundToInt(levelstats.VPGoal * GameSession.ME.userprefs.goalMultiplier);
            nectarGoal = Mathf.Max(nectarGoal, 2000);
            nectarDecayTime = levelstats.VPDecayTime;
            storedNutrients = levelstats.initalNutrients;
            storedEnergy = levelstats.initalEnergy;
            spawnCreditBaseMul = levelstats.spawnCredPerNode;
            spawnScaleProgress = levelstats.VPSpawnScale;
            startPattern = levelstats.initalPattern;
            Debug.Log("Level pattern overriden by userprefs, current pattern: " + startPattern);
            startPattern = GameSession.ME.userprefs.treeshape;
        }

        // Only gates marked enabled in the level stats are built.
        for (int i = 0; i < levelstats.gates.Count; i++)
        {
            if (levelstats.gates[i].enabled)
            {
                WormGate.Make(levelstats.gates[i]);
            }
        }
        GameObject firstgen = new GameObject("Nodule");
        // Parented here so nodCount, which counts child Nodules, includes it.
        firstgen.transform.parent = this.transform;
        firstgen.AddComponent<Nodule>();
        firstNod = firstgen.GetComponent<Nodule>();
        firstNod.name = firstNod.name + "_First";
        firstNod.generation = 1;
        firstNod.pattern = startPattern;
        firstNod.zigots = 1;
        firstNod.buds = 0;
        firstNod.girth = 0.5f;
        firstNod.vector = transform.TransformDirection((Vector3.up) * 3);


        // The first boost comes once nectar passes boostStep.
        boostNextAt = boostStep;
        InvokeRepeating("UnloadJuices", 1, unloadJuiceTime);
        InvokeRepeating("AvarageProductions", 10, 10f);
        NectarDecay();
        // After a 3-second real-time delay, time jumps to 0.1 (ramp back of 0), speeds to 7 over 5
        // seconds, then eases back to 1 over 5 seconds.
        TimeKick(7f, 5f, 5f, 0f, 3f);
        AddListeners();
    }

    public void ChangeColors()
    {
        if (Camera.main)
            Camera.main.backgroundColor = RenderSettings.fogColor = mainColor;
    }

    public void RequestCensus()
    {
        censusPending = true;
    }

    public void FlowerLost()
    {
        Debug.Log("FlowerLost rule lifted");
    }

    public void UpdateRecordTreesize()
    {
        levelRecord.peakTreeSize = Mathf.Max(levelRecord.peakTreeSize, nodCount);
    }
    public void UpdateRecordEnemyCount()
    {
        levelRecord.peakEnemyCount = Mathf.Max(levelRecord.peakEnemyCount, enemyAll.Count);
    }

    /// <summary>
    /// Ignored while paused; otherwise it turns off camera zoom and slow time until
    /// TimeKickComplete, then tweens Time.timeScale through slow, fast and normal phases.
    /// </summary>
    public void TimeKick(float scale = 4, float rampdown = 4, float rampup = 4, float rampback = 0, float delay = 0)
    {
        if (isPaused)
            return;

        GameObject.Find("Player").GetComponent<PlayerCamControl>().zoom = false;
        slowTimeEnabled = false;
        TimeKickRampBack(new TimeKickParams() { sc = scale, rd = rampdown, ru = rampup, rb = rampback, de = delay });
    }

    public void TimeKickRestore()
    {
        // Starts at the last phase, easing from the current scale back to 1 over 3 real seconds.
        TimeKickRampDown(new TimeKickParams() { rd = 3 });
    }

    public void RandomizeFruits()
    {
        int fr;
        float[] wrates = new float[] { 0.5f, 2f, 0.2f, 0.2f, 0.1f, 2f, 2f, 1f, 1f };
        foreach (FSocket fs in socketAll)
        {
            fr = Util.WeightedPick(wrates);
            // The delay grows with generation, so generation 20 swaps after 0.3 seconds and the
            // change spreads outward along the tree.
            fs.DelayedSwap((FruitType)fr, fs.panod.generation * 0.01f + 0.1f);
        }
    }

    public void SetAllFruitsTo(FruitType type)
    {
        FSocket socket;
        for (int i = 0; i < socketAll.Count; i++)
        {
            socket = socketAll[i];
            // Sockets already set to the type are skipped, so no swap is rescheduled for them.
            if (socket.swapType != type)
            {
                socket.DelayedSwap(type, socket.panod.generation * 0.01f + 0.1f);
            }
        }
    }



    void AvarageProductions()
    {
        // A running average of each 10-second change: nectar rising from 100 to 160 with a
        // previous average of 20 gives (60 + 20) / 2 = 40.
        nectarProdAvrg = (nectar - _nectar_lastmeasured + nectarProdAvrg) / 2;
        _nectar_lastmeasured = nectar;
        energyProdAvrg = (totalEnergy - _energy_lastmeasured + energyProdAvrg) / 2;
        _energy_lastmeasured = totalEnergy;
    }

    void TimeKickRampBack(TimeKickParams tkparams)
    {
        // First phase: from the current scale down to 0.1 over rb seconds after a de-second delay;
        // each phase's oncomplete starts the next.
        iTween.ValueTo(gameObject, iTween.Hash("from", Time.timeScale, "to", 0.1f,
                "time", tkparams.rb, "delay", tkparams.de,
                "onupdate", "TimeKickUpdate",
                "oncomplete", "TimeKickRampUp", "oncompleteparams", tkparams,
                "easetype", iTween.EaseType.easeInOutSine, "ignoretimescale", true
            ));
    }

    void TimeKickRampUp(TimeKickParams tkparams)
    {
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", Time.timeScale, "to", tkparams.sc,
            "time", tkparams.ru, "onupdate", "TimeKickUpdate",
            "oncomplete", "TimeKickRampDown", "oncompleteparams", tkparams,
            "easetype", iTween.EaseType.easeOutSine, "ignoretimescale", true
        ));
    }

    void TimeKickRampDown(TimeKickParams tkparams)
    {
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", Time.timeScale, "to", 1,
            "time", tkparams.rd, "onupdate", "TimeKickUpdate",
            "oncomplete", "TimeKickComplete",
            "easetype", iTween.EaseType.easeInOutExpo, "ignoretimescale", true
        ));
    }

    void TimeKickComplete()
    {
        // While paused, the scale is left alone, as in TimeKickUpdate.
        if (!isPaused || levelConcluded)
            Time.timeScale = 1;
        slowTimeEnabled = true;
    }

    void TimeKickUpdate(float value)
    {
        // A kick runs on in real time, but time stays still while the pause menu is open.
        if (!isPaused || levelConcluded)
            Time.timeScale = value;
        // Maps scale 1 to 4 onto overlay strength 0 to 1, so a scale of 2.5 gives 0.5 and scales
        // below 1 give 0.
        ScreenOverlay.ME.kick = Mathf.InverseLerp(1f, 4f, value);
    }


    void AddListeners()
    {
        GMessenger.AddListener<GameObject>(GameEvent.Pause, OnPause);
        GMessenger.AddListener<GameObject>(GameEvent.UnPause, OnUnPause);
    }

    void RemoveListeners()
    {
        GMessenger.RemoveListener<GameObject>(GameEvent.Pause, OnPause);
        GMessenger.RemoveListener<GameObject>(GameEvent.UnPause, OnUnPause);
    }

    void OnPause(GameObject dispatcher)
    {
        isPaused = true;
    }

    void OnUnPause(GameObject dispatcher)
    {
        isPaused = false;
    }

    void NectarDecay()
    {
        float delayFactor = 1f;
        // Each flower slows decay by 20 percent: with 3 flowers and nectarDecayTime 1, one nectar
        // point is lost every 1.6 seconds.
        delayFactor *= 1f + (fruitCounts[FruitType.Flower] * 0.2f);
        if (nectar > 0)
            nectar--;
        Invoke("NectarDecay", nectarDecayTime * delayFactor);
    }

    void Census()
    {
        // The sums are rebuilt from scratch on each census.
        roamingEnergy = roamingNutrients = roamingPoison = nodInfected = 0;
        foreach (JuicePack jp in juicepackAll)
        {
            if (jp.juice == Juice.Energy)
                roamingEnergy += jp.amount;
            else if (jp.juice == Juice.Nutrient)
            {
                if (jp.amount < 0)
                    Debug.LogError("Pack amount negative");
                roamingNutrients += jp.amount;
            }
            else if (jp.juice == Juice.Poison)
                roamingPoison += jp.amount;
        }
        // Starting at 1 keeps percEN's divisor above zero when there are no sockets; socket energy
        // counts as roaming energy.
        capEnergy = 1;
        foreach (FSocket fs in socketAll)
        {
            roamingEnergy += fs.energy;
            capEnergy += fs.maxEnergy;
        }

        foreach (Nodule nod in nodAll)
        {
            if (nod.poisoned)
                nodInfected++;
        }
        // Peaks only rise: infection is recorded as 1 - percHE.
        levelRecord.peakInfection = Mathf.Max(levelRecord.peakInfection, 1f - percHE);
        levelRecord.peakBiohazzard = Mathf.Max(levelRecord.peakBiohazzard, biohazzard);
        censusPending = false;
    }


    void UnloadJuices()
    {
        // With fewer than two sockets and no nutrients anywhere, 10 are added on each call, and
        // spent energy is reset to 5 below, so growth can resume.
        if (socketAll.Count < 2 && totalNutrients <= 0)
        {
            storedNutrients += 10;
        }
        if (storedEnergy <= 0)
        {
            storedEnergy = 5;
        }
        DisplayNectarStores();
        if (!levelConcluded)
        {
            if (!weather.forcedSnow)
            {
                // Progress within the current nectar step: before any boost, nectar 850 of 1000
                // gives 0.85 and snow; after one boost, 1050 (0.05) and 1800 (0.8) snow while 1500
                // does not.
                float perc = Mathf.InverseLerp(boostsSoFar * boostStep, boostNextAt, nectar);
                if (boostsSoFar > 0)
                {
                    weather.snow = (perc < 0.1f && perc > 0f) || perc > 0.7f;
                }
                else
                {
                    weather.snow = perc > 0.8f;
                }
            }
        }
        else
        {
            weather.snow = false;
        }
        // The snow test above still uses the old step; the boost then adds 50 nutrients and 100
        // energy and raises the threshold by boostStep.
        if (!isPaused && !levelConcluded && nectar > boostNextAt)
        {
            storedNutrients += 50;
            storedEnergy += 100;
            boostNextAt += boostStep;
            boostsSoFar++;
            TimeKick(4f, 5f, 5f, 5f, 1f);
        }
        int juice;
        if (storedNutrients > 0 && newGrowthAllowed)
        {
            // Also limited by room left: 1000 stored, nodMax 10000 and 9950 nodules give min(100,
            // 50) = 50.
            juice = Mathf.Min(Mathf.Min(storedNutrients, unloadJuiceMax), (nodMax - nodCount));
            JuicePack.Make(firstNod, Juice.Nutrient, juice, false);
            storedNutrients -= juice;
            ME.RequestCensus();
        }
        if (storedEnergy > 0)
        {
            juice = Mathf.Min(storedEnergy, unloadJuiceMax);
            JuicePack.Make(firstNod, Juice.Energy, juice, false);
            storedEnergy -= juice;
            ME.RequestCensus();
        }
        if (storedPoison > 0)
        {
            juice = Mathf.Min(storedPoison, unloadJuiceMax);
            JuicePack.Make(firstNod, Juice.Poison, juice, false);
            storedPoison -= juice;
            ME.RequestCensus();
        }
    }

    void DisplayNectarStores()
    {
        // Particle count and spread grow with progress: percVP 0.5 gives 7 particles of size 1.5.
        int numnectar = (int)(percVP * 15);
        for (int i = 0; i < numnectar; i++)
        {
            SpriteParticle spud = SpriteParticle.Launch(
                transform.position + Random.insideUnitSphere * percVP,
                SpriteType.Add,
                Util.getUVs(1, 1, 8, 8),
                false, true);
            if (spud)
            {
                spud.size = 2 * percVP + 0.5f;
                spud.roam = 3 * percVP;
                spud.alphaease = SpriteParticle.AlphaEase.Tent;
                spud.color = ME.juiceColors[(int)Juice.Victory];
                spud.color.a *= 0.2f;
                // Integer Random.Range(-1, 2) yields -1, 0 or 1, so lifetimes are 4 to 6.
                spud.lifeSpan = 5 + Random.Range(-1, 2);
            }
        }
    }
}
