/// <summary>
/// Loads an ItemStatus from the resource "Param/GravityVellariaParam" through JsonUtility when
/// constructed.
/// </summary>
public class ParamController
{
	public static ParamController instance;

	public ItemStatus itemStatus;

	public ParamController()
	{
		itemStatus = JsonUtility.LoadFromResources<ItemStatus>("Param/GravityVellariaParam");
	}
}
