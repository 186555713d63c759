/*
 * Controls four lane gates. A tap on a collider tagged "gate" opens that gate and closes the other
 * three, and each frame eases every gate tail toward its open or closed angle. The tap also boosts
 * CarMovement (speed 15, boosted), sets firtsTap and advances the tutorial. ThrowLane flings a
 * tail with physics on a crash, and Continue puts it back.
 */
using UnityEngine;

public class GateMovement : MonoBehaviour {

	public Animator charanim;
	public bool[] isOpen = new bool[4];
	public Transform[] gateTails;
	/// <summary>
	/// Lanes 0 and 2 rest at 0 degrees, and lanes 1 and 3 at 180 degrees as mirrors.
	/// </summary>
	private float[] tailRotations = new float[]{0, 180, 0, 180};
	private float[] vels = new float[4];
	private CarMovement CM;
	private Vector3 thrownPos;
	private int thrownLane;
    private int currtutorial;
    public Animator tutAnimator;
    public GameObject continueText;
	// Use this for initialization
	void Start () {
		CM = GetComponent<CarMovement> ();
	}
	
	public void ThrowLane(int lane)
	{
		// The collider and Rigidbody let physics throw the tail; Continue destroys both.
		gateTails[lane].gameObject.AddComponent<BoxCollider>();
		Rigidbody r = gateTails[lane].gameObject.AddComponent<Rigidbody>();
		r.AddForce (0, 0, -500);
		r.AddTorque (-500, -5000, -500);
		thrownLane = lane;
		// Records the position so that Continue can restore it.
		thrownPos = gateTails [lane].transform.position;
	}

	public void Continue()
	{

		Destroy (gateTails [thrownLane].gameObject.GetComponent<Rigidbody> ());
		Destroy (gateTails [thrownLane].gameObject.GetComponent<BoxCollider> ());
		gateTails[thrownLane].transform.position = thrownPos;
	}

	void Update () {
		// Freezing while stopped keeps the thrown tail's physics from being overwritten.
		if (CM.GameStopped)
			return;
		// Applies the angles from the previous frame, then steps them toward their targets.
		gateTails [0].transform.eulerAngles = new Vector3 (0, 0, tailRotations [0]);
		gateTails[1].transform.eulerAngles = new Vector3 (0, 0, tailRotations [1]);
		gateTails[2].transform.eulerAngles = new Vector3 (0, 0, tailRotations [2]);
		gateTails[3].transform.eulerAngles = new Vector3 (0, 0, tailRotations [3]);
		// Smooths over about 0.1 seconds. Gates 0 and 2 open to 86 degrees, and gates 1 and 3 open
		// to 94, which mirrors 86 from 180.
		tailRotations [0] = Mathf.SmoothDamp (tailRotations [0], isOpen [0] ? 86 : 0, ref vels[0], .1f);
		tailRotations [2] = Mathf.SmoothDamp (tailRotations [2], isOpen [2] ? 86 : 0, ref vels[1], .1f);
		tailRotations [1] = Mathf.SmoothDamp (tailRotations [1], isOpen [1] ? 94 : 180, ref vels[2], .1f );
		tailRotations [3] = Mathf.SmoothDamp (tailRotations [3], isOpen [3] ? 94 : 180, ref vels[3], .1f);

		if (Input.GetMouseButtonDown (0) && CM.GamePaused == false && CM.GameStopped == false && !CM.isInactive) {
			RaycastHit hit;
			Ray r = Camera.main.ScreenPointToRay(Input.mousePosition);
			if(Physics.Raycast(r, out hit)) {
				Transform objectHit = hit.transform;
				if(objectHit.tag.Equals("gate")) {
					isOpen[0] = isOpen[1] = isOpen[2] = isOpen[3] = false;
					// The object name must be "gate" followed by 0 to 3; for example "gate2" opens
					// index 2. Any other suffix throws or goes out of range.
					isOpen[int.Parse ((objectHit.transform.name).Replace("gate", string.Empty))] = true;
					objectHit.GetComponent<AudioSource>().Play();
					charanim.SetTrigger("hit");
					CM.firtsTap = true;
					CM.speed = 15;
					CM.boosted = true;
                    continueText.SetActive(false);
                    // The tutorial advances only in order: first gate 0, then gate 1.
                    if (GUIHelper.isTutorial && int.Parse((objectHit.transform.name).Replace("gate", string.Empty)) == 0 && currtutorial == 0)
                    {
                        currtutorial = 1;
                        tutAnimator.SetTrigger("tutorial2");
                    }

                    if (GUIHelper.isTutorial && int.Parse((objectHit.transform.name).Replace("gate", string.Empty)) == 1 && currtutorial == 1)
                    {
                        currtutorial = 2;
                        tutAnimator.SetTrigger("tutorial3");
                    }
                }
			}

		}
	}
}
