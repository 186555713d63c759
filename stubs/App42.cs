// Stand-in for the App42 SDK (com.shephertz.app42.paas.sdk.csharp) and its leaderboard server, in
// memory: scores are stored, and the best score of each user ranks them. Callbacks come at once.
using System;
using System.Collections.Generic;
using System.Linq;
using com.shephertz.app42.paas.sdk.csharp.game;

namespace com.shephertz.app42.paas.sdk.csharp
{
	public interface App42CallBack
	{
		void OnSuccess(object response);
		void OnException(Exception e);
	}

	public static class App42API
	{
		/// <summary>
		/// Both keys are ignored in this stub, which keeps no state; the real App42API.Initialize
		/// stores them for the services built afterwards.
		/// </summary>
		public static void Initialize(string apiKey, string secretKey) { }
		public static ScoreBoardService BuildScoreBoardService() => new ScoreBoardService();
	}

	public static class App42Log
	{
		public static void Console(string message) => System.Console.WriteLine(message);
	}
}

namespace com.shephertz.app42.paas.sdk.csharp.game
{
	public class Game
	{
		public string name;
		public List<Score> scores = new List<Score>();
		public string GetName() => name;
		public IList<Score> GetScoreList() => scores;

		public class Score
		{
			public string game, user, id;
			public double value;
			public int rank;
			public string GetUserName() => user;
			public double GetValue() => value;
			public string GetScoreId() => id;
			public int GetRank() => rank;
		}
	}

	public class ScoreBoardService
	{
		public static List<Game.Score> saved = new List<Game.Score>();

		public void SaveUserScore(string gameName, string userName, double value, App42CallBack callback)
		{
			var score = new Game.Score { game = gameName, user = userName, value = value, id = "" + saved.Count };
			saved.Add(score);
			callback.OnSuccess(new Game { name = gameName, scores = { score } });
		}

		public void GetTopNRankers(string gameName, int max, App42CallBack callback) =>
			callback.OnSuccess(new Game { name = gameName, scores = Ranking(gameName).Take(max).ToList() });

		public void GetUserRanking(string gameName, string userName, App42CallBack callback)
		{
			var mine = Ranking(gameName).FirstOrDefault(s => s.user == userName);
			if (mine == null)
				callback.OnException(new Exception("No score of " + userName + " in " + gameName));
			else
				callback.OnSuccess(new Game { name = gameName, scores = { mine } });
		}

		// Each user's best score, highest first, with its rank.
		static List<Game.Score> Ranking(string gameName)
		{
			var best = saved.Where(s => s.game == gameName).GroupBy(s => s.user)
				.Select(g => g.OrderByDescending(s => s.value).First()).OrderByDescending(s => s.value).ToList();
			for (int i = 0; i < best.Count; i++) best[i].rank = i + 1;
			return best;
		}
	}
}
