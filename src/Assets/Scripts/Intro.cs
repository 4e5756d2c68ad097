using UnityEngine;

public class Intro : MonoBehaviour
{
	public UIWidget 뉒;
	public GameObject ank;

	float progress;
	AsyncOperation loadOperation;

	// Use this for initialization
	void Start()
	{
		NetworkUtils.Initialize();

		loadOperation = Application.LoadLevelAsync("t1");

		ank.transform.localPosition = new Vector3(-NGUITools.screenSize.x / 2f, ank.transform.localPosition.y, ank.transform.localPosition.z);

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
			progress = loadOperation.progress + 0.05f;

			ank.transform.localPosition = new Vector3(-lw / 2 + lw * progress, 뉒.transform.localPosition.y, 뉒.transform.localPosition.z);
			뉒.width = (int)(lw * progress);
		}
	}
}
