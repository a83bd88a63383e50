/*
 * Spawns the falling objects as children of itself, reusing inactive pooled ones. Character.Update
 * calls Run each active frame, which spawns an item every 150 counts and a gravity object every
 * 100.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectController : MonoBehaviour
{

	public static ObjectController instance;
	float xMin = 18f;
	float xMax = 32f;

	/// <summary>
	/// Starts at 100, so the first gravity object appears 100 frames in and the first item 50
	/// frames in. Reset does not rewind it.
	/// </summary>
	int count = 100;

	public Dictionary<string, List<GameObject>> PoolList = new Dictionary<string, List<GameObject>>();

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		// The loop runs once, putting one inactive copy of each prefab in the pool.
		for (int i = 0; i < 1; i++) {
			Create("mikan", true);
			Create("kabotya", true);
			Create ("suika", true);
			Create("onigiri", true);
		}
	}

	public void Run()
	{
		count ++;
		if (count % 150 == 0) {
			CreateItem();
		}
		if (count % 100 == 0) {
			CreateGravityObject();
		}
	}
	
	public void Reset()
	{		
		GravityObj[] objects = transform.GetComponentsInChildren<GravityObj> ();
		for (int i = 0; i < objects.Length; i++) {
			if (objects[i] == gameObject.transform) {
				continue;
			}
			objects[i].gameObject.SetActive(false);
		}
	}

	public void AddFreeList(GameObject obj)
	{
		// The object's name must already be a pool key, or the dictionary lookup throws.
		PoolList[obj.name].Add (obj);
	}

	void CreateItem()
	{
		GameObject item = Create ("onigiri");
		Vector3 eulor = item.transform.eulerAngles;
		eulor.z = Random.Range(0f, 360f);
		item.transform.eulerAngles = eulor;
	}

	/// <summary>
	/// With pooling true, it always instantiates, stores the copy inactive, and returns it.
	/// Otherwise it reuses the first inactive pooled copy or instantiates a new one, then activates
	/// it at a random spot with x in 18–32 and y in ±7.
	/// </summary>
	GameObject Create(string str, bool pooling = false)
	{
		GameObject item = null;

		if (!PoolList.ContainsKey (str)) {
			PoolList[str] = new List<GameObject>();
		}

		if (!pooling) {
			for (int i = 0; i < PoolList[str].Count; i ++) {
				if (!PoolList[str][i].gameObject.activeInHierarchy) {
					item = PoolList[str][i].gameObject;
					break;
				}
			}
		}

		if (item == null) {
			item = (Instantiate(Resources.Load(str) as GameObject)) as GameObject;
			// Strips "(Clone)" so that the name matches the pool key that AddFreeList uses.
			item.name = item.name.Replace("(Clone)", string.Empty);
			item.transform.parent = transform;
		}

		if (pooling) {
			item.gameObject.SetActive(false);
			PoolList[str].Add(item);
			return item;
		}

		item.gameObject.SetActive(true);
		float posX = Random.Range(xMin, xMax);
		float posY = Random.Range(-7f, 7f);
		Vector3 CalcPos = item.transform.localPosition;
		CalcPos.x = posX;
		CalcPos.y = posY;
		item.transform.localPosition =  CalcPos;

		return item;
	}

	void CreateGravityObject()
	{
		// For a roll of 0–99: below 60 gives mikan (60%), 60–69 gives kabotya (10%), and the rest
		// give suika (30%).
		int rand = Random.Range(0, 100);

		string name = "suika";
		if (rand < 60) {
			name = "mikan";
		}
		else if(rand < 70) {
			name = "kabotya";
		}
		else {
			name = "suika";
		}

		Create(name);
		return;
	}
}
