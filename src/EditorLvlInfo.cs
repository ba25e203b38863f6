/*
 * Serializable record holding a position, two type codes, attributes, a target point and two
 * flags.
 */
using UnityEngine;
[System.Serializable]
public class EditorLvlInfo {
	public EditorPlatLookManager Gb;
	public Vector3 Position;
	public int TypeA;
	public int TypeB;
	public int AttrA;
	public Vector2 AttrB = new Vector2(1.0f, 2.0f);
	public Vector3 Target;
	public bool AfterMove;
	public bool IfBtn;
	/// <summary>
	/// Sets only position and both type codes; other fields keep defaults, with AttrB at (1, 2).
	/// </summary>
	public EditorLvlInfo(Vector3 Pos, int A, int B) {
		Position = Pos;
		TypeA = A;
		TypeB = B;
	}
}
