// Stand-in for the platform's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms):
// it says on the console what the platform would do.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		public static LocalUser localUser = new LocalUser();
		public static void ShowLeaderboardUI() => Debug.Log("Social: leaderboard UI shown");
	}
}

namespace UnityEngine.SocialPlatforms
{
	public class LocalUser
	{
		public void Authenticate(Action<bool> callback)
		{
			Debug.Log("Social: local user authenticated");
			callback?.Invoke(true);
		}
	}
}
