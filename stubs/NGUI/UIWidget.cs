// Replaces NGUI's widgets (NGUI is a paid UI library that can't be had): UIWidget and the label,
// sprite and texture, as data (nothing is drawn).
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public int width = 100;
	public int height = 100;
	public Color color = Color.white;
	public Pivot pivot = Pivot.Center;

	/// <summary>
	/// The pivot's place in the rectangle, 0 to 1 from the bottom left.
	/// </summary>
	private Vector2 pivotOffset { get { return new Vector2((int)pivot % 3 * 0.5f, 1f - (int)pivot / 3 * 0.5f); } }

	public override Vector4 localRect
	{
		get
		{
			Vector2 o = pivotOffset;
			float x = -o.x * width, y = -o.y * height;
			return new Vector4(x, y, x + width, y + height);
		}
	}

	/// <summary>
	/// The rectangle's bounds in its own space.
	/// </summary>
	public Bounds CalculateBounds()
	{
		Vector4 r = localRect;
		return new Bounds(new Vector3((r.x + r.z) * 0.5f, (r.y + r.w) * 0.5f, 0f), new Vector3(width, height, 0f));
	}

	protected override void OnAnchor(float _left, float _bottom, float _right, float _top, bool _horizontal, bool _vertical)
	{
		Vector2 o = pivotOffset;
		Vector3 pos = cachedTransform.localPosition;
		if (_horizontal)
		{
			width = Mathf.RoundToInt(_right - _left);
			pos.x = _left + o.x * (_right - _left);
		}
		if (_vertical)
		{
			height = Mathf.RoundToInt(_top - _bottom);
			pos.y = _bottom + o.y * (_top - _bottom);
		}
		cachedTransform.localPosition = pos;
	}
}

public class UILabel : UIWidget
{
	public string text = "";
	public Font trueTypeFont;
	public int fontSize = 16;
}

public class UISprite : UIWidget
{
	public string spriteName = "";
	public float fillAmount = 1f;
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
}
