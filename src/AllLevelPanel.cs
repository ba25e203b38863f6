using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class AllLevelPanel : MonoBehaviour {

	[HideInInspector] public string ID;
	[HideInInspector] public string Author;

	[HideInInspector] public GameObject Loading;

	public Text Name;
	public Text AuthorName;
	public Text ShortID;
	public Text Completion;
	public Image Thumbnail;

	public void RefreshBlock (string id, string author, string thumbnail, string name, string shortid, string completion, GameObject loading) {

		ID = id;
		Author = author;
		Loading = loading;
		Name.text = name;
		AuthorName.text = author;
		ShortID.text = shortid;
		Completion.text = completion + "%";

		// The thumbnail is an upload of its own; it shows once the download is done.
		BackendHelper.SetImgFromGS(thumbnail, Thumbnail);

	}

	public void OpenLevel() {

		BackendHelper.ParsedCode = ID;
		BackendHelper.ParsedName = Name.text;
		// The author is kept, so playing someone else's level counts as an attempt.
		BackendHelper.ParsedSub = Author;
		SceneManager.LoadScene(SceneManager.GetActiveScene().name);

	}

}
