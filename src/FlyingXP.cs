using UnityEngine;

/// <summary>
/// A "+xp" label that rises by way over time seconds from its start point, then removes its object.
/// </summary>
public class FlyingXP : MonoBehaviour
{
	private int			xp;
	private Vector2		start;
	private float		way;
	private float		time;
	private GUIStyle	style;
	private float		timer;
	
	public void Setup(int _xp, Vector2 _start, float _way, float _time, GUIStyle _style)
	{
		xp = _xp;
		start = _start;
		way = _way;
		time = _time;
		style = _style;
	}
	
	void Update ()
	{
		timer += Time.deltaTime;
		
		if (timer >= time)
			Destroy(gameObject);
	}
	
	void OnGUI ()
	{
		GuiScaling.SetScaling(true);
		GUI.Label(new Rect(start.x, start.y - way * Mathf.Clamp01(timer / time), style.fixedWidth, style.fixedHeight), "+" + xp.ToString(), style);
		GuiScaling.SetScaling(false);
	}
}
