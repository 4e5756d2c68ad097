/*
 * Holds per-road scene data set in the Inspector, such as waypoints, checkpoint objects, unit
 * parents and score values. The road is exposed through a static instance assigned in Awake, and a
 * static helper finds the list point nearest a position within a range.
 */
using UnityEngine;
using System.Collections.Generic;

public class RoadDefinition : MonoBehaviour
{
	private static RoadDefinition _instance;

	public static RoadDefinition instance
	{
		get { return _instance; }
		private set { _instance = value; }
	}
	
	public string roadName;
	public List<Vector3> waypoints;
	public GameObject mySkyLaberi;
	public GameObject mySkyLoft;
	public GameObject mySkyIstanbul;
	public GameObject mySkyFirat;
	public List<TimeCheck> roadRecord;
	public List<float> maxDistances;
	public Transform centerUnits;
	public Transform rideUnits;
	public Transform highwayTraffic;
	public Transform obstacleUnits;
	public Texture road8Texture;
	public GameObject finishLine, firstCheckpoint, secondCheckpoint;
	public List<Transform> hintPoints;
	public float mapWidth, mapHeight;

	#region Variables
	public float scoreMultiplier = 30.0f;
	public float powerUpLinearMovement = 300.0f;
	public float powerUpVerticalMovement = 300.0f;
	
	[Header("Score and Money")]
	public float engelYerdisi = 500;
	public float tekTaksi = 60;
	public float ciftTaksi = 1000;
	public float yanlisSolama = 50;
	public float yanlisSolamaMrj = 1000;
	public float aracPasSal = 500;
	public float aracPasMavi = 1800;
	public float aracPasK1 = 1000;
	public float aracPasKirmizi = 3000;
	#endregion
	
	#region Unity-Methods
	void Awake ()
	{
		// Each Awake overwrites the instance, so with more than one RoadDefinition the last to
		// wake wins. Nothing here clears the instance when this object is destroyed.
		instance = this;
	}
	
	// Use this for initialization
	void Start ()
	{
	}
	#endregion

	/// <summary>
	/// Compares squared distances, starting from range squared, so only points within range count.
	/// Returns -1 for a null or empty list or when no point is close enough, and &lt;= lets a later
	/// point at equal distance replace an earlier one. Example: with points (0,0,0) and (3,0,0),
	/// position (2,0,0) and range 2, the limit is 4. The first point is taken at distance 4, then
	/// the second at distance 1 replaces it, so the result is 1.
	/// </summary>
	public static int GetNearestVectorIndex(List<Vector3> list, Vector3 position, float range)
	{
		int index = -1;
		float nearest = range * range;
		for (int i = 0; null != list && i < list.Count; ++i)
		{
			float distance = (list[i] - position).sqrMagnitude;
			if (distance <= nearest)
			{
				nearest = distance;
				index = i;
			}
		}
		return index;
	}
}
