using UnityEngine;

public class Snowglobe : MonoBehaviour {

	private ParticleSystem 	pSystem;
	public float minShakeDiff = 0.6f; 									// if the acceleration is higher than this, you will get snow
	public float maxShakeDiff = 0.6f;									// for faster shaking you will see even more snow
	public float minEmissionRate = 0;									// min-max, the range on how much snow you will see
	public float maxEmissionRate = 0;
	public float minShakeTime = 0.5f; 									// time how long particles stay visible after shaking
	
	Vector3 accOld;														// accelerometer input
	Vector3 acc;												
	float shakeTime;
	float shakeDiff;

	private Vector3 camOffset;
	
	private static bool instanceActive = false;							// if there are multiple snowglobes, all except one have to self-destroy.

	private float emissionRate;											// automatically increased and decreased
	
	public float startEmissionRateStart = 20.0f;						// with this initial start emission you will see a start low-snow when starting the game
	public float startEmissionDuration = 5.0f;
	public float startEmissionFade = 10.0f;
	private float startEmissionCounter;
	private float startEmissionRate;
	
	
	void Awake ()
	{
		pSystem = (ParticleSystem)gameObject.GetComponent(typeof(ParticleSystem));
		pSystem.enableEmission = false;		
		
		accOld = Input.acceleration;
		emissionRate = 0;
		
		startEmissionCounter = startEmissionDuration + startEmissionFade;
		
		// Only the first globe survives; the static flag is never reset, so later scenes get no
		// globe.
		if (instanceActive)
			Destroy(gameObject);
		
		instanceActive = true;
	}
	
	void FixedUpdate ()
	{
		// Reparented to the camera once, keeping its offset from the sleep camera so it moves with
		// the view.
		if (transform.parent == null && CamControl.instance != null)
		{
			GameObject camOffsetReference = GameObject.Find("Camera_Sleep");
			if (camOffsetReference != null)
			{
				camOffset = transform.position - camOffsetReference.transform.position;
				transform.parent = CamControl.instance.transform;
				transform.position = Vector3.zero;
				transform.localPosition = camOffset;
			}
		}
		
		//------- SHAKING ---------
		// for easier debugging use spacebar for max shaking
		if (Input.GetKey(KeyCode.Space))
			shakeDiff = maxShakeDiff;
		else
		{
			// calculate shaking amount
			acc = Input.acceleration;
			float diffX = Mathf.Abs (acc.x - accOld.x);
			float diffY = Mathf.Abs (acc.y - accOld.y);
			float diffZ = Mathf.Abs (acc.z - accOld.z);										
			
			float diffMax = Mathf.Max(Mathf.Max(diffX, diffY), diffZ);

			// Largest per-axis change per second; the gap from the previous step is divided by the
			// step length.
			shakeDiff = diffMax / Time.fixedDeltaTime;
			
			accOld = acc;
		}
		
		float emissionRateOld = emissionRate;
		
		// update start snow
		if (startEmissionCounter > 0)
		{
			startEmissionCounter -= Time.fixedDeltaTime;
			
			if (startEmissionCounter > startEmissionFade)
			{
				startEmissionRate = startEmissionRateStart;
			}
			else
			{
				// Fades linearly to zero, e.g. with fade 10 and 5 s left the rate is half of the
				// start rate.
				startEmissionRate = (startEmissionCounter / startEmissionFade) * startEmissionRateStart;
			}
		}
		else
			startEmissionRate = 0;
		
		// update snow amount
		if (shakeDiff >= minShakeDiff)
		{
			// Snow grows with shake strength above the threshold; maxShakeDiff equal to
			// minShakeDiff divides by zero.
			emissionRate = Mathf.Clamp(emissionRate + (maxEmissionRate - minEmissionRate) * ((shakeDiff - minShakeDiff) / (maxShakeDiff - minShakeDiff)) * Time.fixedDeltaTime, minEmissionRate, maxEmissionRate);
			pSystem.emissionRate = emissionRate;
		}
		else
			emissionRate -= maxEmissionRate * 0.33f * Time.fixedDeltaTime;
		
		// check start snow
		emissionRate = Mathf.Max(startEmissionRate, emissionRate);
		
		// disable or enable snow
		if (emissionRate > 0)
		{
			pSystem.emissionRate = emissionRate;
			
			// log
			if (emissionRateOld <= 0)
				FlurryHandler.LogEvent("SnowGlobe");
		}
		
		pSystem.enableEmission = (emissionRate > 0);
	}
}
