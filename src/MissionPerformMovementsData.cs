/*
 * Asset for a perform-movements mission: which movement counts and how many are needed.
 */
using UnityEngine;

public class MissionPerformMovementsData : MissionData 
{
	/// <summary>
	/// Defaults to Dodge. Unity stores enum fields by value, so reordering MovementType changes
	/// what existing assets select.
	/// </summary>
	[SerializeField]
	MovementType _movement = MovementType.Dodge;
	
	[SerializeField]
	int _total = 0;

	public int Total
	{
		get { return _total; }
	}

	public MovementType Movement
	{
		get 
		{
			return _movement;
		}
	}

	public override IMission CreateMission()
	{
		return new MissionPerformMovements(this);
	}

	public override string Text
	{
		get { return string.Format(TextFormat, _total); }
	}

	/// <summary>
	/// Dodge = 0, Jump = 1, Slide = 2 and Shoot = 3, from declaration order.
	/// </summary>
	public enum MovementType 
	{
		Dodge,
		Jump,
		Slide,
		Shoot
	}
}
