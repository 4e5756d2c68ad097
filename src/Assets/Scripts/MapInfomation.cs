using UnityEngine;
using System.Collections.Generic;

public class MapInfomation : MonoBehaviour
{
	public List<string> roads;	// The track scene's road scene names: s, t1, t2

	private static MapInfomation instance;

	public static MapInfomation getInstance()
	{
		return instance;
	}

	void Awake()
	{
		instance = this;
	}

	// Number, from 1, of the loaded road when its best run was driven with that car, else 0
	public int GetRoadIndex(string carName)
	{
		string road = Application.loadedLevelName;
		int index = null != roads ? roads.IndexOf(road) : -1;
		// No recorded best car reads as "", which matches no car, so it gives 0. With roads s, t1,
		// t2, a matching best run on t2 gives 3.
		if (index < 0 || PlayerPrefs.GetString("bestcar_" + road) != carName)
		{
			return 0;
		}
		return index + 1;
	}
}
