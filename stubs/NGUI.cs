// Stand-in for the NGUI widgets the scripts use; nothing is drawn.
using UnityEngine;

public class UILabel : MonoBehaviour
{
	public enum Overflow
	{
		ShrinkContent,
		ResizeHeight
	}

	public string text = "";
	public Color color = Color.white;
	public Overflow overflowMethod;

	public float alpha
	{
		get { return color.a; }
		set { color = color with { a = value }; }
	}
}

public class UISprite : MonoBehaviour
{
	public string spriteName;
}

public class UISlider : MonoBehaviour
{
	public float value;
}

public class UIAnchor : MonoBehaviour {}
