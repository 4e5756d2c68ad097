/*
 * Runs a minimap that keeps one marker per tracked car in the blimps dictionary, scaling each
 * car's world x and z to the map widget's size. Start loads the road texture and size, subscribes
 * to game events and adds markers for ghost cars. AddOpponentBlimp adds the multiplayer opponent
 * when an event fires during a race.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MapView : MonoBehaviour
{
	public UIWidget blimp;
	float mapWidth;
	float mapHeight;
	UIWidget widget;
	Dictionary<GameObject, Transform> blimps;
	Transform pivot;

	// Use this for initialization
	void Start()
	{
		GetComponent<UITexture>().mainTexture = RoadDefinition.instance.road8Texture;
		mapWidth = RoadDefinition.instance.mapWidth;
		mapHeight = RoadDefinition.instance.mapHeight;
		widget = GetComponent<UIWidget>();

		blimps = new Dictionary<GameObject, Transform>();
		pivot = transform.parent;
		GameManager.getInstance().gameEvent += AddOpponentBlimp;
		widget.enabled = false;

		StartCoroutine(AddGhostBlimps());
	}

	/// <summary>
	/// Nothing is yielded before the end, so this runs to completion inside the StartCoroutine
	/// call. Road index 0 gets no ghost markers.
	/// </summary>
	IEnumerator AddGhostBlimps()
	{
		if(0 == Registry.roadIndex)
		{
			yield break;
		}

		foreach(RoarCar c in GameManager.getInstance().GetCars())
		{
			if(!c.isGhost) continue;

			CarRecordPlayer recordPlayer = c.GetComponent<CarRecordPlayer>();

			if(recordPlayer == null)
				continue;
			// This test reads only Registry values, so it accepts or rejects every ghost car
			// alike.
			if(MapInfomation.getInstance().GetRoadIndex(Registry.carName) != Registry.roadIndex)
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
			// With mapWidth 1000 and a 512-wide widget, for example, world x 250 maps to marker x
			// 128.
			float targetZ = (originZ / mapHeight) * widget.height;

			// For the current player's car, the map is then moved by the negative offset so that
			// car's marker stays at the pivot. The pivot also turns by the car's yaw, so the map
			// rotates with its heading.
			blimpTransform.localPosition = new Vector3(targetX, targetZ, 0);

			// map moving
			if(obj == GameManager.getInstance().currentPlayer.gameObject)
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
		GameObject inst = Instantiate(blimp.gameObject) as GameObject;
		// Reparenting keeps the world scale, so the template's local scale is copied back. A depth
		// one below the template draws the clone beneath it.
		inst.transform.parent = blimp.transform.parent;
		inst.transform.localScale = blimp.transform.localScale;

		UIWidget blimpWidget = inst.GetComponent<UIWidget>();
		blimpWidget.color = Color.red;
		blimpWidget.depth = blimp.depth - 1;

		return inst;
	}

	void AddOpponentBlimp()
	{
		if(GameManager.GetGameMode() != GameManager.EnGameModeType.Multiplayer)
			return;

		if(GameManager.getInstance().GetCurrentState() != GameManager.EState.InRace)
			return;

		if(NetworkUtils.GetOpponent() == null)
			return;

		if(null == NetworkUtils.GetOpponent().GetCar())
			return;

		GameObject mapBlimp = MakeBlimp();
		// Dictionary.Add throws if this car already has a marker, so only one qualifying event per
		// opponent car can be handled.
		blimps.Add(NetworkUtils.GetOpponent().GetCar().gameObject, mapBlimp.transform);
	}
}
