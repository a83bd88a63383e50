/*
 * Shows the stored high score in a label when the scene starts.
 */
using UnityEngine;

public class HiScore : MonoBehaviour
{
	public UILabel ScoreLabel;

	void Start()
	{ 
		ScoreLabel.text = PlayerParam.instance.HiScore.ToString ();
	}
}
