/*
 * Runs the shop screen: tapping an item opens the dialog with ComfirmDialog as its OK handler and
 * CloseDialog as its Cancel handler. On OK, an item already bought is toggled between equipped and
 * unequipped. An unbought item is bought only if the player has enough points, and the purchase is
 * saved. The stat and point labels are redrawn from PlayerParam after each change.
 */
using UnityEngine;

public class ShopController : MonoBehaviour
{
	static ShopController instance;

	[SerializeField]
	private ShopDialog dialog;

	[SerializeField]
	private UIAnchor anchor;

	[SerializeField]
	Notification m_Notification;

	[SerializeField]
	UILabel m_PointLabel;

	[SerializeField]
	UILabel m_DefenceLabel;

	[SerializeField]
	UILabel m_AttackLabel;

	[SerializeField]
	UILabel m_LeadlLabel;

	[SerializeField]
	UILabel m_LucklLabel;

	private float m_fDefence;

	private void Awake()
	{
		// A second controller destroys its own GameObject and returns, so only the first one sets
		// up the labels.
		if (instance != null) {
			Destroy(gameObject);
			return;
		}
		
		Time.timeScale = 1.0f;
        instance = this;

        // Equipment is applied before the labels are filled.
        PlayerParam.instance.SetEquip();

        UpdateLabels();
		
	}

	public void OnTap(Object Message)
	{
		// The tapped object's name becomes the item name; ShopDialog reads the item index from its
		// first two characters.
		dialog.Create(Message.name, ComfirmDialog, CloseDialog);
	}

	private void CloseDialog()
	{
		dialog.gameObject.SetActive(false);
	}

	public void BackToMenu()
	{
		// Parameters are saved before scene index 1 is loaded.
		PlayerParam.instance.SaveParam();
		Application.LoadLevel(1);
	}

	public void UpdateLabels()
	{
		m_PointLabel.text = "所持ポイント:" + PlayerParam.instance.Point;
		m_DefenceLabel.text = "防御力 :" + PlayerParam.instance.CheckItemParam(PlayerParam.PowerType.DEFENCE);
		m_AttackLabel.text = "破壊力 :" + PlayerParam.instance.CheckItemParam(PlayerParam.PowerType.DESTROY);
		m_LeadlLabel.text = "指揮力 :" + PlayerParam.instance.CheckItemParam(PlayerParam.PowerType.LEAD);
		m_LucklLabel.text = "運    :" + PlayerParam.instance.CheckItemParam(PlayerParam.PowerType.LUCK);
	}

	void ComfirmDialog(int itemIndex, string itemName)
	{
		bool isBought = PlayerParam.instance.BoughtItem[itemIndex];

		ItemParameterChild tmp = Parameter.instance.itemParam(itemIndex);

		if(isBought)
		{
			// The notice is chosen before Equip runs, so an equipped item reports removal and an
			// unequipped one reports equipping.
			string notice = PlayerParam.instance.CheckEquiping(itemName)
				? tmp.Name + "\nを外しました"
				: tmp.Name + "\nを装備しました";
			m_Notification.SetText(notice, Color.white);

			PlayerParam.instance.Equip(itemName,tmp.EquipType,false);
			dialog.gameObject.SetActive(false);

			UpdateLabels();

			return;
		}

		// Only a price above the points is rejected, so a price of 50 with 50 points succeeds and
		// leaves 0. The dialog stays open.
		if(tmp.Price>PlayerParam.instance.Point){

			m_Notification.SetText("ポイントが足りません", Color.red);
			return;
		}

		m_Notification.SetText(tmp.Name + "\nを買いました " , Color.yellow);

		PlayerParam.instance.BoughtItem[itemIndex] = true;
		// The prompt switches to the equip question, so a second OK on the open dialog equips the
		// item.
		dialog.SetConfirmLabel(true, itemName);
		PlayerParam.instance.Point -= tmp.Price;

		UpdateLabels();

		PlayerParam.instance.SaveParam();
	}
}
