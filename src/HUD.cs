using UnityEngine;

public enum PopupType
{
	none,
	box_store
}

/// <summary>
/// Opens and closes the popups and draws the open one in the scaled GUI.
/// </summary>
public class HUD : MonoBehaviour
{
	private static PopupType	activePopup = PopupType.none;
	
	public static PopupType GetActivePopup()
	{
		return activePopup;
	}
	
	public static void OpenPopup(PopupType _type)
	{
		activePopup = _type;
		
		if (_type == PopupType.box_store)
			Store.OnShow(true);
	}
	
	public static void ClosePopup(PopupType _type)
	{
		if (activePopup == _type)
			activePopup = PopupType.none;
	}
	
	void OnGUI ()
	{
		if (activePopup == PopupType.box_store)
		{
			GuiScaling.SetScaling(true);
			Store.Draw(1f);
			GuiScaling.SetScaling(false);
		}
	}
}
