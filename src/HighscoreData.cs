namespace SunsetBiker.Server.Data
{
	/// <summary>
	/// One highscore of a level as the server lists it.
	/// </summary>
	public class HighscoreData
	{
		public string levelId;
		public string bike;
		public string drivername;
		public string highscorename;
		public string publicUniqueId;
		public string steps;
		public int time;			// In thousandths of a second
		public int stuntScore;

		/// <summary>
		/// The time in seconds, e.g. 12346 gives 12.346.
		/// </summary>
		public float GetTimeAsFloat()
		{
			return time / 1000f;
		}
	}
}
