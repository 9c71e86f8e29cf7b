using UnityEngine;

/// <summary>
/// Width and height of a RectTransform as its sizeDelta (x is the width, y the height).
/// </summary>
public static class RectTransformUtils {

	public static void SetWidth(RectTransform rectTransform, float width) {
		rectTransform.sizeDelta = new Vector2(width, rectTransform.sizeDelta.y);
	}

	public static float GetHeight(this RectTransform rectTransform) {
		return rectTransform.sizeDelta.y;
	}

	public static void SetHeight(this RectTransform rectTransform, float height) {
		rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, height);
	}
}
