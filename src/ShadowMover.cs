/*
 * Each frame, copies one transform's position and another's rotation onto this object, after
 * flipping layer bit 10 in the projector's ignoreLayers mask.
 */
using UnityEngine;

public class ShadowMover : MonoBehaviour 
{
	public Transform		transformDog;
	public Transform		transformDogBack;
	
	void Start ()
	{
		GameObject go = GameObject.Find("projector");
		
		if (go != null)
		{
			Projector proj = (Projector)go.GetComponent(typeof(Projector));
			
			if (proj != null)
			{
				proj.ignoreLayers ^= (1<<10);
			}
		}
	}

	void Update () 
	{
		if (transformDog != null)
		{
			transform.position = transformDogBack.position;
			transform.rotation = transformDog.rotation;
		}
	}
}
