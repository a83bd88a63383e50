/*
 * Handles a damaging object touched by the object tagged "Vellaria": it either destroys itself by
 * chance or applies a hit.
 */
using UnityEngine;

public class DamageObj : MonoBehaviour {

	void OnTriggerEnter(Collider obj)
	{
		if (obj.gameObject.tag == "Vellaria") {
			Character chr = obj.gameObject.GetComponent<Character>();
			// With a DestroyRate of 25, about one touch in four deactivates this object with the
			// destroy sound, and no damage is done.
			if (chr.DestroyRate > Random.Range(0f, 100f)) {
				chr.PlaySE((int)Character.SE.DESTROY);
				chr.notification.SetText("ヒャッハー！　破壊だ！", Color.red);
				gameObject.SetActive(false);
				return;
			}
			chr.DamageEvent ();
		}
	}
}
