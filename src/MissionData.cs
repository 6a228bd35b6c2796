/*
 * Base ScriptableObject for mission assets. Each subclass supplies CreateMission, which builds its
 * runtime IMission, and Text. Display strings are localized from the serialized format keys on
 * each read, and two inspector booleans are turned into ResetConditions flags.
 */
using UnityEngine;
using System;

public abstract class MissionData : ScriptableObject 
{
	#region ResetConditions

	[Serializable]
	public class ResetConditionsWrapper
	{
		[SerializeField]
		bool RunStart = false;

		[SerializeField]
		bool CollectCoin = false;
		
		/// <summary>
		/// Starts from None and ORs in each set flag. With the values below, RunStart only gives 1
		/// | 2 = 3 and both set gives 7.
		/// </summary>
		public static implicit operator ResetConditions(ResetConditionsWrapper wrapper) 
		{
			ResetConditions conditions = ResetConditions.None;
			if (wrapper.RunStart)
			{
				conditions |= ResetConditions.RunStart;
			}
			
			if (wrapper.CollectCoin)
			{
				conditions |= ResetConditions.CollectCoin;
			}

			return conditions;

		}
	}
	
	/// <summary>
	/// Values are distinct bits, so several conditions can be combined with |.
	/// </summary>
	[FlagsAttribute]
	public enum ResetConditions
	{
		None = 1,
		RunStart = 2,
		CollectCoin = 4
	}


	#endregion

	[SerializeField]
	string _textFormat = "Do something {0} times";
	
	[SerializeField]
	string _progressTextFormat = "{0} left";

	[SerializeField]
	ResetConditionsWrapper _resetConditions;

	public abstract IMission CreateMission();

	public abstract string Text { get; }

	/// <summary>
	/// Localized on every read, so a language change shows up the next time Text or ProgressText is
	/// built.
	/// </summary>
	public string TextFormat
	{
		get { return Localization.Localize(_textFormat); }
	}

	public string ProgressTextFormat
	{
		get { return Localization.Localize(_progressTextFormat); }
	}

	/// <summary>
	/// Returns through the implicit wrapper-to-flags conversion above.
	/// </summary>
	public ResetConditions MissionResetConditions
	{
		get 
		{
			return _resetConditions; 
		}
	}

	protected MissionData()
	{
	}
}
