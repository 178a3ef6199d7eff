using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The player's data: gas tank size, recordings, regions and levels.
/// </summary>
public class PlayerData
{
	public int gasMaxAmount;

	/// <summary>
	/// A ride recorded on a level.
	/// </summary>
	public class Recording
	{
		public string id;			// The level's id
		public int bikeNr;
		public string playerName;
		public float time;			// In seconds

		/// <summary>
		/// The time in seconds rounded to thousandths, e.g. 12.3456 gives 12.346.
		/// </summary>
		public float GetTimeAsFloat1000th()
		{
			return Mathf.Round(time * 1000f) / 1000f;
		}
	}

	/// <summary>
	/// The recorded steps of a ride on a level.
	/// </summary>
	public class RecordingSteps
	{
		public string id;			// The level's id
	}

	public class PlayerRegion
	{
		public int nr;				// 1-based
		public bool locked;
		public List<PlayerLevel> levels = new List<PlayerLevel>();
	}

	public class PlayerLevel
	{
		public enum LevelType
		{
			SINGLEPLAYER,
			MULTIPLAYER
		}

		public LevelType type;
		public bool locked;
		public int stars;
	}
}
