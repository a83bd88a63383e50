// Stand-in for Unity's camera, physics, sound, line, animation and particle components. Sound,
// animation and particles draw or play nothing here.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	// Orthographic, over the whole 1280x720 screen.
	public class Camera : Component
	{
		public float orthographicSize = 5f;
		public Rect rect = new Rect(0, 0, 1, 1);

		public static Camera main
		{
			get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.tag == "MainCamera"); }
		}

		float halfWidth
		{
			get { return orthographicSize * Screen.width / Screen.height; }
		}

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x * 2 / Screen.width - 1) * halfWidth,
				c.y + (p.y * 2 / Screen.height - 1) * orthographicSize, c.z + p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(((p.x - c.x) / halfWidth + 1) * Screen.width / 2,
				((p.y - c.y) / orthographicSize + 1) * Screen.height / 2, p.z - c.z);
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
	}

	// A box: size is measured on x and y, the view's plane.
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Vector3 size = new Vector3(1, 1, 1);
	}

	public class BoxCollider : Collider {}

	public class Collision
	{
		public GameObject gameObject;
	}

	public static class Physics
	{
		static HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		public static void IgnoreCollision(Collider collider1, Collider collider2)
		{
			ignored.Add((collider1, collider2));
			ignored.Add((collider2, collider1));
		}

		// Moves rigidbodies by their velocity, then reports each new overlap to both sides.
		internal static void Step()
		{
			foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>()) {
				// No gravity is applied here, unlike a Unity Rigidbody, which has useGravity on by
				// default.
				body.transform.position += body.velocity * Time.deltaTime;
			}
			Collider[] all = Object.FindObjectsOfType<Collider>().Where(c => c.enabled).ToArray();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < all.Length; i++) {
				for (int j = i + 1; j < all.Length; j++) {
					Collider a = all[i], b = all[j];
					Vector3 d = a.transform.position - b.transform.position;
					// Overlapping bodies are only reported, never pushed apart or slowed. Only the
					// Enter messages are sent, with no Stay or Exit. Unity's solid colliders block
					// each other and Unity also sends those messages.
					if (!(a.rigidbody || b.rigidbody) || ignored.Contains((a, b))
						|| Math.Abs(d.x) * 2 >= a.size.x + b.size.x || Math.Abs(d.y) * 2 >= a.size.y + b.size.y) {
						continue;
					}
					now.Add((a, b));
					if (!touching.Contains((a, b))) {
						Contact(a, b, a.isTrigger || b.isTrigger);
						Contact(b, a, a.isTrigger || b.isTrigger);
					}
				}
			}
			touching = now;
		}

		static void Contact(Collider self, Collider other, bool trigger)
		{
			foreach (MonoBehaviour m in self.gameObject.components.OfType<MonoBehaviour>().ToArray()) {
				if (!m.Live) {
					continue;
				}
				if (trigger) {
					m.Send("OnTriggerEnter", other);
				}
				else {
					m.Send("OnCollisionEnter", new Collision { gameObject = other.gameObject });
				}
			}
		}
	}

	public class AudioClip : Object {}

	public class AudioSource : Component
	{
		public AudioClip clip;

		public void Play() {}

		public void Stop() {}
	}

	public static class AudioListener
	{
		public static float volume = 1f;
	}

	public class LineRenderer : Component
	{
		public Vector3[] positions = new Vector3[2];

		public void SetPosition(int index, Vector3 position)
		{
			positions[index] = position;
		}
	}

	public class AnimationClip : Object {}

	public class Animation : Component
	{
		public AnimationClip clip;

		public void Play() {}
	}

	// Its particles are not drawn, so none is ever alive.
	public class ParticleSystem : Component
	{
		public bool isPlaying;
		public int particleCount;

		public void Play()
		{
			isPlaying = true;
		}
	}
}
