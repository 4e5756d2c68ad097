/*
 * Shows one car at a time on the garage stand and lets the player step through CarRepository's car
 * list in either direction, wrapping at both ends. Cars are shown only when the game mode was
 * MainMenu at Awake. The first car shown is the one whose name matches Registry.carName, or else
 * the first in the list. Each newly shown car replaces and destroys the previous one, and is then
 * placed, frozen, stopped, given its bought upgrades and labelled with the player's name. The
 * class also holds a static flag for moving to level selection.
 */
using UnityEngine;

public class GarageManager : MonoBehaviour
{
	public CarGaragePosition garagePosition;	// Where the shown car stands

	private static GarageManager instance;
	private static bool moveToLevelSelection;
	private bool showCars;	// Only in the garage (MainMenu)
	private int carIndex = -1;
	private RoarCar car;

	public static GarageManager Instance()
	{
		return instance;
	}

	public static bool IsMoveToLevelSelection()
	{
		return moveToLevelSelection;
	}

	public static void SetMoveToLevelSelection(bool value)
	{
		moveToLevelSelection = value;
	}

	void Awake()
	{
		instance = this;
		showCars = GameManager.GetGameMode() == GameManager.EnGameModeType.MainMenu;	// Read before the garage GUI changes the mode
	}

	void Start()
	{
		ShowFirstCar();
	}

	public RoarCar GetCarInGarage()
	{
		ShowFirstCar();
		return car;
	}

	public void MoveForward()
	{
		// This relies on Unity's Object-to-bool conversion, which is false while no car is shown
		// (for example outside MainMenu), so the arrows then do nothing.
		if (GetCarInGarage())
		{
			ShowCar(carIndex + 1);
		}
	}

	public void MoveBackward()
	{
		if (GetCarInGarage())
		{
			ShowCar(carIndex - 1);
		}
	}

	private void ShowFirstCar()	// Made at first use, when the CarRepository is awake
	{
		if (!showCars || carIndex >= 0 || null == CarRepository.getInstance())
		{
			return;
		}
		int index = CarRepository.getInstance().carList.FindIndex(c => null != c && c.name == Registry.carName);
		ShowCar(index < 0 ? 0 : index);
	}

	private void ShowCar(int index)
	{
		CarRepository repository = CarRepository.getInstance();
		if (repository.carList.Count == 0)
		{
			return;
		}
		if (null != car)
		{
			Destroy(car.gameObject);
		}
		// The index wraps both ways: with 3 cars, -1 gives (-1 % 3 + 3) % 3 = 2, and 3 gives 0.
		carIndex = (index % repository.carList.Count + repository.carList.Count) % repository.carList.Count;
		car = repository.CreateCarByIndex(carIndex);
		if (null == car)
		{
			return;
		}
		if (null != garagePosition)
		{
			car.transform.position = garagePosition.transform.position;
			car.transform.rotation = garagePosition.transform.rotation;
		}
		car.Freeze();
		car.SetStopped(true);
		if (null != UpgradeManager.Instance())
		{
			UpgradeManager.Instance().ApplyBoughtUpgrades(car);
		}
		car.SetLabelText(Registry.playerName);
	}
}
