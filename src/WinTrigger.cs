/*
 * Handles the player reaching a level's goal trigger. It plays the Win animation, stops the AI and
 * marks the level won. Three timed steps follow: velocity is zeroed at 0.25 s, the shadow is
 * hidden at 2 s and the level is rebuilt at 3 s.
 */
using UnityEngine;

public class WinTrigger : MonoBehaviour {

	private GameObject Pl;
	private CharacterMoveAI PlCharAI;

	void OnTriggerEnter(Collider coll) {

		if (coll.tag == "Player"){
			// While ActivateDeactivateWin.LevelWin stays true, further entries on any WinTrigger
			// are ignored.
			if (!ActivateDeactivateWin.LevelWin){

				Pl = coll.gameObject;
				Pl.GetComponent<Animator>().SetBool("Win", true);
				PlCharAI = Pl.GetComponent<CharacterMoveAI>();
				PlCharAI.PlayerWon();
				PlCharAI.enabled = false;
				ActivateDeactivateWin.LevelWin = true;
				ActivateDeactivateWin.ChangedVal();

				Invoke ("StopRigidbody", 0.25f);
				Invoke ("DisableShadow", 2f);

				Invoke ("NextLevel", 3f);

			}

		}

	}

	void StopRigidbody() {

		Pl.GetComponent<Rigidbody>().velocity = Vector3.zero;

	}

	void DisableShadow() {

		if (PlCharAI.Shad != null)
			PlCharAI.Shad.SetActive (false);

	}

	void NextLevel() {

		Camera.main.GetComponent<LevelManager>().ReInstansiateLvl (true);
		// The Win flag is cleared after the level rebuild call, on the same player object.
		Pl.GetComponent<Animator>().SetBool("Win", false);

	}

}
