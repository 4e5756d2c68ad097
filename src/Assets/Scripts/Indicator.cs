/*
 * Turns a gauge needle around z according to the magnitude of mps, mapping the speed range onto
 * the angle range computed once in Start.
 */
using UnityEngine;
public class Indicator : MonoBehaviour{
	
	
    //평균 mps, mpsRange내에서만 움직인다.
    public float minMps;
    public float mps;
    public Transform needle;

    float mpsRange;

    float angleRange;

    public float maxMps = 250f;
    public float minAngle = -120;
    public float maxAngle = 120;

    void Start()
    {
        mpsRange = maxMps - minMps;
        angleRange = maxAngle - minAngle;

    }

    // Update is called once per frame
    void Update()
    {
        // With minMps 0 and the defaults, mps 125 gives ratio 0.5 and angle 0. Values above maxMps
        // are not clamped and carry the needle past maxAngle.
        float mpsRatio = Mathf.Abs(mps) / mpsRange + minMps;
        float newAngle = (mpsRatio * angleRange) + minAngle;
        needle.localEulerAngles = new Vector3(0, 0, -newAngle);
    }
}
