// Stand-in for the Facebook SDK (Facebook.Unity), a sign-in service: the login dialog signs in the
// account that the host set; the Graph API answers from the accounts it knows.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public enum HttpMethod { GET }

	public class Result
	{
		public IDictionary<string, object> ResultDictionary;
		public string Error, RawResult;
	}

	public static class FB
	{
		public static bool IsInitialized, IsLoggedIn;
		public static string account;
		public static Dictionary<string, string> accounts = new Dictionary<string, string>();
		static string me;

		public static void Init(Action onInitComplete)
		{
			IsInitialized = true;
			onInitComplete();
		}

		public static void ActivateApp() => Debug.Log("FB: app activated");

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, Action<Result> callback)
		{
			me = account;
			IsLoggedIn = me != null;
			callback(new Result { RawResult = IsLoggedIn ? "{\"user_id\":\"" + me + "\"}" : "{\"cancelled\":true}" });
		}

		public static void LogOut()
		{
			me = null;
			IsLoggedIn = false;
		}

		public static void API(string query, HttpMethod method, Action<Result> callback)
		{
			// "/me" gives the signed-in account; any other query drops its first character and
			// uses the rest as an id, answered only from accounts the host set, unlike the real
			// Graph API.
			string id = query == "/me" ? me : query.Substring(1);
			if (id != null && accounts.TryGetValue(id, out string name))
				callback(new Result { ResultDictionary = new Dictionary<string, object> { { "name", name }, { "id", id } } });
			else
				callback(new Result { Error = "Unsupported get request: " + query });
		}

		public static void AppRequest(string message, Action<Result> callback = null) =>
			callback?.Invoke(new Result { RawResult = "{\"request\":\"1\",\"message\":\"" + message + "\"}" });
	}
}
