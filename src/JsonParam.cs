/*
 * Data shapes for the item list, filled from JSON by Parameter. Type matches
 * PlayerParam.PowerType, and Power is the amount that type adds.
 */
using UnityEngine;

public class ItemParameterChild
{
	public string Name;
	public int Price;
	public int Type;
	public int Power;
	public int EquipType;
	public string Introduction;
}

public class ItemParameter
{
	public ItemParameterChild[] ItemParameterList;
}
