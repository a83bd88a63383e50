/*
 * Loads scene index 1 as soon as this object starts.
 */
using UnityEngine;

public class Title : MonoBehaviour {

	void Start () {
		Application.LoadLevel(1);
	}
}
