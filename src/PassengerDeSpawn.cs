/*
 * Destroys its object LifeTime seconds after Awake; the constructor defaults LifeTime to one.
 */
using UnityEngine;

[System.Serializable]
public class PassengerDeSpawn : MonoBehaviour {

	public int LifeTime;

	public PassengerDeSpawn()
	{

		LifeTime = 1;

	}

	public void Awake()
	{

		Destroy(gameObject, LifeTime);

	}

}
