/*
 * Plays the tap particle effect at a position and deactivates its object once no particles remain.
 */
using UnityEngine;

public class ParticleDestroy : MonoBehaviour
{
	ParticleSystem myParticleSystem;

	int count = 0;

	void Awake()
	{
		myParticleSystem = particleSystem;
	}

	void Update()
	{
		count ++;
		if (myParticleSystem == null)
		{
			return;
		}
		if (myParticleSystem.isPlaying && myParticleSystem.particleCount == 0)
		{
			// Waits 30 frames after Taps before checking for an empty effect, since the particle
			// count can still be 0 just after Play.
			if (count < 30) {
				return;
			}
			gameObject.SetActive(false);
		}
	}

	public void Taps(Vector3 pos)
	{
		count = 0;
		gameObject.transform.localPosition = pos;
		gameObject.SetActive(true);
		myParticleSystem.Play();
	}
}
