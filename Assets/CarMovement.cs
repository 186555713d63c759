/*
 * Spawns cars in random lanes every startDelay seconds and drives them toward negative z at speed
 * plus speedAdjustion. When a car crosses the gate band at z -113 to -112, an open gate in its
 * lane (GateMovement.isOpen) scores one point. A closed gate ends the game, throws the gate tail
 * and posts the saved high score. GUIHelper drives the lifecycle: EmptyRoad stops spawning and
 * speeds cars away, ResetRoad runs once the road is empty, and Continue resumes play after a
 * crash. Both speed and spawn rate rise slowly during play.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.SocialPlatforms;

/// <summary>
/// Holds one spawned car; scored makes sure a car earns at most one point.
/// </summary>
public class Car{

	public int lane;
	public Transform car;
	public bool scored;
}

public class CarMovement : MonoBehaviour {

	/// <summary>
	/// Sets the seconds between spawns, which play slowly lowers.
	/// </summary>
	public float startDelay = 5f;
	System.Random rnd = new System.Random();
	public float speed = 10f;
	public bool firtsTap;
	public bool GameStopped;
	public bool GamePaused = true;
	public GameObject[] carObjects;
	public float[] carSpeeds;
	public Transform[] carStartPoses;
	public LBTray lb;
	private List<Car> cars;
	private float timer = 0;
	private GateMovement GM;
	private float startDelaySaved;
	public bool isInactive;
	/// <summary>
	/// Holds the extra speed gained during play, which is added to speed for every car.
	/// </summary>
	private float speedAdjustion;
	private float speedStored;
	private float comboStored;
	private ScoreManagement SM;
	public bool boosted;
	public Animator animator;

	/// <summary>
	/// Because startDelay is Infinity, the spawn timer never fires, and speed 40 clears the
	/// remaining cars quickly; ResumeGame restores both saved values.
	/// </summary>
	public void EmptyRoad()
	{
		startDelaySaved = startDelay;
		startDelay = Mathf.Infinity;
		speedStored = speed;
		speed = 40f;

		isInactive = true;
	}

	/// <summary>
	/// Update calls this once no cars are left. In the tutorial ResumeGame is skipped, so
	/// startDelay stays at Infinity and nothing spawns.
	/// </summary>
	public void ResetRoad()
	{
		GM.isOpen [0] = GM.isOpen [1] = GM.isOpen [2] = GM.isOpen [3] = false;
		isInactive = false;
        if (!GUIHelper.isTutorial)
        {
            ResumeGame();
        }

    }
	
	public void ResumeGame()
	{
		speed = speedStored;
		startDelay = startDelaySaved;
		GM.isOpen [0] = GM.isOpen [1] = GM.isOpen [2] = GM.isOpen [3] = false;
		
		speedAdjustion = 0f;
		// Clearing firtsTap holds back difficulty growth and scoring until the player taps a gate
		// again.
		firtsTap = false;
	}
	// Use this for initialization
	void Start () {
		
		SM = GetComponent<ScoreManagement> ();
		GM = GetComponent<GateMovement> ();
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Application.targetFrameRate = 60;
		cars = new List<Car> ();
		AssortNewCar ();
	}

	/// <summary>
	/// Restores the speed and extra speed saved at the crash and re-enables the car animators that
	/// were disabled then. It also sets every car's rotation to zero, which undoes the crashed
	/// car's spin.
	/// </summary>
	public void Continue()
	{
        GameObject.Find("bgmusic").GetComponent<AudioSource>().volume = .1f;
        animator.SetTrigger("continueGame");
		GM.Continue ();
		speed = speedStored;
		speedAdjustion = comboStored;
		cars.ForEach (cari => {
			cari.car.GetComponentInChildren<Animator>().enabled = true;
			cari.car.transform.eulerAngles = new Vector3(0,0,0);
		});
	}

	void AssortNewCar()
	{
		if (GameStopped ) {
			return ;
		}
		// The lane is also an index into GM.isOpen and gateTails, so carStartPoses may hold at
		// most four entries.
		int randLane = rnd.Next (0, carStartPoses.Length);
		Vector3 position = carStartPoses [randLane].transform.position;

		GameObject randomCarObject = carObjects [rnd.Next (0, carObjects.Length)];
		GameObject newCarObject = Instantiate (randomCarObject);
		newCarObject.transform.localScale = randomCarObject.transform.localScale;
		newCarObject.transform.rotation = randomCarObject.transform.rotation;
		// Only y comes from the prefab, so the car sits at the prefab's height in the chosen lane.
		position.y = randomCarObject.transform.position.y;
		newCarObject.transform.position = position;
		newCarObject.SetActive (true);

		Car newCar = new Car ();
		newCar.lane = randLane;
		newCar.car = newCarObject.transform;

		cars.Add (newCar);
	}

	// Update is called once per frame
	void Update () {
		// Iterates over a copy, because cars.Remove below would otherwise break List.ForEach.
		new List<Car> (cars).ForEach (car => {
			car.car.Translate(0, 0, -Time.deltaTime * (speed + speedAdjustion));
			if(car.car.position.z <= -112) {
				// At speed 10 and 60 fps a car moves about 0.17 units per frame, so it spends
				// several frames inside the one-unit band. Setting GameStopped makes the crash
				// branch run once.
				if(car.car.position.z >= -113 && GM.isOpen[car.lane] == false) {
					if(GameStopped == false) {
						car.car.Rotate(0f, 5f, 0f);
						GM.ThrowLane(car.lane);
						GetComponent<AudioSource>().Play();
						cars.ForEach (cari => {
							cari.car.GetComponentInChildren<Animator>().enabled = false;
						});
						animator.SetTrigger("endGame");
						lb.PostScore(PlayerPrefs.GetInt("highscore",1));
						GameObject.Find("bgmusic").GetComponent<AudioSource>().volume = .3f;
						speedStored = speed;
						comboStored = speedAdjustion;
						speed = 0;
						comboStored = 0;

					}
					GameStopped= true;
				}
	
			}
			// This runs once per car per frame, so growth scales with the number of cars. With one
			// car, 1200 seconds of play adds 1 to speed, and 5400 seconds removes 1 second from
			// startDelay.
			if(GameStopped == false && GamePaused == false && firtsTap ) {
				speedAdjustion += Time.deltaTime / 1200;
				startDelay -= Time.deltaTime / 5400;
			}
			if(car.car.position.z <= -112) {
				if(car.car.position.z >= -113 && GM.isOpen[car.lane] == true) {
					if(GameStopped == false && GamePaused == false && firtsTap) {
						if(!car.scored) {
							// The Score setter also updates the high score and the display.
							SM.Score ++;
						}
						car.scored = true;
					}
				}
			}
			// A car is destroyed at z -130, past the gate band.
			if(car.car.position.z <= -130) {
				
				Destroy(car.car.gameObject);
				cars.Remove(car);

			}
		});
		// A gate tap sets speed to 15, and the boost decays by 10 per second down to 10, taking
		// half a second.
		if(boosted && !GameStopped)
		{
			speed -= Time.deltaTime * 10;
			if(speed <= 10)
			{
				speed = 10;
				boosted = false;
			}
		}

		if (GameStopped)
		{
			// After a crash, speed falls by 20 per second and is clamped at zero below.
			speed -= Time.deltaTime*20;
		}
		if (speed <= 0 ) {
			speed = 0;
			speedAdjustion = 0;
		}
		timer += Time.deltaTime;
		if (timer >= startDelay) {
			timer = 0;
			AssortNewCar();
		}
		if (cars.Count == 0 && isInactive)
			ResetRoad ();
	}
}
