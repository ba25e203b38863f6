/*
 * Drives one entry in a user level list. RefreshBlock fills its fields. OpenLevel passes the level
 * to BackendHelper statics and reloads the scene. RemoveLevel asks BackendHelper to delete the
 * level, shows the loading object and requests the list again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UserLevelsPrefabBlock : MonoBehaviour {

	[HideInInspector] public string ID;
	[HideInInspector] public string SID;

	[HideInInspector] public GameObject Loading;

	public Text Name;
	public Text ShortID;

	public void RefreshBlock (string id, string sid, string name, string shortid, GameObject loading) {

		ID = id;
		SID = sid;
		Loading = loading;
		Name.text = name;
		ShortID.text = shortid;

	}

	public void OpenLevel() {

		BackendHelper.ParsedCode = ID;
		BackendHelper.ParsedName = Name.text;
		BackendHelper.ParsedSub = BackendHelper.UserName;
		// Reloading the active scene keeps the values just written, because static fields survive
		// a scene load.
		SceneManager.LoadScene(SceneManager.GetActiveScene().name);

	}

	public void RemoveLevel() {

		BackendHelper.DeleteLevel(ID, SID);

		// Loading is the object passed to RefreshBlock. If that call never ran, Loading is null
		// here.
		Loading.SetActive(true);
		
		BackendHelper.GetUserLevels();

	}

}
