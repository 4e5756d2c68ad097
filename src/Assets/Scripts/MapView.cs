using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MapView : MonoBehaviour
{
	public UIWidget ann;
	float mapWidth;
	float mapHeight;
	UIWidget widget;
	Dictionary<GameObject, Transform> blimps;
	Transform pivot;

	// Use this for initialization
	void Start()
	{
		GetComponent<UITexture>().mainTexture = RoadDefinition.뉒().arf;
		mapWidth = RoadDefinition.뉒().arg;
		mapHeight = RoadDefinition.뉒().arh;
		widget = GetComponent<UIWidget>();

		blimps = new Dictionary<GameObject, Transform>();
		pivot = transform.parent;
		GameManager.뉒().acs += AddOpponentBlimp;
		widget.enabled = false;

		StartCoroutine(AddGhostBlimps());
	}

	IEnumerator AddGhostBlimps()
	{
		if(0 == Registry.뉜())
		{
			yield break;
		}

		foreach(RoarCar c in GameManager.뉒().눪())
		{
			if(!c.is고스트) continue;

			CarRecordPlayer recordPlayer = c.GetComponent<CarRecordPlayer>();

			if(recordPlayer == null)
				continue;
			if(MapInfomation.뉒().눂(Registry.뉩()) != Registry.뉜())
				continue;

			GameObject mapBlimp = MakeBlimp();

			// add to blimp memento
			blimps.Add(c.gameObject, mapBlimp.transform);
		}
	}

	// Update is called once per frame
	void Update()
	{
		// Calculate blimps position
		foreach(KeyValuePair<GameObject, Transform> item in blimps)
		{
			GameObject obj = item.Key;
			Transform blimpTransform = item.Value;

			// origin is world zero position transform(x, z)
			float originX = obj.transform.position.x;
			float originZ = obj.transform.position.z;

			// convert position
			float targetX = (originX / mapWidth) * widget.width;
			float targetZ = (originZ / mapHeight) * widget.height;

			blimpTransform.localPosition = new Vector3(targetX, targetZ, 0);

			// map moving
			if(obj == GameManager.뉒().aco.gameObject)
			{
				// get map offset
				transform.localPosition = new Vector3(-targetX, -targetZ, 0);

				// get map rotate
				pivot.localEulerAngles = new Vector3(0, 0, obj.transform.eulerAngles.y);
			}
		}
	}

	GameObject MakeBlimp()
	{
		// make blimp
		GameObject inst = Instantiate(ann.gameObject) as GameObject;
		inst.transform.parent = ann.transform.parent;
		inst.transform.localScale = ann.transform.localScale;

		UIWidget blimpWidget = inst.GetComponent<UIWidget>();
		blimpWidget.color = Color.red;
		blimpWidget.depth = ann.depth - 1;

		return inst;
	}

	void AddOpponentBlimp()
	{
		if(GameManager.눂() != GameManager.eq.뉧)
			return;

		if(GameManager.뉒().뉳() != GameManager.er.눂)
			return;

		if(NetworkUtils.눳() == null)
			return;

		if(null == NetworkUtils.눳().눳())
			return;

		GameObject mapBlimp = MakeBlimp();
		blimps.Add(NetworkUtils.눳().눳().gameObject, mapBlimp.transform);
	}
}
