/*
 * Sells and applies car upgrade packs, which are matched purely by their GameObject names. For
 * each car and upgrade type it keeps the highest bought level in PlayerPrefs under
 * "upgrade_<car>_<type>". A purchase takes the lowest level above that stored one, is paid from
 * Registry.money, is applied to the given car and then recorded. A newly created car gets every
 * recorded level applied again. A missing pack or car, or too little money, leaves both money and
 * PlayerPrefs untouched.
 */
using UnityEngine;
using System.Collections.Generic;

public class UpgradeManager : MonoBehaviour
{
	public enum EnUpgradeType
	{
		Speed,
		Handling,
		Braking
	}

	public List<CarUpgradePack> upgradePacks;	// Each pack's GameObject is named <car>_<type>_<level>, level from 1

	private static UpgradeManager instance;

	public static UpgradeManager Instance()
	{
		return instance;
	}

	void Awake()
	{
		instance = this;
	}

	// The lowest level of that type not yet bought, false when none is left
	public bool GetNextUpgradeType(string car, EnUpgradeType type, ref string name)
	{
		string prefix = car + "_" + type + "_";
		int bought = GetBoughtLevel(car + "_" + type);
		int next = int.MaxValue;
		foreach (CarUpgradePack pack in upgradePacks)
		{
			int level;
			// With bought = 1 and packs at levels 1, 2 and 3, level 2 is chosen. A name whose
			// suffix after the prefix is not a number is skipped.
			if (null != pack && pack.name.StartsWith(prefix) && int.TryParse(pack.name.Substring(prefix.Length), out level) && level > bought && level < next)
			{
				next = level;
			}
		}
		if (next == int.MaxValue)
		{
			return false;
		}
		name = prefix + next;
		return true;
	}

	public int GetUpgradePrice(string name)
	{
		CarUpgradePack pack = FindPack(name);
		return null != pack ? pack.price : 0;
	}

	public bool UpgradeByType(string name, RoarCar car)
	{
		CarUpgradePack pack = FindPack(name);
		int split = null != name ? name.LastIndexOf('_') : -1;
		int level;
		// The level is the text after the last '_', so "Car_Speed_2" stores 2 under
		// "upgrade_Car_Speed".
		if (null == pack || null == car || split < 0 || !int.TryParse(name.Substring(split + 1), out level) || Registry.money < pack.price)
		{
			return false;
		}
		Registry.money = Registry.money - pack.price;
		pack.ApplyUpgrade(car);
		PlayerPrefs.SetInt("upgrade_" + name.Substring(0, split), level);
		return true;
	}

	// Applies, in level order, every pack bought so far for the car's name
	public void ApplyBoughtUpgrades(RoarCar car)
	{
		if (null == car)
		{
			return;
		}
		foreach (EnUpgradeType type in System.Enum.GetValues(typeof(EnUpgradeType)))
		{
			int bought = GetBoughtLevel(car.name + "_" + type);
			// A level with no matching pack is skipped and does not end the loop.
			for (int level = 1; level <= bought; ++level)
			{
				CarUpgradePack pack = FindPack(car.name + "_" + type + "_" + level);
				if (null != pack)
				{
					pack.ApplyUpgrade(car);
				}
			}
		}
	}

	private int GetBoughtLevel(string carAndType)
	{
		// The default 0 means nothing has been bought, which is why levels start at 1.
		return PlayerPrefs.GetInt("upgrade_" + carAndType, 0);
	}

	private CarUpgradePack FindPack(string name)
	{
		foreach (CarUpgradePack pack in upgradePacks)
		{
			if (null != pack && pack.name == name)
			{
				return pack;
			}
		}
		return null;
	}
}
