/*
 * Sends an image, text, or both from Unity to a static Java class for a share sheet on Android.
 * GetScreenShare starts a coroutine that waits until the frame has been drawn, copies the whole
 * screen into a new texture, and passes it on as PNG bytes with a fixed message and title.
 */
using UnityEngine;
using System.Collections;

public class PelreVelSocial : MonoBehaviour{

	private const string CLASSNAME = "com.pelrevel.socialshare.AndroidShare";
	public Texture2D testimg;
	private bool grab;

	void Start()
	{
		AndroidJNIHelper.debug = true;
	}

	public static void PresentActivitySheetWithImageAndText(Texture2D img, string message, string title)
	{
		var pngdata = img.EncodeToPNG();//convert texture into byte[]

		AndroidJavaClass cls = new AndroidJavaClass(CLASSNAME);
		cls.CallStatic<string>("presentActivitySheetWithImageAndString", pngdata,message,title );
		Debug.Log("run");
	}

	public static void PresentActivitySheetWithImage(Texture2D img)
	{
		var pngdata = img.EncodeToPNG();//convert texture into byte[]

		AndroidJavaClass cls = new AndroidJavaClass(CLASSNAME);
		cls.CallStatic<string>("presentActivitySheetWithImage", pngdata ,"PelreVel Title");
	}

	public static void PresentActivitySheetWithText(string message)
	{
		// Skips the Java call when running in the editor; the two image methods above have no such
		// check.
		if (!Application.isEditor) {
			AndroidJavaClass cls = new AndroidJavaClass (CLASSNAME);
			cls.CallStatic<string> ("presentActivitySheetWithString", message, "Test Title");
			Debug.Log ("Method called from unity..");
		}
	}
	public void GetScreenShare(){
		StartCoroutine (deOnPostRender ());
	}

	private IEnumerator deOnPostRender()
	{
		// ReadPixels copies from the current render target, so waiting until the frame is fully
		// rendered captures the finished screen.
		yield return new WaitForEndOfFrame ();
		var tex = new Texture2D(Screen.width, Screen.height);
		tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		tex.Apply();

		PresentActivitySheetWithImageAndText (tex, "Play Jammy Road!", "Share");
	}
}
