// Stand-in for Unity's UI (UnityEngine.UI): the elements hold what the screen would show.
namespace UnityEngine.UI
{
	public class Text : Behaviour { public string text = ""; }

	public class Image : Behaviour { public Sprite sprite; }

	public class Button : Behaviour { public bool interactable = true; }
}
