/*
 * Holds the scene's challenge list and a static current challenge, and the most recently awakened
 * manager becomes the static instance. Setting the challenge also stores its position in that
 * instance's list, or -1 when the instance, the list or the challenge is null, or when IndexOf
 * does not find it in the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChallengeManager : MonoBehaviour
{
	public List<Challenge> m_challengeList;

	private static ChallengeManager instance;
	private static Challenge curChallenge;	// Kept over the scene loads: the race reads what the garage set
	private static int curChallengeIndex = -1;

	public static ChallengeManager Instance()
	{
		return instance;
	}

	void Awake()
	{
		instance = this;
	}

	public static void SetCurChallenge(Challenge challenge)
	{
		curChallenge = challenge;
		curChallengeIndex = (null != instance && null != instance.m_challengeList && null != challenge) ? instance.m_challengeList.IndexOf(challenge) : -1;
	}

	public static Challenge GetCurChallenge()
	{
		return curChallenge;
	}

	public static int GetCurChallengeIndex()
	{
		return curChallengeIndex;
	}
}
