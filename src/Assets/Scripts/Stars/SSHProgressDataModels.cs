/*
 * Serializable data shapes for the cloud save, per-season level progress and popularity or reward
 * data. Season progress has two forms. SSHSeason keeps dictionaries keyed by level index, and
 * SSHRawSeason holds the same data as lists: a NestedList of star flags per level, and "id;value"
 * strings for cleared flags and attempt counts. Each form has a constructor that takes the other,
 * which converts between them. TotalStars is counted from the star flags when the raw form is
 * built, and it is copied as it stands when the raw form is read back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Declares no fields or methods of its own; it only groups the nested serializable types.
/// </summary>
public class SSHProgressDataModels : MonoBehaviour
{
	#region CLOUD SAVE GAME MODEL

	/// <summary>
	/// Root of the cloud save, built on PlayfabSavegameModel, with the player's settings held in
	/// the nested SSHOptions.
	/// </summary>
	[Serializable]
	public class SSHSaveData : PlayfabDataModelBase.PlayfabSavegameModel
	{
		public List<int> Unlock;
		public SSHOptions Options;
		public List<string> Teams;
		public string Nation;
		public int Character;
		public string PlayerName;
		public int FtueLandmark;
		public int EnergyTutorialShown;
		public List<int> MapVideoRewardsUnlocked;
		public List<int> MapVideoRewardsViewed;

		[Serializable]
		public class SSHOptions
		{
			public float FXVolume;
			public float MusicVolume;
			public string Language;
		}
	}

	#endregion


	#region INTERNAL MODELS

	/// <summary>
	/// In-memory season progress keyed by level index; each LevelStars entry holds one flag per
	/// star.
	/// </summary>
	[Serializable]
	public class SSHSeason
	{
		public int Season;
		public Dictionary<int, bool[]> LevelStars;
		public Dictionary<int, bool> Cleared;
		public Dictionary<int, int> Attempts;
		public int TotalStars;

		/// <summary>
		/// Builds an empty season in which every level has three unset stars, is not cleared and
		/// has zero attempts. For example, with 10 levels per season the keys run from 0 to 9 in
		/// all three dictionaries.
		/// </summary>
		public SSHSeason(int season)
		{
			Season = season;
			LevelStars = new Dictionary<int, bool[]>();
			Cleared = new Dictionary<int, bool>();
			Attempts = new Dictionary<int, int>();
			for (int i = 0; i < SSHeroValues.LEVELS_PER_SEASON; i++) {
                LevelStars[i] = new bool[3];
                Cleared[i] = false;
                Attempts[i] = 0;
			}
			TotalStars = 0;
		}

		/// <summary>
		/// TotalStars is copied from the raw data and not recounted from LevelStars, so it holds
		/// whatever value was stored.
		/// </summary>
		public SSHSeason(SSHRawSeason rawData)
		{
			Season = rawData.Season;
			SetStarsData(rawData.LevelStars);
			SetClearedData(rawData.Cleared);
			SetAttemptsData(rawData.Attempts);
			TotalStars = rawData.TotalStars;
		}

		/// <summary>
		/// The level key is the position in the list, not a value read from the data, so list order
		/// alone decides which level each star array belongs to. Each array's length equals the
		/// number of flags stored for that level.
		/// </summary>
		void SetStarsData(List<NestedList> data)
		{
			LevelStars = new Dictionary<int, bool[]>();
			for (int i = 0; i < data.Count; i++) {
				LevelStars[i] = data[i].Values.ToArray();
			}
		}

		/// <summary>
		/// Each entry is "id;value". For example, "4;True" sets Cleared[4] = true. A non-numeric
		/// id, a value other than true or false, or a missing ';' throws. A repeated id keeps the
		/// last entry.
		/// </summary>
		void SetClearedData(List<string> data)
		{
			Cleared = new Dictionary<int, bool>();
			for (int i = 0; i < data.Count; i++) {
				int id = int.Parse(data[i].Split(';')[0]);
				bool value = Boolean.Parse(data[i].Split(';')[1]);
				Cleared[id] = value;
			}
		}

		/// <summary>
		/// Uses the same "id;value" format; "2;5" sets Attempts[2] = 5.
		/// </summary>
		void SetAttemptsData(List<string> data)
		{
			Attempts = new Dictionary<int, int>();
			for (int i = 0; i < data.Count; i++) {
				int id = int.Parse(data[i].Split(';')[0]);
				int value = int.Parse(data[i].Split(';')[1]);
				Attempts[id] = value;
			}
		}
	}

	/// <summary>
	/// List-based form of SSHSeason.
	/// </summary>
	[Serializable]
	public class SSHRawSeason
	{
		public int Season;
		public List<NestedList> LevelStars;
		public List<string> Cleared;
		public List<string> Attempts;
		public int TotalStars;

		/// <summary>
		/// TotalStars is not copied from the season. GetStarsAsAList adds to it as it runs,
		/// starting from the field's default of zero.
		/// </summary>
		public SSHRawSeason(SSHSeason season)
		{
			Season = season.Season;
			LevelStars = GetStarsAsAList(season.LevelStars);
			Cleared = GetClearedAsAList(season.Cleared);
			Attempts = GetAttemptsAsAList(season.Attempts);
		}

		/// <summary>
		/// Copies exactly three flags per level, so any array shorter than three throws; the star
		/// count, however, covers every element. SetStarsData turns list position back into the
		/// level key, so the enumeration order here decides which level each triple maps back to.
		/// For example, {0:[T,T,F], 1:[T,F,F]} produces two entries and TotalStars = 3.
		/// </summary>
		List<NestedList> GetStarsAsAList(Dictionary<int, bool[]> stars)
		{
			List<NestedList> listRaw = new List<NestedList>();
			
			foreach (var kv in stars) {
				NestedList nestedList = new NestedList();
				nestedList.Values.Add(kv.Value[0]);
				nestedList.Values.Add(kv.Value[1]);
				nestedList.Values.Add(kv.Value[2]);

				listRaw.Add(nestedList);
				
				foreach (var item in kv.Value)
				{
					if(item)
						TotalStars += 1;
				}
			}

			return listRaw;
		}

		/// <summary>
		/// bool.ToString gives "True" or "False", which Boolean.Parse in SetClearedData reads back;
		/// (4, true) becomes "4;True".
		/// </summary>
		List<string> GetClearedAsAList(Dictionary<int, bool> cleared)
		{
			List<string> listRaw = new List<string>();

			foreach (var kv in cleared) {
				listRaw.Add(kv.Key.ToString() + ";" + kv.Value.ToString());
			}

			return listRaw;
		}

		/// <summary>
		/// Uses the same format as Cleared; (2, 5) becomes "2;5", which SetAttemptsData splits back
		/// into key and count.
		/// </summary>
		List<string> GetAttemptsAsAList(Dictionary<int, int> attempts)
		{
			List<string> listRaw = new List<string>();

			foreach (var kv in attempts) {
				listRaw.Add(kv.Key.ToString() + ";" + kv.Value.ToString());
			}

			return listRaw;
		}
	}

    /// <summary>
    /// Holds one level's star flags; a new instance starts with an empty list.
    /// </summary>
    [Serializable]
    public class NestedList
    {
        public List<bool> Values;
        public NestedList()
        {
            Values = new List<bool>();
        }
    }

    #endregion

    /// <summary>
    /// Groups the raw seasons with the overall star total and a last-cleared-level value.
    /// </summary>
    [Serializable]
	public class SSHRawSeasons
	{
		public List<SSHRawSeason> RawSeasons;
		public int TotalStars;
		public int LastClearedLevel;
	}

	[Serializable]
	public class SSHPopularity
	{
		public float CurrentPopularityValue;
		public float MaxPopularityReached;
	}

	[Serializable]
	public class SSHPopularityInitialInfo : PlayfabDataModelBase.PlayfabModel
	{
		public float CyclesWithoutPlaying;
		public float TotalPenalty;
		public bool NeedObjectsConsumption;
		public SSHCurrentPopularity CurrentPopularityReward;
	}

	[Serializable]
	public class SSHCurrentPopularity : PlayfabDataModelBase.PlayfabModel
	{
		public int TotalCurrencyEarn;
		public int BaseCurrencyEarn;
		public int NoPlayingPenalty;
		public int NoTrainingPenalty;
		public bool NoPlayingPenaltyApplied;
		public bool NoTrainingPenaltyApplied;
		public float TotalItemsMultiplier;
	}

	[Serializable]
	public class SSHNextPopularity : PlayfabDataModelBase.PlayfabModel
	{
		public float TotalCurrencyEarn;
		public float NoPlayingPenalty;
		public float NoTrainingPenalty;
		public float CurrentPopularityValue;
		public float NextPopularityValue;
		public bool NoPlayingPenaltyApplied;
		public bool NoTrainingPenaltyApplied;
	}

	[Serializable]
	public class SSHNextPopularityCollectTime : PlayfabDataModelBase.PlayfabModel
	{
		public float RemainingCollectTimeInSeconds;
	}

	[Serializable]
	public class SSHPopularityRanges : PlayfabDataModelBase.PlayfabModel
	{
		public List<SSHPopularityRange> Ranges;
	}

	[Serializable]
	public class SSHPopularityRange : PlayfabDataModelBase.PlayfabModel
	{
		public int MinPopularityRange;
		public int CurrencyEarnBonus;
	}

	[Serializable]
	public class SSHPopularityRangesBonus : PlayfabDataModelBase.PlayfabModel
	{
		public List<SSHPopularityRangeBonus> BonusList;
	}

	[Serializable]
	public class SSHPopularityRangesRewards : PlayfabDataModelBase.PlayfabModel
	{
		public List<SSHPopularityRangeReward> Rewards;
		public List<string> ClaimedRewards;
	}

	[Serializable]
	public class SSHPopularityRangeReward : PlayfabDataModelBase.PlayfabModel
	{
		public string RewardId;
		public int MinPopularity;
	}

	[Serializable]
	public class SSHPopularityRangeBonus : PlayfabDataModelBase.PlayfabModel
	{
		public int CycleWithoutMatch;
		public int CycleWithoutTraining;
		public int LevelCompleted;
		public int LevelCompleted3Stars;
		public int TrainingLevelCompleted;
		public int TrainingLevelCompleted3Stars;
		public int SeasonCompleted;
		public int AllStars;
		public int Star1;
		public int Star2;
		public int Star3;
	}

	[Serializable]
	public class SSHConsumeItemsResult : PlayfabDataModelBase.PlayfabModel
	{
		public bool AllConsumed;
	}
}
