/*
 * Keeps the player's saved data — equipped items, points, high score, volume and bought items — in
 * a Param object, saved to and loaded from local JSON under "PlayerParam". A single instance
 * survives scene loads. It also sums the power of equipped items and turns item objects on or off
 * on the character model when slots change. Awake must run first, creating Parameter before
 * LoadParam, because the defaults size BoughtItem from the item list.
 */
using System;
using UnityEngine;

public class Param
{
	public string EBody;
	public string EHead;
	public string EShoulder;
	public string EFace;
	public int Point;
	public int HiScore;
	public float Volume;
	/// <summary>
	/// One flag per entry in the item list, so the length matches the list when it is created.
	/// </summary>
	public bool[] BoughtItem;
}

public class PlayerParam : MonoBehaviour
{
	public Param param;

	public string EBody
	{
		get { return param.EBody; }
		set { param.EBody = value; }
	}
	public string EHead
	{
		get { return param.EHead; }
		set { param.EHead = value; }
	}
	public string EShoulder
	{
		get { return param.EShoulder; }
		set { param.EShoulder = value; }
	}
	public string EFace
	{
		get { return param.EFace; }
		set { param.EFace = value; }
	}
	public bool[] BoughtItem
	{
		get { return param.BoughtItem; }
		set { param.BoughtItem = value; }
	}
	public int Point
	{
		get { return param.Point; }
		set { param.Point = value; }
	}
	public int HiScore
	{
		get { return param.HiScore; }
		set { param.HiScore = value; }
	}
	public float Volume
	{
		get { return param.Volume; }
		set { param.Volume = value; }
	}

	public static PlayerParam instance;
	GameObject Vellaria;
	
	void Awake()
	{
		// Only the first instance survives. LoadParam sets instance, and later copies destroy
		// themselves.
		if (instance != null) {
			Destroy(gameObject);
			return;
		}
		
		DontDestroyOnLoad(transform.gameObject);
		
		// The item table must exist before LoadParam builds defaults and before itemPower looks up
		// items.
		new Parameter();
		LoadParam();
	}

	void Start()
	{


	}

	public enum PowerType
	{
		NONE,
		DEFENCE,
		LUCK,
		LEAD,
		DESTROY
	};
	
	/// <summary>
	/// Sums the matching power of all four slots. For example, a body item with DEFENCE 5 and a
	/// head item with LUCK 10 give 5 for DEFENCE.
	/// </summary>
	public float CheckItemParam(PowerType type)
	{
		float power = 0f;
		power += itemPower(EBody, type);
		power += itemPower(EHead, type);
		power += itemPower(EShoulder, type);
		power += itemPower(EFace, type);
		return power;
	}

	public float itemPower(string itemName, PowerType type)
	{
		// Names that cannot be parsed, such as an empty slot, return null here and contribute 0.
		ItemParameterChild item = Parameter.instance.itemParam(itemName);
		if (item == null) {
			return 0f;
		}
		if (item.Type != (int)type) {
			return 0f;
		}
		return item.Power;
	}

	public void SaveParam()
	{
		JsonUtility.SaveToLocal<Param>(param, "PlayerParam");
	}
	
	public void LoadParam()
	{
		Debug.Log("LoadParam");
		instance = this;
		param = JsonUtility.LoadFromLocal<Param>("PlayerParam");
		
		// No save exists yet, so the defaults apply: the base body item equipped and bought, 600
		// points, and volume 0.3.
		if (param == null) {
			param = new Param();
			BoughtItem = new bool[Parameter.instance.itemParameter.ItemParameterList.Length];
			EBody = "00_normal";
			EHead = string.Empty;
			EFace = string.Empty;
			EShoulder = string.Empty;
			Point = 600;
			HiScore = 0;
			Volume = 0.3f;
			BoughtItem[0] = true;
		}
	}

	public void SetEquip()
	{
		// Each slot is cleared before Equip is called, so Equip treats the stored item as new and
		// switches its model part on.
		Vellaria = GameObject.Find("vellaria_kangaeru");
		string name = EBody;
		EBody = string.Empty;
		Equip(name, 1);
		name = EHead;
		EHead = string.Empty;
		Equip(name, 2);
		name = EShoulder;
		EShoulder = string.Empty;
		Equip(name, 3);
		name = EFace;
		EFace = string.Empty;
		Equip(name, 4);
	}
	
	void OnApplicationPause(bool isPause)
	{
		if (isPause) {
			SaveParam();
		}
	}
	
	public void Equip(string name, int type, bool isFirst = false)
	{
		// Slots 1 to 4 are body, head, shoulder and face. Equipping the item already in a slot
		// takes it off and leaves the slot empty.
		switch (type) 
		{
			case 1:
				ChangeEquip(string.Empty, EBody, name);
				if (EBody != name) {
					EBody = name;
				}
				else {
					EBody = string.Empty;
				}
				break;
				
			case 2:
				ChangeEquip("root/waist/hip/spine1/spine2/spine3/neck/head/", EHead, name);
				if (EHead != name) {
					EHead = name;
				}
				else {
					EHead = string.Empty;
				}
				break;
				
			case 3:
				ChangeShourder(EShoulder, name);
				if (EShoulder != name) {
					EShoulder = name;
				}
				else {
					EShoulder = string.Empty;
				}
				break;
				
			case 4:
				ChangeEquip("root/waist/hip/spine1/spine2/spine3/neck/head/", EFace, name);
				if (EFace != name) {
					EFace = name;
				}
				else {
					EFace = string.Empty;
				}
				break;
		}
	}

	/// <summary>
	/// A shoulder item has a copy under each shoulder bone, and both are switched together.
	/// </summary>
	public void ChangeShourder(string before, string after)
	{
		ChangeEquip("root/waist/hip/spine1/spine2/spine3/shoulderL/", before, after);
		ChangeEquip("root/waist/hip/spine1/spine2/spine3/shoulderR/", before, after);
	}

	/// <summary>
	/// True only when one of the two ids is "05" and the other is "06". Both names need at least
	/// two characters.
	/// </summary>
	public bool CheckException(string before, string after)
	{
		string beforeId = before.Substring (0, 2);
		string afterId = after.Substring(0, 2);
		if (beforeId == "05" || afterId == "05") {
			if (beforeId == "06" || afterId == "06") {
				return true;
			}
		}
		return false;
	}

	public void ChangeEquip(string parent, string before, string after)
	{
		//前のアイテムを消す
		if (before != string.Empty && before.Length > 3) {
			Debug.Log("before " + before);
			// The old item is looked up under parent plus its name; only names longer than 3
			// characters count, and a missing child is skipped.
			Transform target = Vellaria.transform.FindChild(parent + before);
			if (target != null) {
				GameObject beforeItem = target.gameObject;
				beforeItem.SetActive (false);
			}

		}

		//前とIDが同じだったら何もしないで終了
		if (before == after) {
			return;
		}

		// The new item must exist as a child at that path, because the result of FindChild is used
		// without a null check.
		GameObject afterItem = Vellaria.transform.FindChild(parent + after).gameObject;
		//新しいアイテムをつける
		afterItem.SetActive (true);
	}

	public bool CheckEquiping(string name)
	{
		// An empty name counts as not equipped, even when a slot is empty.
		if (name == string.Empty) {
			return false;
		}
		if (name == EBody) {
			return true;
		}
		else if (name == EHead) {
			return true;
		}
		else if (name == EShoulder) {
			return true;
		}
		else if (name == EFace) {
			return true;
		}

		return false;
	}
}
