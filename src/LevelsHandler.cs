/*
 * Stores a list of serializable levels, each with label, sub text and level code, editable in the
 * Unity inspector.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelsHandler : MonoBehaviour {

	public List<Level> LevelsList = new List<Level> ();

}

[System.Serializable]
public class Level
{
	public string Label;
	public string Sub;
	[TextArea(10,20)]
	public string LevelCode;

}
