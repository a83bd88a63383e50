/*
 * Shows one shop item and forwards the OK and Cancel taps to the handlers given to Create. Create
 * fills the icon, title, text, price and slot/stat line from Parameter, using the index in the
 * item name's first two characters. It also sets the prompt from the bought and equipped state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShopDialog : MonoBehaviour
{
	[SerializeField]
	ShopController m_ShopController;

	[SerializeField]
	UISprite m_itemIcon;

	[SerializeField]
	UILabel m_itemTitle;

	[SerializeField]
	UILabel m_itemText;

	[SerializeField]
	UILabel m_price;

	[SerializeField]
	UILabel m_ConfrlmLabel;

	[SerializeField]
	UILabel m_PlaceLabel;

	/// <summary>
	/// Indexed by the item's EquipType and Type values.
	/// </summary>
	private string[] EquipType = {"","体","頭","肩","顔"};
	private string[] PowerType = {"","防御力","運","指揮力","破壊力"};


	private int m_itemIndex;
	private string m_itemName;

	public delegate void Comfirm(int itemIndex,string itemName);
	public delegate void Cancel();

	public event Comfirm comfirm;
	public event Cancel cancel;

	public void OnTap(Object obj)
	{
		switch (obj.name) {
		case "OK":
			comfirm(m_itemIndex,m_itemName);
			break;
		case "Cancel":
			if (cancel != null) {
				cancel();
			}
			break;
		}
	}

	public void Create(string itemName,Comfirm ok,Cancel ng = null)
	{
		// Clearing first keeps a single confirm and cancel handler per opened item.
		comfirm = null;
		cancel = null;

		gameObject.SetActive(true);

		m_itemIcon.spriteName = itemName;

		comfirm += ok;
		// Adding a null ng leaves cancel null, so OnTap checks it before calling.
		cancel += ng;

		// For example, a name starting with "07" gives item index 7.
		int itemIndex = int.Parse(itemName.Substring(0,2));
		m_itemIndex = itemIndex;
		m_itemName = itemName;

		ItemParameterChild tmp = Parameter.instance.itemParam(itemIndex);

		SetConfirmLabel(PlayerParam.instance.BoughtItem[itemIndex],itemName);
		m_PlaceLabel.text = "装備箇所: " + EquipType[tmp.EquipType] + "  "
			+ PowerType[tmp.Type] + " : " + tmp.Power;
		m_itemTitle.text = tmp.Name;
		m_itemText.text = tmp.Introduction;
		StartCoroutine(SetOverflowMethod());
		m_price.text = tmp.Price.ToString() + "ポイント";


	}

	IEnumerator SetOverflowMethod()
	{
		// Waits one frame after the text is set before the label switches to growing its height.
		yield return 0;
		m_itemText.overflowMethod = UILabel.Overflow.ResizeHeight;
	}

	public void SetConfirmLabel(bool isBought,string itemName)
	{
		// An equipped item always gets the unequip prompt, whatever isBought says.
		if(PlayerParam.instance.CheckEquiping(itemName))
		{
			m_ConfrlmLabel.text = "装備を外しますか？";
		}else{
			m_ConfrlmLabel.text =  isBought 
				? "装備しますか？"
					: "このアイテムを買いますか？";
		}



	}
}
