using UnityEngine;

/// <summary>
/// A script whose state goes into the savegame under its saveId; it registers with Savegame.AddClass.
/// </summary>
public abstract class ISavedata : MonoBehaviour
{
	public int		saveId;
	
	public abstract string GetSaveData();
	
	/// <summary>
	/// Version 0 with empty data means there is no save file.
	/// </summary>
	public abstract void SetSaveData(char _version, string _in);
}
