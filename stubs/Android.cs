// Stand-in for Unity's Android bridge (AndroidJavaClass, AndroidJNIHelper) and the Java side of the
// share plugin: a static call is shown on the console and kept for a test to read.
using System.Linq;

namespace UnityEngine
{
	public static class AndroidJNIHelper { public static bool debug; }

	public class AndroidJavaClass
	{
		public static string lastMethod;
		public static object[] lastArgs;
		string className;

		public AndroidJavaClass(string className) { this.className = className; }

		public T CallStatic<T>(string method, params object[] args)
		{
			lastMethod = method;
			lastArgs = args;
			Debug.Log(className + "." + method + "(" + string.Join(", ", args.Select(a => a is byte[] b ? "PNG " + b.Length + " bytes" : "\"" + a + "\"")) + ")");
			return default;
		}
	}
}
