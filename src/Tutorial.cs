/*
 * Builds and runs the in-game tutorial as a chain of TStacio message steps, where each
 * TStacio.Make call takes the previous step as its first argument. Start copies the per-topic
 * flags from saved user preferences unless ignoreUserPrefs is set. If any topic is enabled, Start
 * schedules TutorialBegin three seconds later and listens for TutorialEnd. TutorialBegin seals the
 * enemy gates and blocks game conclusion, appends the steps for each enabled topic in a fixed
 * order, then broadcasts TutorialBegin. Milestone callbacks change fruits, nutrients and gates
 * between steps, and OnTutorialEnd reopens the gates, clears nectar and allows conclusion again.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

[AddComponentMenu("Scripts/tutorial/Tutorial")]
public class Tutorial : MonoBehaviour
{
    /// <summary>
    /// Static handle to the last instance whose Start has run; it is null until then.
    /// </summary>
    public static Tutorial ME;
    void Start()
    {
        ME = this;

        // The preference array is read by fixed index: 0 basic, 1 fruits, 2 energy, 3 growth, 4
        // flowers, 5 defence, 6 enemies, so it must hold at least seven entries. With
        // ignoreUserPrefs set, the inspector values of the flags are used instead.
        if ( !ignoreUserPrefs )
        {
            bool[] tut = GameSession.ME.userprefs.tutorials;

            tutBasic = tut[0];
            tutFruits = tut[1];
            tutEnergy = tut[2];
            tutGrowth = tut[3];
            tutFlowers = tut[4];
            tutDefence = tut[5];
            tutEnemies = tut[6];
        }

        // This is computed after the preference copy, so it reflects the flags actually in use. If
        // every flag is false, no steps are built, tutorialInProgress stays false and no
        // TutorialEnd listener is added.
        isAnyEnabled = (tutBasic || tutFruits || tutEnergy || tutGrowth || tutFlowers || tutDefence || tutEnemies);

        if ( isAnyEnabled )
        {
            tutorialInProgress = true;
            // Unity's Invoke looks the method up by its name string, so this literal must match
            // the TutorialBegin method name.
            Invoke("TutorialBegin", 3f);

            // The listener is registered only when a tutorial actually runs, so OnTutorialEnd's
            // resets never fire otherwise.
            GMessenger.AddListener<GameObject>(GameEvent.TutorialEnd, OnTutorialEnd);
        }
    }

    void TutorialBegin()
    {
        // Conclusion stays blocked and the gates stay sealed for the whole tutorial; OnTutorialEnd
        // reverses both.
        Overlord.ME.allowConclusion = false;
        LockWorms();

        // stacio holds the tail of the chain. The first Make gets null, and every later Make gets
        // the previous tail and returns the new one. Every topic block shares this variable, so a
        // disabled topic adds no links, and the next enabled topic attaches to whatever step came
        // before it.
        TStacio stacio = null;

        if ( tutBasic )
        {
            // Only this step and the first fruits step pass a non-Null first event. This one names
            // TutorialBegin, which is broadcast once at the end of this method after the whole
            // chain is built.
            stacio = TStacio.Make(stacio,
                "Welcome!\n\n" +
                "This TUTORIAL will explain how to play the game.\n\n" +
                "The game will proceed as normal once you have completed it.\n\n" +
                "Press the Right Mouse Button [RMB] to proceed.",
                GameEvent.TutorialBegin, GameEvent.TutorKeyDown
            );
            // Steps given only text take Make's default events and flag.
            stacio = TStacio.Make(stacio,
                "Some tutorial messages will ask you to complete a task.\n\n" +
                "If a message doesn't disappear when you press the Right Mouse Button [RMB], " +
                "that means you still need to do something to proceed."
            );

            stacio = TStacio.Make(stacio,
                "Press the [H] key any time to get an overview of the CONTROLS.\n\n"
            );

            // The trailing true is passed by position here, and the second event is FruitSwapped
            // rather than TutorKeyDown.
            stacio = TStacio.Make(stacio,
                "Watch the TREE grow for now.\n\n" +
                "You'll spot the next message soon enough.",
                GameEvent.Null, GameEvent.FruitSwapped, true
            );
            stacio.acceptAnyDispatcher = true;
            // milestone takes a method group; PumpNutri adds 20 to Overlord's stored nutrients.
            stacio.milestone = PumpNutri;
        }


        if ( tutFruits )
        {
            // If tutBasic is off, this is the first link in the chain, and FruitSwapped is its
            // first event.
            stacio = TStacio.Make(stacio,
                "Come closer, and take a look at this...",
                GameEvent.FruitSwapped, GameEvent.TutorKeyDown
            );

            stacio = TStacio.Make(stacio,
                "This is a FRUIT.\n\nYou control the TREE by deciding the role of each FRUIT growing on it.",
                GameEvent.Null, GameEvent.TutorKeyDown, inherit:true
            );

            stacio = TStacio.Make(stacio,
                "This FRUIT is currently a SLEEPER. It does nothing in particular.\n\n" +
                "We'll do something about that soon...",
                GameEvent.Null, GameEvent.TutorKeyDown, inherit:true
            );

            // The second event is FIRE1on, the same input the text asks the player to use.
            stacio = TStacio.Make(stacio,
                "Hover your crosshair over the FRUIT and click the Left Mouse Button [LMB] or press the [SPACE] key." +
                "\n\n" +
                "This will bring up the FRUIT MENU.",
                GameEvent.Null, GameEvent.FIRE1on, inherit:true
            );
            // icon and iconlabel are set on the step just returned, so they apply only to that
            // step.
            stacio.icon = HintIcon.LMB;
            stacio.iconlabel = "CLICK FOR MENU";

            stacio = TStacio.Make(stacio,
                "You can use the menu to change what the FRUIT does. Let's give it a try.\n\n" +
                "Click or release the Left Mouse Button [LMB] over any icon.",
                GameEvent.Null, GameEvent.FruitSwapped, inherit:true
            );
            stacio.icon = HintIcon.LMB;
            stacio.iconlabel = "SELECT ANY FRUIT";
            // acceptAnyFruitType is set here, while the later swap steps name one FruitType
            // through fruitType.
            stacio.acceptAnyFruitType = true;

            // The trailing true is passed by position, as on the last basic step.
            stacio = TStacio.Make(stacio,
                "Each kind of fruit has a specific role in the life of the TREE. " +
                "Some protect it from harm, some produce resources.",
                GameEvent.Null, GameEvent.TutorKeyDown, true
            );
        }

        if ( tutEnergy )
        {
            // The energy topic starts by asking for a swap to EnGenerator, and its milestone sets
            // every fruit back to FruitType.Default.
            stacio = TStacio.Make(stacio,
                "Let's learn how to produce JUICE.\n\n" +
                "Change any FRUIT to a GENERATOR.",
                GameEvent.Null, GameEvent.FruitSwapped, inherit:true
            );
            stacio.fruitType = FruitType.EnGenerator;
            stacio.acceptAnyDispatcher = true;
            stacio.milestone = ResetAllFruits;

            // fruitType is repeated on this key-press step, so it also carries EnGenerator.
            stacio = TStacio.Make(stacio,
                "The GENERATOR is the most important FRUIT in your arsenal.\n\n" +
                "It produces JUICE, which is vital to everything that happens in the game.\n\n" +
                "It is needed by every other type of FRUIT to perform.",
                GameEvent.Null, GameEvent.TutorKeyDown, inherit:true
            );
            stacio.fruitType = FruitType.EnGenerator;


            stacio = TStacio.Make(stacio,
                "JUICE travels in the branches, and is picked up by any FRUIT it meets.\n\n" +
                "If you hover your crosshair over a FRUIT, you can see how much JUICE the FRUIT has collected on the " +
                "JUICE METER. When the circle is full, the FRUIT is ready to act.",
                GameEvent.Null, GameEvent.TutorKeyDown, inherit:true
            );

            stacio = TStacio.Make(stacio,
                "You can see the combined JUICE supply of the TREE at the bottom of the screen. It's represented by " +
                "the circle in the middle.",
                GameEvent.Null, GameEvent.TutorKeyDown, inherit:true
            );

            stacio = TStacio.Make(stacio,
                "GENERATORs function the best when they themselves do not recieve JUICE.\n\nWhen there's excess, they begin to soak it up.",
                GameEvent.Null, GameEvent.TutorKeyDown, inherit:true
            );

            stacio = TStacio.Make(stacio,
                "As a GENERATOR is filled to full capacity, it's production slows down, and eventually it will turn " +
                "into a BATTERY.\n\nLet's see this in action.",
                GameEvent.Null, GameEvent.TutorKeyDown, inherit:true
            );

            // The text asks for more generators, but fruitType is EnBattery. The milestone
            // SetAllFruitsToGenerator turns every fruit into EnGenerator and, three seconds later,
            // fills each socket to 90% of its capacity.
            stacio = TStacio.Make(stacio,
                "Let's make some more GENERATORs to produce a lot of excess JUICE.\n\n" +
                "Let's wait until one of them reach their full capacity",
                GameEvent.Null, GameEvent.FruitSwapped, inherit:true
            );
            stacio.fruitType = FruitType.EnBattery;
            stacio.acceptAnyDispatcher = true;
            stacio.milestone = SetAllFruitsToGenerator;

            // fruitType is EnBattery here as well, matching the swap step above.
            stacio = TStacio.Make(stacio,
                "This is a BATTERY. Keep an eye out for them, because each one of them means one less GENERATOR " +
                "producing JUICE>.\n\nThey however store a lot of accumulated JUICE, which you can take advantage of.",
                GameEvent.Null, GameEvent.TutorKeyDown, inherit:true
            );
            stacio.fruitType = FruitType.EnBattery;

            stacio = TStacio.Make(stacio,
                "You can release it's stored JUICE by turning it into either a GENERATOR or SLEEPER.\n\n" +
                "Turning it into a GENERATOR will send the stored JUICE down the branch.\n\n" +
                "Turning it into a SLEEPER will send the JUICE rootward.",
                GameEvent.Null, GameEvent.TutorKeyDown, inherit:true
            );

            stacio = TStacio.Make(stacio,
                "You can use this to send this extra 'ooomph' to where it will do the most good.",
                GameEvent.Null, GameEvent.TutorKeyDown, inherit:true
            );
        }

        if ( tutGrowth )
        {
            // The GROWER named in the text corresponds to FruitType.NSynthetizer, and the
            // milestone resets all fruits first.
            stacio = TStacio.Make(stacio,
                "Let's learn now how to make your TREE grow.\n\nFind a FRUIT and make it into a GROWER.",
                GameEvent.Null,GameEvent.FruitSwapped, inherit:true
            );
            stacio.fruitType = FruitType.NSynthetizer;
            stacio.acceptAnyDispatcher = true;
            stacio.milestone = ResetAllFruits;

            // FruitActed is the second event here instead of TutorKeyDown, with the same fruit
            // type and dispatcher settings as the swap step.
            stacio = TStacio.Make(stacio,
                "GROWERs produce VIGOR, which will make the TREE grow new branches, and HEAL infected ones.\n\n" +
                "But they need JUICE to do that, so make sure you provide it some.\n\n"+
                "Feed it JUICE until it has enough to produce.",
                GameEvent.Null,GameEvent.FruitActed, inherit:true
            );
            stacio.fruitType = FruitType.NSynthetizer;
            stacio.acceptAnyDispatcher = true;

            stacio = TStacio.Make(stacio,
                "VIGOR will now travel to the end of the branch and do their magic.\n\n" +
                "As the TREE grows, it will sprout more FRUITS for you to use.",
                GameEvent.Null, GameEvent.TutorKeyDown, inherit:true
            );

            stacio = TStacio.Make(stacio,
                "Sometimes you may not like how excatly the TREE have grown, or may want to get rid of a branch for other reasons.\n\n" +
                "The PRUNER  does just that. Let's make one to see how it works.",
                GameEvent.Null, GameEvent.TutorKeyDown, inherit:true
            );
            // This milestone is on a key-press step, so every fruit is reset to Default before the
            // PRUNER swap that follows.
            stacio.milestone = ResetAllFruits;

            stacio = TStacio.Make(stacio,
                "Make  FRUIT into an PRUNER.",
                GameEvent.Null,GameEvent.FruitSwapped, inherit:true
            );
            // The PRUNER named in the text corresponds to FruitType.Regrower.
            stacio.fruitType = FruitType.Regrower;
            stacio.acceptAnyDispatcher = true;

            // Like the GROWER pair, a FruitActed step for the same fruit type follows its swap
            // step.
            stacio = TStacio.Make(stacio,
                "The PRUNER needs JUICE too, and also a little warm-up time.\n\n" +
                "Make sure it gets ample JUICE and wait.",
                GameEvent.Null,GameEvent.FruitActed, inherit:true
            );
            stacio.fruitType = FruitType.Regrower;
            stacio.acceptAnyDispatcher = true;

            stacio = TStacio.Make(stacio,
                "There. You can see the branches regress, shedding fruits in the process.\n\n" +
                "A small amount of the VIGOR that went into this branch will be recycled, but not much. This is a " +
                "costly, but essential operation that will save your Tree more than once.",
                GameEvent.Null, GameEvent.TutorKeyDown, inherit:true
            );
        }

        if ( tutFlowers )
        {
            // Each later topic also opens with a ResetAllFruits milestone on its first step.
            stacio = TStacio.Make(stacio,
                "Now you will learn what do you need to do in order to WIN.",
                GameEvent.Null, GameEvent.TutorKeyDown, inherit:true
            );
            stacio.milestone = ResetAllFruits;

            stacio = TStacio.Make(stacio,
                "Your goal is to amass a number of NECTAR POINTS.\n\n" +
                "Take a look at the bottom of the screen.\n\n" +
                "The numbers next to the circle on the rigth tells you how many you need to collect, and how many do you have at the moment.",
                GameEvent.Null, GameEvent.TutorKeyDown, inherit:true
            );

            // FLOWER maps to FruitType.Flower, and the next step waits for FruitActed on that
            // type.
            stacio = TStacio.Make(stacio,
                "NECTAR are produced by FLOWERS, so let's make one.\n\nFind a FRUIT and turn it into a FLOWER.",
                GameEvent.Null,GameEvent.FruitSwapped, inherit:true
            );
            stacio.fruitType = FruitType.Flower;
            stacio.acceptAnyDispatcher = true;

            stacio = TStacio.Make(stacio,
                "FLOWERS need a lot of JUICE, so make sure you have some GENERATORs working for it.\n\n" +
                "Feed JUICE to the FLOWER and let's see what happens.",
                GameEvent.Null,GameEvent.FruitActed, inherit:true
            );
            stacio.fruitType = FruitType.Flower;
            stacio.acceptAnyDispatcher = true;

            stacio = TStacio.Make(stacio,
                "The FLOWER produced NECTAR, which travel back to the ROOT and adds to your total.\n\n" +
                "NECTAR dissipates over time, so you may need to mantain many FLOWERS at once to make enough.",
                GameEvent.Null, GameEvent.TutorKeyDown, inherit:true
            );

            stacio = TStacio.Make(stacio,
                "FLOWERS are way more efficent far from the ROOT, so they work the best on the end of long branches.",
                GameEvent.Null, GameEvent.TutorKeyDown, inherit:true
            );

        }

        if ( tutDefence )
        {
            // The defence steps alternate a FruitSwapped step for one fruit type with a key-press
            // explanation.
            stacio = TStacio.Make(stacio,
                "Let's learn about defending your TREE.\n\nThe FRUITS located on the left side of the FRUIT MENU " +
                "all serve this very purpose.",
                GameEvent.Null, GameEvent.TutorKeyDown, inherit:true
            );
            stacio.milestone = ResetAllFruits;


            stacio = TStacio.Make(stacio,
                "DEFENDER FRUITS will stock up on JUICE when there are no threats nearby.",
                GameEvent.Null, GameEvent.TutorKeyDown, inherit:true
            );

            stacio = TStacio.Make(stacio,
                "They will lie dormant until an enemy comes in their range.\n\nWhen this happens, they will ATTACK.",
                GameEvent.Null, GameEvent.TutorKeyDown, inherit:true
            );

            stacio = TStacio.Make(stacio,
                "Each ATTACK they make cost them JUICE.\n\nMost of them can store enough to allow for multiple ATTACKS in a row.",
                GameEvent.Null, GameEvent.TutorKeyDown, inherit:true
            );

            stacio = TStacio.Make(stacio,
                "Be sure to keep them supplied tough, because without JUICE they quickly become useless.",
                GameEvent.Null, GameEvent.TutorKeyDown, inherit:true
            );

            stacio = TStacio.Make(stacio,
                "Now let's get to know them one by one.\n\nFind a FRUIT and make it into a SHOOTER.",
                GameEvent.Null, GameEvent.FruitSwapped, inherit:true
            );
            stacio.fruitType = FruitType.Shooter;
            stacio.acceptAnyDispatcher = true;

            stacio = TStacio.Make(stacio,
                "SHOOTERS use the least JUICE.\n\n"+
                "They fire multiple shots in quick succession. This make them the ideal for dealing with a large number of weak enemies, but they won't do much harm against larger foes.",
                GameEvent.Null, GameEvent.TutorKeyDown, inherit:true
            );

            // TENDRIL in the text corresponds to FruitType.Tentacle.
            stacio = TStacio.Make(stacio,
                "Now find a FRUIT and make it into a TENDRIL.",
                GameEvent.Null, GameEvent.FruitSwapped, inherit:true
            );
            stacio.fruitType = FruitType.Tentacle;
            stacio.acceptAnyDispatcher = true;

            stacio = TStacio.Make(stacio,
                "The TENDRIL has a more powerful, but much slower attack. " +
                "It's a balanced choice against any foe, but it can't deal with a large number of enemies all by itself. ",
                GameEvent.Null, GameEvent.TutorKeyDown, inherit:true
            );

            // BOMB corresponds to FruitType.Bomb.
            stacio = TStacio.Make(stacio,
                "Change a FRUIT into a BOMB.",
                GameEvent.Null, GameEvent.FruitSwapped, inherit:true
            );
            stacio.fruitType = FruitType.Bomb;
            stacio.acceptAnyDispatcher = true;

            stacio = TStacio.Make(stacio,
                "BOMBS require a hefty amount of JUICE to charge up, but they deliver a strong punch to every enemy nearby.\n\n"+
                "They will fire only once however, after which you'll need to set them up again.",
                GameEvent.Null, GameEvent.TutorKeyDown, inherit:true
            );

            // WEBBER in the text corresponds to FruitType.Slower.
            stacio = TStacio.Make(stacio,
                "Change a FRUIT into a WEBBER.",
                GameEvent.Null, GameEvent.FruitSwapped, inherit:true
            );
            stacio.fruitType = FruitType.Slower;
            stacio.acceptAnyDispatcher = true;

            stacio = TStacio.Make(stacio,
                "WEBBERS don't deal damage directly, but they slow down enemy movement in a large area.\n\n"+
                "This buys time for your other defenses to deal with the threat, making them much more effective.",
                GameEvent.Null, GameEvent.TutorKeyDown, inherit:true
            );

            stacio = TStacio.Make(stacio,
                "Each kind of Fruit serves a cruical role in mounting an effective defense, " +
                "as they are designed to work together in concert.\n\n"+
                "You'll find the game much harder if you ignore either of them.",
                GameEvent.Null, GameEvent.TutorKeyDown, inherit:true
            );
        }

        if ( tutEnemies )
        {
            // The enemies topic is the last block appended, so its final step ends the chain
            // whenever tutEnemies is on.
            stacio = TStacio.Make(stacio,
                "Up until this point, your TREE was sheltered.\n\n"+
                "For most of the time tough, it will be crawling from top to bottom with "+
                "ENEMIES who are more then happy to chew away at it.\n\nIf you let them, of course...",
                GameEvent.Null, GameEvent.TutorKeyDown, inherit:true
            );
            stacio.milestone = ResetAllFruits;

            // This step's second event is WaveBegan, and its milestone StartWorms broadcasts
            // UnsealGates, undoing the seal from LockWorms.
            stacio = TStacio.Make(stacio,
                "Look for the RED LINE.\n\nFollow it to find the point where they are going to attack next.",
                GameEvent.Null, GameEvent.WaveBegan, inherit:true
            );
            stacio.acceptAnyDispatcher = true;
            stacio.milestone = StartWorms;

            stacio = TStacio.Make(stacio,
                "Enemies will arrive in WAVES.\n\nThe larger your TREE the more enemies it will attract.",
                GameEvent.Null, GameEvent.TutorKeyDown, inherit:true
            );

            // inherit is false on this message and the next two, unlike the other steps.
            stacio = TStacio.Make(stacio,
                "Enemies will try to reach the ROOT.\n\n" +
                "When one of them get's in, it will inject POISON into the TREE, which will cause INFECTION.",
                GameEvent.Null, GameEvent.TutorKeyDown, inherit:false
            );

            stacio = TStacio.Make(stacio,
                "If the entire TREE becomes INFECTED, you LOSE.\n\nYou can HEAL infection by producing VIGOR, or PRUNING the afflicted branch.",
                GameEvent.Null, GameEvent.TutorKeyDown, inherit:false
            );

            stacio = TStacio.Make(stacio,
                "You can see the current HEALTH of the TREE at the bottom of the screen. It's the circle to the left.",
                GameEvent.Null, GameEvent.TutorKeyDown, inherit:false
            );

            // From here inherit is true again, as in the earlier topic blocks.
            stacio = TStacio.Make(stacio,
                "Your FRUITS may become infected too.\n\n" +
                "INFECTED FRUITS produce POISON and more ENEMIES.\n\nYou can get rid of them only by pruning the branch they are on.",
                GameEvent.Null, GameEvent.TutorKeyDown, inherit:true
            );

            stacio = TStacio.Make(stacio,
                "A great number of ENEMIES will overhelm any kind of defence in short order.\n\n" +
                "Be sure to keep their numbers in check, even if they don't seem to be an immediate threat at the moment.",
                GameEvent.Null, GameEvent.TutorKeyDown, inherit:true
            );

            stacio = TStacio.Make(stacio,
                "The ENEMY will sense when you are getting closer to victory, and will arrive in force to stop you from winning.\n\n" +
                "Make sure you are ready to handle the greater influx when you start producing NECTAR.",
                GameEvent.Null, GameEvent.TutorKeyDown, inherit:true
            );

            stacio = TStacio.Make(stacio,
                "That is all you need to know for now, the rest best be learnt along the way.\n\n"+
                "Experiment, grow your TREE, and have fun!\n\n"+
                "Thanks for taking time to learn to play the game.",
                GameEvent.Null, GameEvent.TutorKeyDown, inherit:true
            );

            // This is the last step Make creates in the chain.
            stacio = TStacio.Make(stacio,
                "From now on, you can use the Right Mouse Button [RMB] to slow down time.\n\nPress [RMB] again to resume normal flow.",
                GameEvent.Null, GameEvent.TutorKeyDown, inherit:true
            );

        }

        // The chain is complete before this broadcast, with Overlord's GameObject as the
        // dispatcher, so the first step's TutorialBegin event arrives only once every step exists.
        GMessenger.Broadcast(GameEvent.TutorialBegin, Overlord.ME.gameObject);
    }

    /// <summary>
    /// tutorKeyRequired is true while this list holds at least one step; this class reads only its
    /// count.
    /// </summary>
    public List<TStacio> waitingForTutorKey = new List<TStacio>();
    public bool tutorKeyRequired { get { return waitingForTutorKey.Count > 0; } }

    /// <summary>
    /// All topic flags default to true, so with ignoreUserPrefs set and no inspector changes, every
    /// topic runs.
    /// </summary>
    public bool tutBasic = true;
    public bool tutFruits = true;
    public bool tutEnergy = true;
    public bool tutGrowth = true;
    public bool tutFlowers = true;
    public bool tutDefence = true;
    public bool tutEnemies = true;

    public bool ignoreUserPrefs;
    public bool tutorialInProgress;
    public bool isAnyEnabled;

    /// <summary>
    /// Never read or written.
    /// </summary>
    int witholdedNutrients;

    /// <summary>
    /// Gate sealing and unsealing go through GMessenger broadcasts; StartWorms runs both as the
    /// WaveBegan step's milestone and in OnTutorialEnd.
    /// </summary>
    void LockWorms() { GMessenger.Broadcast(GameEvent.SealGates); }
    void StartWorms() { GMessenger.Broadcast(GameEvent.UnsealGates); }

    void PumpNutri() { Overlord.ME.storedNutrients += 20; }

    /// <summary>
    /// Sets every socket in Overlord.socketAll to 90% of its maxEnergy, cast to int: maxEnergy 25
    /// gives (int)22.5, which is 22. It is reached only through the named Invoke in
    /// SetAllFruitsToGenerator.
    /// </summary>
    void PumpFruitsToAlmostMaxEnergy()
    {
        FSocket f;
        for ( int i = 0; i < Overlord.ME.socketAll.Count; i++ )
        {
            f = Overlord.ME.socketAll[i];
            f.energy = (int)(f.maxEnergy*0.9f);
        }
    }

    void SetAllFruitsToGenerator()
    {
        Overlord.ME.SetAllFruitsTo(FruitType.EnGenerator);
        // The three-second delay lets the type change to EnGenerator happen before the sockets are
        // filled.
        Invoke("PumpFruitsToAlmostMaxEnergy", 3f);
    }

    void ResetAllFruits()
    {
        // Used as the milestone that opens most topics, so every fruit goes back to
        // FruitType.Default before new instructions.
        Overlord.ME.SetAllFruitsTo(FruitType.Default);
    }

    /// <summary>
    /// Registered in Start only when a tutorial runs, and it receives the dispatching GameObject
    /// from GMessenger.
    /// </summary>
    void OnTutorialEnd(GameObject dispatcher)
    {
        Debug.Log("Tutorial Ended.");
        // This unseals the gates even if the enemies topic was off and StartWorms never ran as a
        // milestone.
        StartWorms();

        // Nectar is zeroed before conclusion is allowed again, so nectar gathered during the
        // flower steps does not carry into the normal game.
        Overlord.ME.nectar = 0;
        Overlord.ME.allowConclusion = true;
        tutorialInProgress = false;
    }
}
