/*
 * Serializable record of one challenge's name, description, track, lap count and cash reward, with
 * getters for the first two.
 */
using System;

[Serializable]
public class Challenge
{
	public string m_szName;
	public string m_szDescription;
	public string m_szTrackName;
	public int m_nLapsNum;
	public int m_nCashReward;

	public string GetChallengeName()
	{
		return m_szName;
	}

	public string GetDescription()
	{
		return m_szDescription;
	}
}
