using UnityEngine;
public class PositionFixer : MonoBehaviour {
	public Transform aom;

	public bool 눂;
	public bool 뉳;
	public bool 눳;
	public bool 뉧;

	public bool aon = true;

	void Update () {
		if (! 눂){
			this.Apply ();
		}
		
	}
	void LateUpdate () {
		if (눂){
			this.Apply();
		}
		
	}
	void Apply(){
		Vector3 v = transform.position;
		if (aon){
			v = transform.localPosition;
		}
		float x = v.x;
		float y = v.y;
		float z = v.z;

		Vector3 w = aom.position;

		if (aon){
			w = aom.localPosition;
		}
		if (뉳) {
			x = w.x;
		}
		if (눳) {
			y = w.y;
		}
		if (뉧) {
			z = w.z;
		}

		if (aon){
			transform.localPosition = new Vector3(x,y,z);
		}else{
			transform.position = new Vector3(x,y,z);
		}
	}
}
