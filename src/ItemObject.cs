using UnityEngine;

public class ItemObject : MonoBehaviour
{
	Character vellaria;

	void Start()
	{
		vellaria = Character.instance;
	}

	void OnTriggerEnter(Collider obj)
	{
		// Only the object tagged Vellaria picks up the item.
		if (obj.gameObject.tag == "Vellaria") {
			vellaria.GetItem();
			gameObject.SetActive(false);
		}
	}
}
