/*
 * Shows the average frames per second on a UILabel, refreshed every updateInterval seconds;
 * without a label the script disables itself.
 */
using UnityEngine;

public class HudFps : MonoBehaviour
{
	public float updateInterval = 0.5f;
	private float accumulated;
	private int frames;
	private float timeLeft;
	private UILabel label;

	void Start()
	{
		label = GetComponent<UILabel>();
		if(null == label)
		{
			Debug.Log("FPS counter needs GUI component!");
			enabled = false;
			return;
		}
		timeLeft = updateInterval;
	}

	void Update()
	{
		timeLeft -= Time.deltaTime;
		// deltaTime is already scaled by timeScale, so multiplying by timeScale recovers real
		// frames: at 60 real FPS and timeScale 0.5 this gives 0.5 / (0.5/60) = 60.
		accumulated += Time.timeScale / Time.deltaTime;
		++frames;
		if(timeLeft <= 0)
		{
			float fps = accumulated / frames;
			string format = System.String.Format("{0:F2} FPS", fps);
			label.text = format;
			timeLeft = updateInterval;
			accumulated = 0F;
			frames = 0;
		}
	}
}
