/*
 * The Score property is the single way to change the score. Each set stores the value, raises the
 * PlayerPrefs "highscore" if it is beaten, fires the "addScore" trigger and writes the score and
 * high score into two text pairs.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreManagement : MonoBehaviour {

	public Text[] highScore;
	public Animator scoreDisplay;
	public Text[] scoreTexts;
	private int score;

	public int Score
	{
		get{
			return score;
		}
		set{
			score = value;
			if(PlayerPrefs.GetInt("highscore", 0) < score)
			{
				PlayerPrefs.SetInt("highscore", score);
			}
			UpdateScoreDisplay();
		}
	}

	void Start()
	{
		highScore[1].text = highScore[0].text = "" + PlayerPrefs.GetInt("highscore", 0);
	}

	void UpdateScoreDisplay()
	{
		scoreDisplay.SetTrigger("addScore");
		// Both elements of each pair always show the same value.
		scoreTexts [1].text = scoreTexts [0].text = "" + score;
		highScore[1].text = highScore[0].text = "" + PlayerPrefs.GetInt("highscore", 0);

	}


}
