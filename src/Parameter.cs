/// <summary>
/// Builds the item table from the resource "Param/ItemParameter"; only the first construction loads
/// it and sets instance. Items are found by index or by the number in a name's first two
/// characters, so "00_normal" maps to index 0, and any failure, such as an empty name, logs and
/// returns null.
/// </summary>
public class Parameter {

	public static Parameter instance;
	public ItemParameter itemParameter; 

	public Parameter()
	{
		if (instance != null) {
			return;
		}
		instance = this;
		itemParameter = JsonUtility.LoadFromResources<ItemParameter>("Param/ItemParameter");
	}
	

	public ItemParameterChild itemParam(int index)
	{
		return itemParameter.ItemParameterList[index];
	}

	public ItemParameterChild itemParam(string name)
	{
		try {
			int index = int.Parse(name.Substring(0, 2));
			return itemParam(index);
		}
		catch {
			UnityEngine.Debug.Log(name + "is not parsed");
		}
		return null;
	}
}
