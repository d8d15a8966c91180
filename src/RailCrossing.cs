/*
 * Lowers the crossing arm and plays its sound when the player or the train's rear comes within
 * Distance, and raises the arm and stops the sound once both are farther away. State makes each
 * change happen once rather than every frame.
 */
using UnityEngine;



public class RailCrossing : MonoBehaviour {



	public Transform Player;

	public Transform TrainRear;

	public bool State;

	public double Distance = 50;

	public GameObject Arm;


	void Start () {

		Player = GameObject.FindGameObjectWithTag ("Player").transform;

	}

	void Update () {

		float PlayerDistance = Vector3.Distance (Player.position, transform.position);

		float TrainDistance;

		if (TrainRear != null){

			TrainDistance = Vector3.Distance (TrainRear.position, transform.position);

		} else {
			
			// Without TrainRear, the player's distance is used for both checks.
			TrainDistance = PlayerDistance;

		}

		if (PlayerDistance <= Distance || TrainDistance <= Distance) {

			if (State == false) {

				State = true;

				Arm.GetComponent<Animation> ().Play ("RailCrossingDown");

				if (GetComponent<AudioSource> () != null) {
					GetComponent<AudioSource> ().Play ();
				}

			}

		} 

		if (PlayerDistance > Distance && TrainDistance > Distance && State == true) {
			
			State = false;

			Arm.GetComponent<Animation> ().Play ("RailCrossingUp");

			if (GetComponent<AudioSource> () != null) {
				GetComponent<AudioSource> ().Stop ();
			}

		}

	}

}
