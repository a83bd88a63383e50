using UnityEngine;

/// <summary>
/// Spins its object 45 degrees per second around the Y axis.
/// </summary>
public class RotateObject : MonoBehaviour
{
	Vector3 rotate = new Vector3(0, 45, 0);
	
	void Start()
	 {

	 }

	void Update()
	{
		gameObject.transform.Rotate(rotate * Time.deltaTime);
	}
}
