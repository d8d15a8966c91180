/*
 * Spawns passengers near the train doors at random intervals while the engine is coupled at the
 * front and its doors are open. While the doors are open, Update shows the tagged door blockers
 * and hides the Doors; otherwise it does the reverse. WaitMethod sets Spawn after waitTime
 * seconds, and SpawnPassenger consumes it and starts the next wait, so the cycle keeps one wait
 * running.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class PassengerSpawn : MonoBehaviour {

	public GameObject PassengerPrefab;

	public GameObject Passenger2Prefab;

	public GameObject Passenger3Prefab;

	public GameObject Passenger4Prefab;

	public GameObject Passenger5Prefab;

	public GameObject Passenger6Prefab;

	public int PassengerSpawned;

	public bool Spawn;

	public int minWait;

	public int maxWait;

	public int waitTime;

	public TrainController Engine;

	public GameObject[] DoorBlockers;

	public Transform[] Doors;

	public CoupleController MyCoupleController;

	public DoubleEngineController doubleEngineController;

	public void Start()
	{


		DoorBlockers = GameObject.FindGameObjectsWithTag("DoorBlocker");

		MyCoupleController = Engine.gameObject.GetComponent<CoupleController>();

		PassengerSpawned = 0;

		NewWaitTime();

		SetSpawn();

	}

	public void Update()
	{

		// An uncoupled engine, or one coupled at the back, shows the doors and spawns nothing.
		if (MyCoupleController.IsCoupled == false || MyCoupleController.IsBackCoupled == true)
		{

			HideDoorBlockers();

			return;

		}

		if (Engine.DoorOpen == true)
		{
			
			ShowDoorBlockers();

		} else {

			HideDoorBlockers();

			return;

		}

		
		// The wait keeps running while the doors are closed, so a Spawn set then makes a passenger
		// appear on the first frame the doors open.
		if (Spawn == true)
		{



			SpawnPassenger();

		}

	}

	public void HideDoorBlockers()
	{

		// Blockers are looked up by tag on every call, so every DoorBlocker in the scene is
		// affected.
		DoorBlockers = GameObject.FindGameObjectsWithTag("DoorBlocker");

		foreach (var DoorBlocker in DoorBlockers)
		{

			DoorBlocker.GetComponent<Renderer>().enabled = false;

		}

		foreach (var Door in Doors)
		{

			Door.gameObject.SetActive(true);

		}



	}

	public void ShowDoorBlockers()
	{

		DoorBlockers = GameObject.FindGameObjectsWithTag("DoorBlocker");

		foreach (var DoorBlocker in DoorBlockers)
		{

			DoorBlocker.GetComponent<Renderer>().enabled = true;

		}

		foreach (var Door in Doors)
		{

			Door.gameObject.SetActive(false);

		}

	}

	public void SpawnPassenger()
	{

		// Passengers appear 0.4 units above this object, with its rotation.
		Vector3 CloseToDoor = new Vector3(transform.position.x, transform.position.y + .4f, transform.position.z);

		// Integer Random.Range excludes the maximum, so PassengerType is 1 to 6, each picking one
		// prefab.
		int PassengerType = Random.Range(1, 7);

		GameObject Passenger;

		if (PassengerType == 1)
		{

			Passenger = Instantiate(PassengerPrefab, CloseToDoor, transform.rotation);

		} else if (PassengerType == 2){

			Passenger = Instantiate(Passenger2Prefab, CloseToDoor, transform.rotation);

		} else if (PassengerType == 3){

			Passenger = Instantiate(Passenger3Prefab, CloseToDoor, transform.rotation);

		} else if (PassengerType == 4){

			Passenger = Instantiate(Passenger4Prefab, CloseToDoor, transform.rotation);

		} else if (PassengerType == 5){

			Passenger = Instantiate(Passenger5Prefab, CloseToDoor, transform.rotation);

		} else {

			Passenger = Instantiate(Passenger6Prefab, CloseToDoor, transform.rotation);

		}

		PassengerSpawned++;

		// PassengerSpawned counts per spawner, but Score and GotPassengerScore are static, so only
		// the first spawner to reach eleven passengers adds the point.
		if (PassengerSpawned > 10 && TrainController.GotPassengerScore == false)
		{

			TrainController.Score += 1;

			TrainController.GotPassengerScore = true;

		}

		NewWaitTime();

		Spawn = false;

		SetSpawn();


	}

	public IEnumerator WaitMethod()
	{
		
		yield return new WaitForSeconds(waitTime);

		Spawn = true;

	}

	public void SetSpawn()
	{

		StartCoroutine(WaitMethod());


	}

	public void NewWaitTime()
	{

		// The integer overload excludes maxWait: 2 and 5 give 2, 3 or 4 seconds.
		waitTime = Random.Range(minWait, maxWait);

	}

}
