using UnityEngine;


/// <summary>
/// Asset for a destroy-obstacles mission. An ObstacleKind of Any means any kind counts.
/// </summary>
public class MissionDestroyObstaclesData : MissionData 
{
	[SerializeField]
	int _total = 0;

	[SerializeField]
	Destructable.Kind _obstacleKind = Destructable.Kind.Any;


	public int Total
	{
		get { return _total; }
	}

	public override IMission CreateMission()
	{
		return new MissionDestroyObstacles(this);
	}

	public override string Text
	{
		get { return string.Format(TextFormat, _total); }
	}

	public Destructable.Kind ObstacleKind
	{
		get 
		{
			return _obstacleKind;
		}
	}
}
