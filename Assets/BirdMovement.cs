/*
 * Moves a clickable bird along its local negative x axis after a random delay and returns it to
 * its start after 15 seconds of flight. A click during live play awards 50 points, plays a sound,
 * fires the "shoot" trigger and knocks the bird down with physics. Ten seconds later the bird is
 * restored. The game-state flags come from the CarMovement on the score manager's object.
 */
using UnityEngine;

public class BirdMovement : MonoBehaviour {

	public Animator charAnim;
	private float startDelayer;
	private float timer;
	private Vector3 startPos;
	private Quaternion startRot;
	public ScoreManagement SM;

	float secTimer;



	bool birdStopped;
	float deadTimer;
	void Start () {
		startPos = transform.position;
		startRot = transform.rotation;
		// The integer overload of Random.Range excludes its maximum, so the first flight starts
		// after 1 to 9 seconds.
		startDelayer = Random.Range (1, 10);	
	}


	void OnMouseDown() {

		// A click counts only when the game is running, unpaused and a gate has been tapped.
		if(SM.gameObject.GetComponent<CarMovement>().GameStopped || SM.gameObject.GetComponent<CarMovement>().firtsTap==false || SM.gameObject.GetComponent<CarMovement>().GamePaused)
			return;
        if (!birdStopped)
        {
            SM.Score += 50;
            GetComponent<AudioSource>().Play();
            charAnim.SetTrigger("shoot");
        }
        birdStopped = true;
		Rigidbody r = gameObject.AddComponent<Rigidbody>();
		r.AddForce (100, 100, 0);
		r.AddTorque (100, 100, 0);
		// Turning the Animator off lets the Rigidbody's force and torque move the bird.
		gameObject.GetComponent<Animator> ().enabled = false;

    }
		// Update is called once per frame
	void Update () {

        if (birdStopped)
        {
            deadTimer += Time.deltaTime;
            // Ten seconds after a knockdown the bird resets, and its next delay is 5 to 19
            // seconds.
            if (deadTimer >= 10)
            {
                timer = 0;
                secTimer = 0;
                startDelayer = Random.Range(5, 20);
                transform.position = startPos;
                transform.rotation = startRot;
                birdStopped = false;
                // The Rigidbody is removed so that physics does not fight the Translate movement.
                Destroy(GetComponent<Rigidbody>());
                gameObject.GetComponent<Animator>().enabled = true;
                deadTimer = 0;
            }
            return;
        }
      
		timer += Time.deltaTime;
		if (timer >= startDelayer) {
			transform.Translate (- Time.deltaTime * 3 , 0, 0);
			secTimer += Time.deltaTime;
			// After 15 seconds of flight at 3 units per second (about 45 units), the bird jumps
			// back to its start.
			if(secTimer > 15)
			{
				timer = 0;
				secTimer = 0;
				startDelayer = Random.Range(5,20);
				transform.position = startPos;
			}
		}
	}
}
