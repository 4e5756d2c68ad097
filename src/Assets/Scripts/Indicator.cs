using UnityEngine;
public class Indicator : MonoBehaviour{
	
	
    //평균 mps, mpsRange내에서만 움직인다.
    public float 뉒;
    public float 뉧;
    public Transform anj;

    float mpsRange;

    float angleRange;

    public float 눂 = 250f;
    public float 뉳 = -120;
    public float 눳 = 120;

    void Start()
    {
        mpsRange = 눂 - 뉒;
        angleRange = 눳 - 뉳;

    }

    // Update is called once per frame
    void Update()
    {
        float mpsRatio = Mathf.Abs(뉧) / mpsRange + 뉒;
        float newAngle = (mpsRatio * angleRange) + 뉳;
        anj.localEulerAngles = new Vector3(0, 0, -newAngle);
    }
}
