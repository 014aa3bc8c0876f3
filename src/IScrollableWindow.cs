using UnityEngine;

/// <summary>
/// A window whose content group is dragged vertically with the mouse or a finger; buttons are locked while it drags.
/// </summary>
public abstract class IScrollableWindow : ISavedata
{
	public float		dragThreshold = 10f;
	
	public Rect			rectGroup;
	public float		scrolling;
	public bool			buttonLocked;
	
	private float		dragStart;
	private float		dragLast;
	
	protected virtual void Update()
	{
		// Screen y grows upwards, GUI y downwards, so a finger moving up scrolls the content up.
		float y = Input.mousePosition.y / GuiScaling.factor;
		
		if (Input.GetMouseButtonDown(0))
		{
			dragStart = y;
			dragLast = y;
			buttonLocked = false;
		}
		else if (Input.GetMouseButton(0))
		{
			scrolling = Mathf.Clamp(scrolling - (y - dragLast), Mathf.Min(0f, GuiScaling.scaledHeight - rectGroup.height), 0f);
			dragLast = y;
			
			if (Mathf.Abs(y - dragStart) > dragThreshold)
				buttonLocked = true;
		}
	}
}
