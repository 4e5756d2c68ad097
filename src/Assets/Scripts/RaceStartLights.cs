/*
 * Shows the race start lights. Outside the main menu the red light stays on until the game leaves
 * waitingStart; then green shows for three seconds and both turn off. In the main menu both stay
 * off.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RaceStartLights : MonoBehaviour
{
	public GameObject redLight;
	public GameObject greenLight;

	// Use this for initialization
	void Start()
	{
		if(GameManager.GetGameMode() != GameManager.EnGameModeType.MainMenu)
		{
			redLight.SetActive(true);
			greenLight.SetActive(false);
			StartCoroutine(WaitForStart());
		}
		else
		{
			redLight.SetActive(false);
			greenLight.SetActive(false);
		}
	}

	IEnumerator WaitForStart()
	{
		while(true)
		{
			if(GameManager.getInstance().GetCurrentState() != GameManager.EState.waitingStart)
			{
				// go emit
				redLight.SetActive(false);
				greenLight.SetActive(true);

				yield return new WaitForSeconds(3f);
				redLight.SetActive(false);
				greenLight.SetActive(false);
				yield break;
			}
			// Checks the state once per frame until it changes.
			yield return null;
		}
	}
}
