/*
 * Result scene: it shows the last game score, adds it to the saved points, and offers sharing and
 * a return to scene 0. It needs Score.instance, which Character's end dialog sets.
 */
using UnityEngine;

public class Result : MonoBehaviour
{
	public UILabel label;

	public WebPlayerTweetScript tweet;

	void Start()
	{
		// Score.instance must already exist; Character.OpenEndDialog creates it through
		// GetScoreClass.
		int score = Score.instance.GameScore;

		label.text = "SCORE : " + score;
		PlayerParam.instance.Point += score;
		PlayerParam.instance.SaveParam();
	}

	public void Tweet()
	{
		tweet.text = tweet.text.Replace("{X0}", "" + Score.instance.GameScore);
		tweet.ShareTweet();
	}

	public void ResetGame()
	{
		Score.instance.GameScore = 0;
		Application.LoadLevel(0);
	}
}
