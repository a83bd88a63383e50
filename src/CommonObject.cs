/*
 * Moves its object left at a speed of 7 ± 2 units per second, randomized once in Start, and
 * deactivates it once x drops below -25.
 */
using UnityEngine;

public class CommonObject : MonoBehaviour
{
	private float moveSpeed = 7f;

	void Start()
	{
		moveSpeed += Random.Range(-2f, 2f);
	}
	
	void Update ()
	{
		Vector3 pos = gameObject.transform.localPosition;
		pos.x -= moveSpeed * Time.deltaTime;
		if (pos.x < -25) {
			gameObject.SetActive(false);
		}
		gameObject.transform.localPosition = pos;
	}
}
