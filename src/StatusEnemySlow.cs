/*
 * Slows the enemy it sits on while its time lasts: a crawler takes SLOWDOWN times longer per
 * step, a buzzer follows its path SLOWDOWN times slower and replots less often. The speed comes
 * back when the time runs out.
 */
using UnityEngine;

public class StatusEnemySlow : StatusEffectProto {

	public const float SLOWDOWN = 2f;

	EMoveCrawl crawl;
	EMoveBuzz buzz;
	// The buzzer's own follow speed, and the slowed value last set over it: EMoveBuzz.Buzz resets
	// followspeed every few seconds, and the reset is caught by the difference.
	float buzzSpeed;
	float buzzSlowed;

	protected override void Begin() {
		crawl = GetComponent<EMoveCrawl>();
		buzz = GetComponent<EMoveBuzz>();
		if (crawl)
			crawl.stepTime *= SLOWDOWN;
		if (buzz) {
			buzz.replotTime *= SLOWDOWN;
			buzzSpeed = buzz.followspeed;
			SlowBuzz();
		}
	}

	protected override void End() {
		if (crawl)
			crawl.stepTime /= SLOWDOWN;
		if (buzz) {
			buzz.replotTime /= SLOWDOWN;
			if (buzz.followspeed == buzzSlowed)
				buzz.followspeed = buzzSpeed;
		}
	}

	// LateUpdate runs after the frame's Invokes, so a Buzz reset is slowed before the next Update.
	void LateUpdate() {
		if (buzz && timeLeft > 0 && buzz.followspeed != buzzSlowed) {
			buzzSpeed = buzz.followspeed;
			SlowBuzz();
		}
	}

	void SlowBuzz() {
		buzzSlowed = buzzSpeed / SLOWDOWN;
		buzz.followspeed = buzzSlowed;
	}
}
