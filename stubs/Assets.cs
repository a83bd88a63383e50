// Stand-ins for two bought scripts: the EMTransition screen transition and WebPlayerTweetScript.
using System;
using UnityEngine;

// Play finishes at once and calls what the level wired to its end.
public class EMTransition : MonoBehaviour
{
	public Action onTransitionComplete;
	public bool flipCurve;

	public void SetFlipCurve()
	{
		flipCurve = !flipCurve;
	}

	public void Play()
	{
		onTransitionComplete?.Invoke();
	}
}

public class WebPlayerTweetScript : MonoBehaviour
{
	public string text;

	public void ShareTweet()
	{
		Application.OpenURL("https://twitter.com/intent/tweet?text=" + Uri.EscapeDataString(text));
	}
}
