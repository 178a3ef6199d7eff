/*
 * Shows a ghost bike: it spins the wheels, toggles a booster and a player name label, and fades
 * every part with one alpha. It implements ICameraman2DObject so a Cameraman2D can follow it,
 * estimating velocity from position samples and distance to ground with a downward raycast.
 */
using Extensions;
using UnityEngine;
using UnityEngine.UI;

public class GhostBike : MonoBehaviour, ICameraman2DObject
{
	[SerializeField]
	protected GameObject
		Bike,
		FrontWheel,
		BackWheel,
		Booster;

	[SerializeField]
	protected TMPro.TextMeshProUGUI PlayerNameLbl;

	public Sprite[] GhostSprites;

	[HideInInspector]
	public bool RotateWheels, ShowBooster;

	[HideInInspector]
	public string PlayerName;

	protected float _velocityTimer;
	protected Vector2 _lastPos = Vector2.zero;
	protected Vector2 _velocityVector = Vector2.zero;

	void Update ()
	{
		// Both wheels take the front wheel's angle and turn 720 degrees a second, so they stay in
		// step.
		if (RotateWheels && Velocity > 0.01f)
		{
			float wheelSpeed = 720f;
			Vector3 localRot = FrontWheel.transform.localEulerAngles;
			localRot.z -= wheelSpeed * Time.deltaTime;

			FrontWheel.transform.localEulerAngles = localRot;
			BackWheel.transform.localEulerAngles = localRot;
		}

		Booster.SetActive (ShowBooster);
		PlayerNameLbl.gameObject.SetActive (PlayerName != null);

		if (PlayerName != null)
		{
			PlayerNameLbl.text = PlayerName;
		}

		// Velocity is sampled every 0.2 s as displacement times 0.2 * 21 = 4.2, so 1 unit moved
		// gives 4.2. The first sample measures from the origin because _lastPos starts at zero.
		if (_velocityTimer <= 0)
		{
			_velocityTimer = 0.2f;

			_velocityVector.x = (transform.position.x - _lastPos.x) * 0.2f * 21;
			_velocityVector.y = (transform.position.y - _lastPos.y) * 0.2f * 21;

			_lastPos.x = transform.position.x;
			_lastPos.y = transform.position.y;
		}
		else
		{
			_velocityTimer -= Time.deltaTime;
		}
	}

	public void SetBikeNr (int bikeNr)
	{
		// Bike numbers start at 1, so bike 1 uses GhostSprites[0].
		Bike.GetComponent<SpriteRenderer>().sprite = GhostSprites[bikeNr - 1];
	}

	public void SetAlpha(float alpha)
	{
		setAlpha(Bike, alpha);
		setAlpha(FrontWheel, alpha);
		setAlpha(BackWheel, alpha);
		setAlpha(Booster, alpha);

		PlayerNameLbl.SetAlpha(alpha);
	}

	/// <summary>
	/// Every part passed here needs a SpriteRenderer.
	/// </summary>
	protected void setAlpha (GameObject gameObject, float alpha)
	{
		gameObject.GetComponent<SpriteRenderer>().SetAlpha(alpha);
	}

	public Vector2 VelocityVector {
		get { return _velocityVector; }
	}

	public float DistanceToGround { 
		get { 
			float dist = 0f;
			if (gameObject.activeInHierarchy)
			{
				// Casts 200 units straight down from the object's origin against the two ground
				// layers; a miss yields 0, as does an inactive object.
				dist = Physics2D.Raycast(transform.TransformPoint(0f, 0f, 0f), -Vector2.up, 200, (1 << LayerMask.NameToLayer("Ground")) | (1 << LayerMask.NameToLayer("GroundColliding"))).distance;
			}

			return dist; 
		}
	}

	public float Velocity {
		get { return VelocityVector.magnitude * 1f; }
	}

    /// <summary>
    /// The whole ghost stands in for the torso that the camera tracks.
    /// </summary>
    public GameObject GetTorso()
    {
        return this.gameObject;
    }

    Transform ICameraman2DObject.transform
    {
        get
        {
            return this.transform;
        }
    }
}
