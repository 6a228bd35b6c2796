/*
 * Asset for a collect-power-ups mission: the pickup target and an optional specific power-up.
 */
using UnityEngine;

public class MissionCollectPowerUpsData : MissionData 
{
	/// <summary>
	/// Null means any power-up counts toward the mission.
	/// </summary>
	[SerializeField]
	PowerUp _powerUp = null;

	[SerializeField]
	int _total = 0;

	public int Total
	{
		get { return _total; }
	}

	public PowerUp PowerUp
	{
		get 
		{
			return _powerUp;
		}
	}

	public override IMission CreateMission()
	{
		return new MissionCollectPowerUps(this);
	}

	public override string Text
	{
		get { return string.Format(TextFormat, _total); }
	}
}
