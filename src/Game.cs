using System.IO;
using UnityEngine;

/// <summary>
/// Loads the savegame at start and saves it when the application pauses or quits.
/// </summary>
public class Game : MonoBehaviour
{
	void Start ()
	{
		Savegame.StartGame();
	}
	
	void OnApplicationPause (bool _pause)
	{
		if (_pause)
			Savegame.Save();
	}
	
	void OnApplicationQuit ()
	{
		Savegame.Save();
	}
	
	public static string GetPath(string _name)
	{
		return Path.Combine(Application.persistentDataPath, _name);
	}
	
	/// <summary>
	/// The main camera's screen point of a world position in scaled GUI space, y from the top.
	/// </summary>
	public static Vector2 WorldToScreenPoint(Vector3 _world)
	{
		Vector3 screen = Camera.main.WorldToScreenPoint(_world);
		
		return new Vector2(screen.x / GuiScaling.factor, (Screen.height - screen.y) / GuiScaling.factor);
	}
}
