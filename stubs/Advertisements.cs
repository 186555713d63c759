// Stand-in for Unity Ads (UnityEngine.Advertisements): a rewarded video is ready unless the host
// switches it off, and it plays to the end.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions { public Action<ShowResult> resultCallback; }

	public static class Advertisement
	{
		public static bool ready = true;
		public static bool IsReady(string placement) => ready;

		public static void Show(string placement, ShowOptions options)
		{
			Debug.Log("Ads: " + placement + " played to the end");
			options.resultCallback(ShowResult.Finished);
		}
	}
}
