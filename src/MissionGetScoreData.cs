/*
 * Asset for a reach-a-score mission; Total is the float score target.
 */
using UnityEngine;

public class MissionGetScoreData : MissionData 
{
	[SerializeField]
	float _total = 0;
	
	public float Total
	{
		get { return _total; }
	}

	public override IMission CreateMission()
	{
		return new MissionGetScore(this);
	}

	public override string Text
	{
		// The target is truncated for display, e.g. 1500.7 shows as 1500.
		get { return string.Format(TextFormat, (int) _total); }
	}
}
