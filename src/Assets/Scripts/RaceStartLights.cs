using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RaceStartLights : MonoBehaviour
{
	public GameObject aoo;
	public GameObject 눂;

	// Use this for initialization
	void Start()
	{
		if(GameManager.GetGameMode() != GameManager.EnGameModeType.MainMenu)
		{
			aoo.SetActive(true);
			눂.SetActive(false);
			StartCoroutine(WaitForStart());
		}
		else
		{
			aoo.SetActive(false);
			눂.SetActive(false);
		}
	}

	IEnumerator WaitForStart()
	{
		while(true)
		{
			if(GameManager.getInstance().GetCurrentState() != GameManager.EState.waitingStart)
			{
				// go emit
				aoo.SetActive(false);
				눂.SetActive(true);

				yield return new WaitForSeconds(3f);
				aoo.SetActive(false);
				눂.SetActive(false);
				yield break;
			}
			yield return null;
		}
	}
}
