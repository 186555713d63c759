using UnityEngine;

public class Pulsate : MonoBehaviour {

	RectTransform rt;
	void Start () {
		rt = GetComponent<RectTransform> ();
	}
	
	// Update is called once per frame
	void Update () {
	        // PingPong gives 0 to 0.5, so scale runs 0.6596 to 0.7596 and back each second.
	        float scale = 0.6596067f + Mathf.PingPong(Time.time, 0.5f) / 5f;
        rt.localScale = new Vector3(scale, scale, scale);
	}
}
