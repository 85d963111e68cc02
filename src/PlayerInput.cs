/*
 * Turns the player's keyboard and mouse input into messenger broadcasts and direct calls each
 * frame. UserInput does nothing while the Overlord is paused. Otherwise it broadcasts global
 * button events and then reads the target that PlayerTarget last hit. If that target is a fruit
 * socket and fruit input is not blocked, it shows the fruit icon and routes select, cycle, pinch
 * and digit keys to the socket. Cheat keys are checked last and work only when the game session
 * enables them. Start must find the FruitDial and LevelHUD objects by name.
 */
using UnityEngine;

[AddComponentMenu("Scripts/level/player/PlayerInput")]
public class PlayerInput : MonoBehaviour
{
	private DialMain dialFruit;
	private LevelHUD levelHud;

    /// <summary>
    /// This is read live from the session on every access.
    /// </summary>
    public bool cheatsEnabled { get { return GameSession.ME.cheatsEnabled; } }
    
    /// <summary>
    /// It is recomputed from the pause state every frame, so a value written from outside is
    /// overwritten on the next frame.
    /// </summary>
    public bool blockInput = false;
    /// <summary>
    /// It changes only through the FruitInputAllow message. When true it disables the socket
    /// controls but not the global buttons.
    /// </summary>
    public bool blockFruitInput = false;
        
    /// <summary>
    /// These are reassigned only when a target exists. With no target, targetSocket and targetRoot
    /// keep their previous values, and the C cheat acts on that stored targetSocket.
    /// </summary>
    public PlayerTargetable target;
    public FSocket targetSocket;
    public Overlord targetRoot;

	private void Start() {
        // GameObject.Find looks objects up by name, so both objects must exist in the scene when
        // Start runs.
        dialFruit = GameObject.Find("FruitDial").GetComponent<DialMain>();
        levelHud = GameObject.Find("LevelHUD").GetComponent<LevelHUD>();
        dialFruit.Disappear();
        levelHud.Appear();
        GMessenger.AddListener<GameObject, bool>(GameEvent.FruitInputAllow, OnFruitInputAllow);
	}

    private void Update() {
        UserInput();
	}

    private void LateUpdate() {
	}

    private void OnFruitInputAllow(GameObject dispatcher, bool allow ){
        // The message carries "allow", so the block flag stores its inverse.
        blockFruitInput = !allow;
    }

    private void UserInput()
    {
        // Pausing returns before everything else, cheat keys included.
        blockInput = Overlord.ME.isPaused;
        if (blockInput) return;

        if (Input.anyKeyDown) {
            GMessenger.Broadcast(GameEvent.AnyKeyDown, Overlord.ME.gameObject);
        }

        #region ## Read axes & buttons heads ##
        if (Input.GetButtonDown("Select")) {
            GMessenger.Broadcast(GameEvent.FIRE1);
        }
        // Zoom toggles on press and again on release, so it lasts only while the button is held.
        // It is skipped during a tutorial or when slow time is disabled.
        if (Input.GetButtonDown("Slow/Advance")) {
            GMessenger.Broadcast(GameEvent.TutorKeyDown, Overlord.ME.gameObject);
            if (!Tutorial.ME.tutorialInProgress && Overlord.ME.slowTimeEnabled) {
                GetComponent<PlayerCamControl>().ToggleZoom();
            }
        }
        if (Input.GetButtonUp("Slow/Advance")) {
            if (!Tutorial.ME.tutorialInProgress && Overlord.ME.slowTimeEnabled) {
                GetComponent<PlayerCamControl>().ToggleZoom();
            }
        }
        if (Input.GetButtonUp("Find Root")) {
            GetComponent<PlayerCamControl>().LookAt(Overlord.ME.transform.position, 0.5f, 0);
        }
        
        #endregion

        #region ## Click/Scroll on fruits head ##
        
        // The icon is cleared every frame and turned back on below only while aiming at an
        // unblocked socket, so it never stays after the view moves away.
        GameGUI.ME.hud.SetFruitIcon(false, FruitType.Default);

        // PlayerTarget refreshes hitTarget five times per second on a timer, so the target can lag
        // the view slightly.
        target = GetComponent<PlayerTarget>().hitTarget;
        
        if (target)
        {
            targetSocket = target.GetComponent<FSocket>();
            if (targetSocket && !blockFruitInput)
            {
                #region --- on fruits ---
                
                // The icon is shown even when the socket's own input is disabled.
                GameGUI.ME.hud.SetFruitIcon(true, targetSocket.fruit.owntype);

                if (!targetSocket.inputDisabled)
                {
                    // A Select press also fired the global FIRE1 above. Only one branch of this
                    // chain runs per frame, and Select takes precedence.
                    if (Input.GetButtonDown("Select"))
                    {
                        GMessenger.Broadcast(GameEvent.FIRE1on, targetSocket.gameObject);
                        GMessenger.Broadcast(GameEvent.SetDialFocus, targetSocket.gameObject);
                    }
                    else if (Input.GetButtonUp("Previous")) { targetSocket.Prev(); }
                    else if (Input.GetButtonUp("Next")) { targetSocket.Next(); }
                    else if (Input.GetButtonUp("Slow/Advance")) { targetSocket.Pinch(); GMessenger.Broadcast(GameEvent.FIRE2on, targetSocket.gameObject); }

                    // The top-row digits and the keypad digits map to the same nine fruit types.
                    // The two rows are separate chains, so pressing Alpha2 and Keypad3 in the same
                    // frame calls SwapTo twice and the keypad swap wins.
                    if (Input.GetKeyDown(KeyCode.Alpha1)) { targetSocket.SwapTo(FruitType.Default); }
                    else if (Input.GetKeyDown(KeyCode.Alpha2)) { targetSocket.SwapTo(FruitType.EnGenerator); }
                    else if (Input.GetKeyDown(KeyCode.Alpha3)) { targetSocket.SwapTo(FruitType.NSynthetizer); }
                    else if (Input.GetKeyDown(KeyCode.Alpha4)) { targetSocket.SwapTo(FruitType.Regrower); }
                    else if (Input.GetKeyDown(KeyCode.Alpha5)) { targetSocket.SwapTo(FruitType.Flower); }
                    else if (Input.GetKeyDown(KeyCode.Alpha6)) { targetSocket.SwapTo(FruitType.Shooter); }
                    else if (Input.GetKeyDown(KeyCode.Alpha7)) { targetSocket.SwapTo(FruitType.Tentacle); }
                    else if (Input.GetKeyDown(KeyCode.Alpha8)) { targetSocket.SwapTo(FruitType.Bomb); }
                    else if (Input.GetKeyDown(KeyCode.Alpha9)) { targetSocket.SwapTo(FruitType.Slower); }

                    if (Input.GetKeyDown(KeyCode.Keypad1)) { targetSocket.SwapTo(FruitType.Default); }
                    else if (Input.GetKeyDown(KeyCode.Keypad2)) { targetSocket.SwapTo(FruitType.EnGenerator); }
                    else if (Input.GetKeyDown(KeyCode.Keypad3)) { targetSocket.SwapTo(FruitType.NSynthetizer); }
                    else if (Input.GetKeyDown(KeyCode.Keypad4)) { targetSocket.SwapTo(FruitType.Regrower); }
                    else if (Input.GetKeyDown(KeyCode.Keypad5)) { targetSocket.SwapTo(FruitType.Flower); }
                    else if (Input.GetKeyDown(KeyCode.Keypad6)) { targetSocket.SwapTo(FruitType.Shooter); }
                    else if (Input.GetKeyDown(KeyCode.Keypad7)) { targetSocket.SwapTo(FruitType.Tentacle); }
                    else if (Input.GetKeyDown(KeyCode.Keypad8)) { targetSocket.SwapTo(FruitType.Bomb); }
                    else if (Input.GetKeyDown(KeyCode.Keypad9)) { targetSocket.SwapTo(FruitType.Slower); }
                }
                #endregion
            }

            targetRoot = target.GetComponent<Overlord>();
            if (targetRoot)
            {
                #region --- on root ---
                #endregion
            }
        }
        #endregion

        CheatKeys();
    }

