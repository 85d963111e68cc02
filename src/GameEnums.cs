/*
 * The game's enumerations. Value order matters where arrays, casts and saved rule sets index by
 * value: the first nine fruits are the dial's options (keys 1 to 9), the last two fruits are the
 * hostile ones, and enemy types follow the rule set's order.
 */

public enum FruitType {
	Default,
	EnGenerator,
	NSynthetizer,
	Regrower,
	Flower,
	Shooter,
	Tentacle,
	Bomb,
	Slower,
	EnBattery,
	Victor,
	EnWaster,
	BugSpawner
}

public enum EnemyType {
	Maggot,
	Mealworm,
	Flea,
	Camoubug,
	Rhino
}

public enum PatternType {
	Spiral,
	Bonsai,
	Chaotic
}

/// <summary>
/// Kinds of juice a pack carries; the value indexes Overlord.juiceColors.
/// </summary>
public enum Juice {
	Nutrient,
	Energy,
	Poison,
	Victory
}

/// <summary>
/// Events relayed by GMessenger under their member names. Null stands for "no event".
/// </summary>
public enum GameEvent {
	Null,
	Victory,
	Defeat,
	Pause,
	UnPause,
	FIRE1,
	FIRE1on,
	FIRE2on,
	AnyKeyDown,
	TutorKeyDown,
	TutorialBegin,
	TutorialEnd,
	FruitSwapped,
	FruitActed,
	FruitConquered,
	FruitDestroyed,
	FruitInputAllow,
	SetDialFocus,
	RemoveDialFocus,
	SealGates,
	UnsealGates,
	WaveBegan,
	WaveEnded
}

public enum InputMode {
	KeyBoardMouse,
	GamePad
}

/// <summary>
/// Kinds of chatter speaker; a line of type Any may be said by any speaker.
/// </summary>
public enum SpeakerType {
	Any
}

/// <summary>
/// Kinds of chatter response (Chatter.ResponseActivate handles them all alike so far).
/// </summary>
public enum ResponseType {
	Any,
	Self,
	Previous
}
