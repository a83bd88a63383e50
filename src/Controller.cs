/*
 * Click-to-move marker: a Fire1 press turns the clicked screen point into a world target, and the
 * MoveTarget coroutine walks the marker there, which Character then follows.
 */
using UnityEngine;
using System.Collections;

public class Controller : MonoBehaviour
{
	public Animation anime;
	public AnimationClip idle;
	public AnimationClip move;
	Vector3 target;
	public Character charcter;
	public AudioSource source;
	public ParticleDestroy particle;

	public float speed = 25f;
	public float power = 18f;
	public float rad = 20f;
	
	void Start ()
	{
		
	}
	
	void Update ()
	{
		// No input is taken while the character is in a transition or the end dialog.
		if (charcter.isTransition) {
			return;
		}
		if (Input.GetButtonDown ("Fire1")) {
			Vector3 pos = Input.mousePosition;
			Vector3 worldPos = Camera.main.ScreenToWorldPoint(pos);
			// Clicks in the top-right region above y 8.7 and right of x 14 are ignored.
			if (worldPos.y > 8.7f && worldPos.x > 14f) {
				return;
			}
			target = worldPos;
			target.z = transform.localPosition.z;
			// Restarts the walk, so a new click replaces any walk still in progress.
			StopCoroutine("MoveTarget");
			StartCoroutine("MoveTarget");
		}
	}

	public void StopMove()
	{
		StopCoroutine("MoveTarget");
	}

	IEnumerator MoveTarget()
	{	
		// Plays the tap effect at the target, then waits one frame before the sound and the move
		// animation start.
		particle.Taps(target);
		yield return 0;
		source.Play();
		anime.animation.clip = move;
		anime.Play();
		// The target is clamped to y ±6.5 and the marker's own position is clamped after each
		// step, matching Character's vertical limit.
		if (Mathf.Abs(target.y) >= 6.5f) {
			target.y = target.y > 0 ? 6.5f : -6.5f;
		}
		transform.LookAt (target);
		// Moves forward at speed units per second until within 1.3 units of the target, then goes
		// back to the idle clip.
		while((transform.localPosition - target).magnitude > 1.3f) {
			transform.Translate(Vector3.forward * Time.deltaTime * speed);
			yield return 0;
			
			if (Mathf.Abs(transform.localPosition.y) >= 6.5f) {
				Vector3 CalcPos = transform.localPosition;
				CalcPos.y = transform.localPosition.y > 0 ? 6.5f : -6.5f;
				transform.localPosition = CalcPos;
			}
		}
		source.Stop();
		anime.animation.clip = idle;
		anime.Play();
	}
}
