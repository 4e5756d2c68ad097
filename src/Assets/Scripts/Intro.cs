/*
 * Runs the loading screen. It starts the network layer, loads scene t1 asynchronously, signs in
 * unless this is the first launch, and stretches a bar and an icon across a 1280-unit width as
 * loading proceeds.
 */
using UnityEngine;

public class Intro : MonoBehaviour
{
	public UIWidget loadingBar;
	public GameObject loadingIcon;

	float progress;
	AsyncOperation loadOperation;

	// Use this for initialization
	void Start()
	{
		NetworkUtils.Initialize();

		loadOperation = Application.LoadLevelAsync("t1");

		loadingIcon.transform.localPosition = new Vector3(-NGUITools.screenSize.x / 2f, loadingIcon.transform.localPosition.y, loadingIcon.transform.localPosition.z);

		if(!Registry.firstLaunch)
		{
			NetworkUtils.Instance().SignIn();
		}
	}

	// Update is called once per frame
	void Update()
	{
		if(null != loadOperation)
		{
			float lw = 1280;
			// The 0.05 head start keeps the bar visible at zero progress. At progress 0.5 the bar
			// is 704 wide and the icon sits at x 64.
			progress = loadOperation.progress + 0.05f;

			loadingIcon.transform.localPosition = new Vector3(-lw / 2 + lw * progress, loadingBar.transform.localPosition.y, loadingBar.transform.localPosition.z);
			loadingBar.width = (int)(lw * progress);
		}
	}
}
