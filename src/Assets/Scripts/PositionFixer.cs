/*
 * Copies the chosen axes of a target's position onto this object each frame, in local or world
 * coordinates.
 */
using UnityEngine;
public class PositionFixer : MonoBehaviour {
	public Transform target;

	/// <summary>
	/// When set, the copy runs in LateUpdate after every Update, so it sees the target's final
	/// position for that frame.
	/// </summary>
	public bool inLateUpdate;
	public bool fixX;
	public bool fixY;
	public bool fixZ;

	public bool useLocalPosition = true;

	void Update () {
		if (! inLateUpdate){
			this.Apply ();
		}
		
	}
	void LateUpdate () {
		if (inLateUpdate){
			this.Apply();
		}
		
	}
	void Apply(){
		Vector3 v = transform.position;
		if (useLocalPosition){
			v = transform.localPosition;
		}
		float x = v.x;
		float y = v.y;
		float z = v.z;

		Vector3 w = target.position;

		if (useLocalPosition){
			w = target.localPosition;
		}
		// Only flagged axes change: with fixY alone, own (1,2,3) and target (5,6,7) give (1,6,3).
		if (fixX) {
			x = w.x;
		}
		if (fixY) {
			y = w.y;
		}
		if (fixZ) {
			z = w.z;
		}

		if (useLocalPosition){
			transform.localPosition = new Vector3(x,y,z);
		}else{
			transform.position = new Vector3(x,y,z);
		}
	}
}
