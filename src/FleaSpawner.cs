/*
 * Spawns fleas at random points within a unit of this object, first after 10 seconds and then
 * every rate seconds while stock lasts. Release cancels the pending spawn, adds stock, shortens
 * the interval to 0.2 seconds and spawns at once.
 */
using UnityEngine;
[AddComponentMenu("Scripts/level/enemy/FleaSpawner")]
public class FleaSpawner : MonoBehaviour
{
	int stock = 30;
	float rate = 5f;
	
	void Start()
	{
		Invoke("Spawn",rate*2);
	}
	
	public void Release (int amount = 20)
	{
		CancelInvoke("Spawn");
		stock+= amount;
		rate = 0.2f;
		Spawn();
	}
	
	void Spawn ()
	{
		// The next spawn is scheduled before stock is decremented.
		if(stock>0)Invoke("Spawn",rate);
		stock--;
		Enemy[] enemyfabs = GameObject.Find("Overlord").GetComponent<Overlord>().enemyFabs;
		EnemyType what = EnemyType.Flea;
		Enemy newFlea = Instantiate(enemyfabs[(int)what]) as Enemy;
		newFlea.enemytype = what;
		newFlea.transform.position = transform.position+Random.insideUnitSphere;
	}
}
