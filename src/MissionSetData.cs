/*
 * Serializable inspector data for one set of missions: the mission assets in order, plus two
 * integer settings exposed read-only.
 */
using System;
using System.Collections.Generic;
using UnityEngine;




[Serializable]
public class MissionSetData
{
	/// <summary>
	/// Null by default; MissionSet reads it directly, so it must be filled in the inspector.
	/// </summary>
	[SerializeField]
	List<MissionData> _missionsData = null;

	[SerializeField]
	int _multiplierReward = 0;

	[SerializeField]
	int _costToSkipMissions = 0;


	public List<MissionData> MissionsData
	{
		get 
		{
			return _missionsData;
		}
	}

	/// <summary>
	/// Exposes the serialized values as read-only; this class does not use them itself.
	/// </summary>
	public int MultiplierReward
	{
		get { return _multiplierReward; }
	}

	public int CostToSkipMissions
	{
		get { return _costToSkipMissions; }
	}
}
