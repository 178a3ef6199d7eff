/*
 * Two Unity ScriptableObject caches keyed by level id. The first keeps global highscores; adding a
 * recording overwrites the first entry for that level or appends a new one. The second holds
 * recording steps objects, and adding one first drops an earlier object with the same id. Init
 * creates that list if it is null; the other methods use the list without checking it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Only here to make sure that some data is loaded.
/// </summary>
public class PlayerDataInitialDataCache : ScriptableObject {

	public List<SunsetBiker.Server.Data.HighscoreData> GlobalHighscores;

	public PlayerDataInitialDataCache()
	{
		GlobalHighscores = new List<SunsetBiker.Server.Data.HighscoreData>();
	}

	public SunsetBiker.Server.Data.HighscoreData GetGlobalHighscoreForLevel( string levelId )
	{
		return getHighscoreForLevel( levelId, GlobalHighscores );
	}

	protected SunsetBiker.Server.Data.HighscoreData getHighscoreForLevel( string levelId, List<SunsetBiker.Server.Data.HighscoreData> highscores )
	{
		SunsetBiker.Server.Data.HighscoreData result = null;

		// A null list or no match both give null.
		if( highscores != null )
		{
			for( int i = 0; i < highscores.Count; i++ )
			{
				// The first match wins. string.Compare here is case-sensitive and returns 0 only
				// for equal strings.
				if( string.Compare( highscores[ i ].levelId, levelId ) == 0 )
				{
					result = highscores[ i ];

					break;
				}
			}
		}

		return result;
	}

	public void AddGlobalHighscoreDataFromRecording( string clientPlayerName, PlayerData.Recording recording )
	{
		addHighscoreDataFromRecording( clientPlayerName, recording, GlobalHighscores );
	}

	protected void addHighscoreDataFromRecording( string clientPlayerName, PlayerData.Recording recording, List<SunsetBiker.Server.Data.HighscoreData> highscores )
	{
		// Finding an existing entry means updating it in place.
		SunsetBiker.Server.Data.HighscoreData highscore = getHighscoreForLevel( recording.id, highscores );

		if( highscore == null )
		{
			highscore = new SunsetBiker.Server.Data.HighscoreData();
			highscores.Add( highscore );
		}

		highscore.bike = recording.bikeNr.ToString();
		highscore.drivername = clientPlayerName;
		highscore.highscorename = recording.playerName;
		highscore.levelId = recording.id;
		highscore.publicUniqueId = string.Empty;
		// Steps are cleared, so any steps from an earlier recording do not stay attached to the
		// new time.
		highscore.steps = null;
		// This scales by 1000 and rounds. For example, 12.3456 becomes 12345.6, which rounds to
		// 12346.
		highscore.time = Mathf.RoundToInt( recording.GetTimeAsFloat1000th() * 1000f );
	}
}

/// <summary>
/// Contains stuff related to, well, recordings. (:
/// </summary>
public class PlayerDataRecordings : ScriptableObject {

	public List<PlayerData.RecordingSteps> recordingStepsObjects;

	public PlayerDataRecordings()
	{
	}

	public void Init()
	{
		if( recordingStepsObjects == null )
		{
			recordingStepsObjects = new List<PlayerData.RecordingSteps>();
		}
	}

	public void AddRecordingsObject( PlayerData.RecordingSteps recordingStepsObject )
	{
		// Removing first means the new object replaces an earlier one with the same id.
		RemoveRecordingsObject( recordingStepsObject.id );
		recordingStepsObjects.Add( recordingStepsObject );
	}

	/// <summary>
	/// Removes the first occurrence of the specified level id
	/// </summary>
	/// <param name="id">The level's id</param>
	public void RemoveRecordingsObject(string id)
	{
		PlayerData.RecordingSteps recordings = GetRecordingsObject(id);
		
		if(recordings != null)
		{
			recordingStepsObjects.Remove(recordings);
		}
	}

	public PlayerData.RecordingSteps GetRecordingsObject( string id )
	{
		foreach( PlayerData.RecordingSteps recordingSteps in recordingStepsObjects )
		{
			// String == compares values, and the first equal id is returned.
			if( recordingSteps.id == id )
			{
				return recordingSteps;
			}
		}

		return null;
	}

	public void Clear()
	{
		recordingStepsObjects.Clear();
	}
}
