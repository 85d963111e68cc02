/*
 * The game level's sound clips, set on the component in the scene and reached as AClips.ME.
 */
using UnityEngine;

public class AClips : MonoBehaviour {

	public static AClips ME;

	public AudioClip bombBlast;
	public AudioClip branchGrow;
	public AudioClip bulletHit;
	public AudioClip clockTick;
	public AudioClip fruitPop;
	public AudioClip gateOpening;
	public AudioClip genEn;
	public AudioClip genNu;
	public AudioClip genPo;
	public AudioClip genVi;
	public AudioClip regrowBranch;
	public AudioClip shootBullet;
	public AudioClip slowin;
	public AudioClip spawnWorm;
	public AudioClip tendrilGrow;
	public AudioClip tendrilHit;
	public AudioClip victor;
	public AudioClip wormBuzz;
	public AudioClip wormScream;

	void Awake() {
		ME = this;
	}
}
