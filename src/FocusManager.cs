using UnityEngine;

/// <summary>
/// One object at a time holds the focus; a request is handed on in the next frame when none is held, by sending
/// "OnGetFocus" to the object.
/// </summary>
public class FocusManager : MonoBehaviour
{
	private static GameObject	focus;
	private static GameObject	requested;
	
	public static void RequestFocus(GameObject _object)
	{
		requested = _object;
	}
	
	public static void ReleaseFocus()
	{
		focus = null;
	}
	
	void Update ()
	{
		if (focus == null && requested != null)
		{
			focus = requested;
			requested = null;
			focus.SendMessage("OnGetFocus");
		}
	}
}
