/*
 * Shows a floating message that rises and fades each frame, then hides itself.
 */
using UnityEngine;

public class Notification : MonoBehaviour
{
	public UILabel label;
	float dec = -0.01f;

	public void SetText(string text, Color col)
	{
		// Activates the message, moves the label back to its start point, and sets the new text
		// and color.
		gameObject.SetActive(true);
		label.gameObject.transform.localPosition = Vector3.zero;
		label.text = text;
		label.color = col;
	}

	void LateUpdate()
	{
		Vector3 CalcPos = label.transform.localPosition;

		CalcPos.y += 1;
		CalcPos.z = -20;
		label.transform.localPosition = CalcPos;

		// Alpha falls 0.01 per frame, so from full opacity the message lasts 100 frames and rises
		// 100 units.
		label.alpha += dec;
		if (label.alpha <= 0) {
			gameObject.SetActive(false);
		}
	}
}
