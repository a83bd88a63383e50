/*
 * A JSON data shape for item name, price and introduction, plus a private helper that builds one
 * entry.
 */
using UnityEngine;

public class ItemStatusChild
{
	public string Name;
	public int Price;
	public string Introduction;
}

public class ItemStatus
{
	public ItemStatusChild[] itemChild;

	private ItemStatusChild SetItem(string name, int price, string intro)
	{
		return new ItemStatusChild()
		{
			Name = name,
			Price = price,
			Introduction = intro
		};
	}
}
