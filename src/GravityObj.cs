/*
 * Adds itself to Character.objList when the character comes within radius and removes itself once
 * the character is at or beyond it, so Character applies its pull only when close. When disabled
 * it leaves the list and goes back into ObjectController's pool.
 */
using UnityEngine;

public class GravityObj : MonoBehaviour {

	public float power = 8f;
	public float radius = 10f;
	public Character vellaria;
	public ObjectController objController;
	/// <summary>
	/// Tracks list membership so the object is added or removed only once per crossing of the
	/// radius.
	/// </summary>
	bool isEnter = false;

	void Awake()
	{
		vellaria = Character.instance;
		objController = ObjectController.instance;
	}

	void Update()
	{
		float distance = (transform.localPosition - vellaria.gameObject.transform.localPosition).magnitude;
		if (isEnter && distance >= radius) {
			isEnter = false;
			vellaria.objList.Remove(this);
		}
		else if (!isEnter && distance < radius) {
			isEnter = true;
			vellaria.objList.Add(this);
		}
	}

	void OnDisable()
	{
		if (vellaria.objList.Contains(this)) {
			vellaria.objList.Remove(this);
		}

		// The pool is keyed by the object's name, which ObjectController strips of "(Clone)" so
		// that it matches the resource name.
		objController.AddFreeList(gameObject);
	}
}
