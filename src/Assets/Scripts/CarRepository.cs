/*
 * Keeps a scene-wide registry of car prefabs for normal, ghost and networked cars, and creates
 * instances by name or index. Awake stores the single instance and builds one name-to-prefab
 * dictionary per list. The create methods look up a prefab, instantiate it, restore the prefab's
 * name on the clone, and return its component. They return null when the name or index is not
 * found.
 */
using UnityEngine;
using System.Collections.Generic;


public class CarRepository : MonoBehaviour
{
    public List<GameObject> carList;
    public List<GameObject> carGhostList;
    public List<GameObject> netCarList;
    private Dictionary<string, GameObject> carDict;
    private Dictionary<string, GameObject> carGhostDict;
    private Dictionary<string, GameObject> netCarDict;

    /// <summary>
    /// Holds the most recently awoken instance. It is null until some CarRepository's Awake has
    /// run.
    /// </summary>
    static CarRepository instance;
    public static CarRepository getInstance()
    {
        return instance;
    }

    void Awake()
    {
        instance = this;
        carDict = new Dictionary<string, GameObject>();
        // Dictionary.Add throws on a duplicate key, so two prefabs with the same name in one list
        // stop Awake partway through.
        foreach (GameObject car in carList )
        {
            carDict.Add(car.name, car);
        }

        carGhostDict = new Dictionary<string, GameObject>();
        foreach (GameObject car in carGhostList)
        {
            carGhostDict.Add(car.name, car);
        }

        netCarDict = new Dictionary<string, GameObject>();
        foreach (GameObject car in netCarList)
        {
            netCarDict.Add(car.name, car);
        }
    }

    // Use this for initialization
    void Start()
    {
        
    }

    public RoarCar CreateCarByName(string name)
    {
        if (carDict.ContainsKey(name))
        {
            GameObject car = Instantiate(carDict[name]) as GameObject;
            if (null != car)
            {
                // Unity names clones with a "(Clone)" suffix; restoring the prefab name lets
                // callers match the car by the name they asked for.
                car.name = carDict[name].name;
                // Returns null if the prefab has no RoarCar component.
                return car.GetComponent<RoarCar>();
            }
        }

        return null;
    }

    public RoarCar CreateCarByIndex(int index)
    {
        // Indexes follow the order of carList as assigned on the component.
        if (index >= 0 && index < carList.Count)
        {
            GameObject car = Instantiate(carList[index]) as GameObject;
            if (null != car)
            {
                car.name = carList[index].name;
                return car.GetComponent<RoarCar>();
            }
        }

        return null;
    }

    public RoarCar CreateGhostCarByName(string name)
    {
        // The suffix is added here, so callers pass the plain car name. For example, "X" looks up
        // "X_ghost".
        name = name + "_ghost";
        if (carGhostDict.ContainsKey(name))
        {
            GameObject car = Instantiate(carGhostDict[name]) as GameObject;
            if (null != car)
            {
                car.name = carGhostDict[name].name;
                return car.GetComponent<RoarCar>();
            }
        }

        return null;
    }

    public NetEntity CreateNetCarByName(string name)
    {
        // Likewise, "X" looks up "X_net", and the NetEntity component is returned.
        name = name + "_net";
        if (netCarDict.ContainsKey(name))
        {
            GameObject car = Instantiate(netCarDict[name]) as GameObject;
            if (null != car)
            {
                car.name = netCarDict[name].name;
                return car.GetComponent<NetEntity>();
            }
        }

        return null;
    }
}
