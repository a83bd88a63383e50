/*
 * Logs the name of any object that collides with it and destroys that object.
 */
using UnityEngine;

public class Destroyer : MonoBehaviour {

	void OnCollisionEnter(Collision col)
	{
		Debug.Log(col.gameObject.name);
		Destroy(col.gameObject);
	}
}
