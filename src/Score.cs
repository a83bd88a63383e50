/*
 * Lazily created singleton holding the last game's score between scenes. Each construction also
 * replaces instance.
 */
using UnityEngine;

public class Score
{
	public static Score instance;
	int gameScore;

	public Score()
	{
		instance = this;
	}

	public int GameScore
	{
		set { gameScore = value; }
		get { return gameScore; }
	}

	public static Score GetScoreClass()
	{
		if (instance != null) {
			return instance;
		}
		instance = new Score ();
		return instance;
	}
}
