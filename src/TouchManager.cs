using UnityEngine.EventSystems;

public static class TouchManager {

	/// <summary>
	/// True when the pointer is over a UI object, so a tap there does not reach the level.
	/// </summary>
	public static bool IsPointerOverUIObject() {
		return EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
	}
}
