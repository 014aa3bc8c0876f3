using UnityEngine;

/// <summary>
/// The camera's behaviour; other scripts reach the camera through instance.
/// </summary>
public class CamControl : MonoBehaviour
{
	public static CamControl	instance;
	
	void Awake ()
	{
		instance = this;
	}
}
