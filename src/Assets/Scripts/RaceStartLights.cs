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
		if(GameManager.눂() != GameManager.eq.뉒)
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
			if(GameManager.뉒().뉳() != GameManager.er.뉒)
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
