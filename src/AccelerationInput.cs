/*
 * Converts the device's sideways tilt (accelerometer x) into a signed steering value from -1 to 1
 * each frame. It also reports how the tilt changed over a short time window and since the previous
 * frame, using a sample list that Start seeds and Update ages, trims and extends.
 */
using System.Collections.Generic;

using UnityEngine;



/// <summary>
/// One accelerometer sample; time is its age in seconds, increased every frame rather than stored
/// as a timestamp.
/// </summary>
public class AccelerationValue
{
	public float time;
	public float value;
		
	public AccelerationValue(float time, float value)
	{
		this.time = time; this.value = value;
	}
}
	

public class AccelerationInput : MonoBehaviour 
{
	#region Public Members

	[HideInInspector]
	public float Value;					// the main input value
	[HideInInspector]
	public float DeltaAll;
	[HideInInspector]
	public float DeltaLast;
	#endregion

	#region Protected Members

	protected List<AccelerationValue> accelerationValues;
	/// <summary>
	/// Samples older than this many seconds are dropped from the front of the list, so DeltaAll
	/// spans roughly this window.
	/// </summary>
	protected float valueChangeTimeThreshold = 0.15f;
	protected float minThreshold = 0.05f;
	protected float maxThreshold = 0.2f;

	#endregion
	
	#region Unity Methods
	
	/// <summary>
	/// Without an accelerometer the component disables itself, so Update never runs; otherwise
	/// three zero samples give the first frame enough entries.
	/// </summary>
	private void Start()
	{
		if (!SystemInfo.supportsAccelerometer)
		{
			this.enabled = false;
		}
		else
		{
			this.accelerationValues = new List<AccelerationValue>();
			this.accelerationValues.Add (new AccelerationValue (0.0f, 0.0f));
			this.accelerationValues.Add (new AccelerationValue (0.0f, 0.0f));
			this.accelerationValues.Add (new AccelerationValue (0.0f, 0.0f));
		}
	}
	#endregion
	
	private void Update()
	{
		// updating deltatime
		foreach (AccelerationValue accelVal in this.accelerationValues)
		{
			accelVal.time += Time.deltaTime;
		}
		
		// remove unused values
		while (this.accelerationValues.Count > 3 && this.accelerationValues[0].time > this.valueChangeTimeThreshold)
		{
			// The loop stops once three samples remain, even if they are all stale, so the oldest
			// and previous entries always exist.
			this.accelerationValues.RemoveAt (0);
		}
		
		// add current value
		this.accelerationValues.Add (new AccelerationValue (0.0f, Input.acceleration.x));
		
		// only really go on if there are enough values
		if (this.accelerationValues.Count >= 3)
		{
			// define oldest, second most recent and most recent
			float acc_all = this.accelerationValues[0].value;
			float acc_last = this.accelerationValues[this.accelerationValues.Count-2].value;
			float acc_current = this.accelerationValues[this.accelerationValues.Count-1].value;

			// computing difference
			this.DeltaAll = acc_current - acc_all;
			this.DeltaLast = acc_current - acc_last;

			// value input
			float v = Mathf.Clamp(Mathf.Abs(Input.acceleration.x), this.minThreshold, this.maxThreshold);
			// Example: x = -0.125 gives v = 0.125, so (0.125 - 0.05) / 0.15 = 0.5 and Value
			// becomes -0.5; tilts under 0.05 read 0 and tilts over 0.2 read 1.
			float clampedValue = (v - this.minThreshold) / (this.maxThreshold - this.minThreshold);
		
			// applying the sign of the current tilt
			if (Input.acceleration.x < 0)
			{
				this.Value = -clampedValue;
			}
			else
			{
				this.Value = clampedValue;
			}
		}
	}
}