    private void CheatKeys()
    {
        // The cheats form one else-if chain, so at most one runs per frame and earlier keys win.
        if (!cheatsEnabled) return;

        if (Input.GetKeyDown(KeyCode.G)) {
            // The integer Random.Range excludes its upper bound, so this picks EnemyType 0, 1 or
            // 2.
            Enemy.Make(Overlord.ME.firstNod.GetNeighbourExtreme(false), (EnemyType)(Random.Range(0, 3)));
        }
        else if (Input.GetKeyDown(KeyCode.F)) {
            Enemy.Make(Overlord.ME.firstNod.GetNeighbourExtreme(false), EnemyType.Flea);
        }
        else if (Input.GetKeyDown(KeyCode.J)) {
            Enemy.Make(Overlord.ME.firstNod.GetNeighbourExtreme(false), EnemyType.Rhino);
        }
        else if (Overlord.ME.isConcludable && Input.GetKeyDown(KeyCode.K)) {
            Overlord.ME.Victory();
        }
        else if (Overlord.ME.isConcludable && Input.GetKeyDown(KeyCode.L)) {
            Overlord.ME.Defeat();
        }
        else if (Input.GetKeyDown(KeyCode.Keypad0)) {
            Overlord.ME.TimeKick();
        }
        else if (Input.GetKeyDown(KeyCode.KeypadMinus))
        {
            GMessenger.Broadcast(GameEvent.SealGates);
        }
        else if (Input.GetKeyDown(KeyCode.KeypadPlus))
        {
            GMessenger.Broadcast(GameEvent.UnsealGates);
        }
        else if (Input.GetKeyDown(KeyCode.KeypadMultiply)) {
            Overlord.ME.RandomizeFruits();
        }
        else if (Input.GetKey(KeyCode.KeypadDivide)) {
            Overlord.ME.SetAllFruitsTo(FruitType.EnGenerator);
        }
        else if (Input.GetKey(KeyCode.KeypadPeriod)) {
            Overlord.ME.SetAllFruitsTo(FruitType.Default);
        }
        else if (Input.GetKeyDown(KeyCode.C) && targetSocket) {
            // This adds one action's worth of energy and moves lastActionTime back by a full
            // cooldown.
            targetSocket.energy += targetSocket.actionCost;
            targetSocket.lastActionTime = Time.time - targetSocket.actionCooldown;
        }
        else if (Input.GetKeyDown(KeyCode.M)) {
            Overlord.ME.nectar += 100;
        }
        else if (Input.GetKeyDown(KeyCode.B)) {
            Overlord.ME.storedPoison += 30;
        }
        else if (Input.GetKeyDown(KeyCode.N)) {
            Overlord.ME.storedNutrients += 30;
        }
        else if (Input.GetKeyDown(KeyCode.M)) {
            Overlord.ME.storedEnergy += 50;
        }

        else if (Input.GetKeyDown(KeyCode.F10)) {
            Weather w = Overlord.ME.weather;
            w.forcedSnow = !w.forcedSnow;
            // Snow is forced to match the toggled flag.
            w.snow = w.forcedSnow;
        }
    }
}
