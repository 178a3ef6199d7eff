/*
 * Drives a 2D camera that follows a tracked object with a velocity-dependent lead offset and zooms
 * out with speed and with height above ground. A boost effect also tints the background and rocks
 * the camera back and forth. FixedUpdate moves and zooms the camera, while Update runs the boost
 * tint and the rotation shake, which StartShakingRotation arms and ShakeRotation advances each
 * frame until its duration runs out. Other code can push a temporary extra offset or zoom by
 * setting a value together with its timer. RewindGetState and RewindSetState snapshot and restore
 * this state as a RewindableCameraman2D record.
 */
using System;
using UnityEngine;

public class Cameraman2D : MonoBehaviour, IRewindable
{
	/// <summary>
	/// Added to the target offset while AdditionalOffsetTimer is above 0.01 seconds, so set both
	/// together.
	/// </summary>
	[NonSerialized]
	public Vector2 AdditionalOffset = Vector2.zero;

	public Camera
		GameCamera;

	public GameObject CameraBackground;
	public SpriteRenderer BackgroundSprite;
	public Character Character;
	public Bike Bike;
	[NonSerialized]
	public bool IsSquare;

	/// <summary>
	/// Start sets this to Character unless Character is null, and FixedUpdate reads it without a
	/// null check, so it must be set before the first physics step.
	/// </summary>
	protected ICameraman2DObject objectToTrack;

	protected float followSpeedX;
	protected float followSpeedY;
	protected float maxDistance;
	protected Vector2 defaultOffset;
	/// <summary>
	/// offset eases toward targetOffset each physics step, and defaultOffset is the resting lead
	/// chosen in Start for the screen shape.
	/// </summary>
	protected Vector2 offset;
	protected Vector2 targetOffset;

	[NonSerialized]
	public float AdditionalOffsetTimer;

	[NonSerialized]
	public float AdditionalZoomOffset;

	[NonSerialized]
	public float AdditionalZoomOffsetTimer;

	/// <summary>
	/// Speed at which the speed zoom saturates, plus the zoom caps for speed and for height;
	/// minOrthographicSize is the camera's starting size.
	/// </summary>
	protected float maxSpeed = 71f;
	protected float maxOrthographicSizeDueToSpeed = 25f;
	protected float maxOrthographicSizeDueToDistance = 32f;
	protected float minOrthographicSize;
	protected float targetOrthographicSize;

    protected bool isShakingRotation;
    public float shakeRotationSpeedInSec;
    protected float shakeRotationDurationInSec;
    public float shakeRotationMaxDeg;
    /// <summary>
    /// Shake state: the accumulated shake angle, the current swing target, and the signed step
    /// toward that target measured when it was picked.
    /// </summary>
    protected float currentRotationShakeValue, rotationShakeTargetValue, rotationDelta;
    protected Camera rotationShakeTargetCam;

    /// <summary>
    /// When a shake is already running it is stopped first, which also zeroes the camera rotation
    /// before the new shake begins.
    /// </summary>
    public void StartShakingRotation(Camera cam, float duration, float maxRotZ, float shakeSpeedInSec)
    {
        if (isShakingRotation)
        {
            StopShakingRotation(cam);
        }
        rotationShakeTargetCam = cam;
        shakeRotationDurationInSec = duration;
        shakeRotationMaxDeg = maxRotZ;
        this.shakeRotationSpeedInSec = shakeSpeedInSec;

        currentRotationShakeValue = 0f;
        rotationShakeTargetValue = 0f;
        isShakingRotation = true;
    }

    /// <summary>
    /// Called every frame from Update with the shake fields as arguments. Swings alternate sides:
    /// after a negative target a new one is drawn from 0 to maxRotZ, otherwise from -maxRotZ to 0.
    /// The shake value moves by rotationDelta spread over singleShakeDuration seconds, so a 0.2
    /// degree delta with a 0.02 s duration turns at 10 degrees per second.
    /// </summary>
    protected void ShakeRotation(Camera cam, float currentRotationValue, float rotationTargetValue, float maxRotZ, float singleShakeDuration)
    {
        if (isShakingRotation && cam != null)
        {
            shakeRotationDurationInSec -= Time.deltaTime;

            if (shakeRotationDurationInSec > 0f)
            {
                // A new target is picked on the first step, when the delta is zero, or once the
                // direction to the current target no longer matches the stored step, meaning the
                // target has been passed.
                if ((rotationDelta == 0f) || !Mathf.Approximately(Mathf.Sign(Mathf.DeltaAngle(currentRotationValue, rotationTargetValue)), Mathf.Sign(rotationDelta)))
                {
                    // find next shake value
                    if (rotationShakeTargetValue < 0f)
                    {
                        rotationTargetValue = UnityEngine.Random.Range(0f, maxRotZ);
                    }
                    else
                    {
                        rotationTargetValue = UnityEngine.Random.Range(-maxRotZ, 0f);
                    }

                    this.rotationShakeTargetValue = rotationTargetValue;
                    this.rotationDelta = Mathf.DeltaAngle(currentRotationValue, rotationTargetValue);
                }

                // Removes the shake already applied so the new shake value is added to the
                // unshaken angle instead of stacking.
                float preShakeZRotation = cam.transform.eulerAngles.z - currentRotationShakeValue;
                currentRotationShakeValue += rotationDelta * Time.deltaTime / singleShakeDuration;

                var nextAngles = cam.transform.eulerAngles;
                nextAngles.z = preShakeZRotation + Mathf.Clamp(currentRotationShakeValue, -maxRotZ, maxRotZ);
                // DeltaAngle maps the Euler angle into -180..180 before clamping, so 359.9 becomes
                // -0.1 rather than being clamped to maxRotZ.
                nextAngles.z = Mathf.Clamp(Mathf.DeltaAngle(0f, nextAngles.z), -maxRotZ, maxRotZ);
                cam.transform.eulerAngles = nextAngles;
            }
            else
            {
                StopShakingRotation(cam);
                cam.transform.eulerAngles = Vector3.zero;
            }
        }
    }

    /// <summary>
    /// Resets the camera rotation to zero rather than undoing only the shake, and clears the target
    /// camera, so ShakeRotation does nothing until the next start.
    /// </summary>
    public void StopShakingRotation(Camera cam)
    {
        isShakingRotation = false;
        if (cam != null)
        {
            cam.transform.eulerAngles = Vector3.zero;
        }
        rotationShakeTargetCam = null;
        shakeRotationDurationInSec = 0f;
        shakeRotationMaxDeg = 0f;
        shakeRotationSpeedInSec = 0f;
        currentRotationShakeValue = 0f;
        rotationShakeTargetValue = 0f;
    }

    public bool BoostEffectEnabled;
    protected InputASR boostBackgroundColorASR;
    /// <summary>
    /// Tint blended into the background as the boost ASR value goes from 0 to 1.
    /// </summary>
    protected Color32 boostBackgroundColor = new Color(234f/255f, 188f/255f, 188f/255f);
    /// <summary>
    /// Used as the single-swing duration in seconds and the maximum angle in degrees for the boost
    /// shake.
    /// </summary>
    protected float boostRotShakeSpeed = 0.02f;
    protected float boostRotShakeMaxAngle = 0.2f;

    public void SetObjectToTrack (ICameraman2DObject obj)
    {
        objectToTrack = obj;
    }

    void Start()
    {
        if (Character != null)
        {
            objectToTrack = Character;
        }

        // Square screens get a smaller, lower lead offset here and 4 extra units of zoom in
        // FixedUpdate.
        IsSquare = Utils.isSquareScreen();

        followSpeedX = 0.4f;
        followSpeedY = 0.3f;
        
        if (IsSquare)
        {
            offset = defaultOffset = new Vector2(2.7f, -2f);
        }
        else
        {
            offset = defaultOffset = new Vector2(6f, 0f);
        }

		// The starting camera size is the zoom floor and the divisor for both offset scaling and
		// background scaling.
		minOrthographicSize = targetOrthographicSize = GameCamera.orthographicSize;

        // Update and both rewind methods use this object, so they depend on Start having run.
        if (boostBackgroundColorASR == null)
        {
            boostBackgroundColorASR = new InputASR(0f, 1f, 0.5f, 0.5f, false);
        }
    }
    void Update()
    {
        if (BoostEffectEnabled)
        {
            if (!isShakingRotation)
            {
                // A 999 second duration keeps the shake going while boost stays on; turning boost
                // off stops it on the next frame.
                StartShakingRotation(GameCamera, 999f, boostRotShakeMaxAngle, boostRotShakeSpeed); // shake ~ all the time
            }
        }
        else
        {
            // Runs every frame while boost is off, which holds the camera rotation at zero.
            StopShakingRotation(GameCamera);
        }

        boostBackgroundColorASR.On = BoostEffectEnabled;
        boostBackgroundColorASR.Update();

        // Lerp clamps the ASR value to 0..1: white at 0, full boost tint at 1.
        BackgroundSprite.color = Color.Lerp(Color.white, boostBackgroundColor, boostBackgroundColorASR.Value);

        // Does nothing when no shake is armed or the target camera is null.
        this.ShakeRotation(rotationShakeTargetCam, currentRotationShakeValue, rotationShakeTargetValue, shakeRotationMaxDeg, shakeRotationSpeedInSec);
    }
    void FixedUpdate()
    {
        // Skips all following and zooming while the tracked object is inactive, leaving the camera
        // where it was.
        if (objectToTrack.gameObject.activeInHierarchy)
        {
            var cameraPos = GameCamera.transform.position;
            var trackedObjPos = objectToTrack.GetTorso().transform.TransformPoint(new Vector3(0f, 0f, 0f));

			// The target is rebuilt from the default each step, then any speed above 5 overrides
			// part of it: moving left sets x to -2, and rising or falling sets y to 2 or -2.
			targetOffset = defaultOffset;

            // Every branch sets the same rate, so the offset closes 0.5% of the remaining gap per
            // physics step in all cases.
            float offsetLerpSpeed = 0.005f;

            if (objectToTrack.VelocityVector.x < -5)
            {
                offsetLerpSpeed = 0.005f;
                targetOffset.x = -2f;
            }

            if (objectToTrack.VelocityVector.y > 5)
            {
                offsetLerpSpeed = 0.005f;
                targetOffset.y = 2f;
            }
            if (objectToTrack.VelocityVector.y < -5)
            {
                offsetLerpSpeed = 0.005f;
                targetOffset.y = -2f;
            }

            // The timer counts down only while tracking runs; at 0.01 or below the extra offset is
            // ignored but not cleared.
            if (AdditionalOffsetTimer > 0.01f)
            {
                AdditionalOffsetTimer -= Time.deltaTime;
                targetOffset += AdditionalOffset;
            }

            offset = Vector2.Lerp(offset, targetOffset, offsetLerpSpeed);

            // The lead grows with zoom: at twice the starting size it is twice as far in world
            // units.
            trackedObjPos.x += offset.x * this.GameCamera.orthographicSize / minOrthographicSize;
			trackedObjPos.y += offset.y * this.GameCamera.orthographicSize / minOrthographicSize;

            var deltaToCam = trackedObjPos - cameraPos;

            // The camera closes 40% of the horizontal gap and 30% of the vertical gap each physics
            // step.
            cameraPos.x += deltaToCam.x * followSpeedX;
            cameraPos.y += deltaToCam.y * followSpeedY;

            GameCamera.transform.position = cameraPos;

            float orthoSizeDueToSpeed = minOrthographicSize;
			float orthoSizeDueToDistance = minOrthographicSize;

			// Linear zoom with speed: with a starting size of 10, speed 35.5 gives 10 + 15 * 0.5 =
			// 17.5, and speeds of 71 or more reach 25.
			orthoSizeDueToSpeed = minOrthographicSize + (maxOrthographicSizeDueToSpeed - minOrthographicSize) * (Mathf.Clamp(objectToTrack.Velocity, 0f, maxSpeed) / maxSpeed);
			orthoSizeDueToSpeed = Mathf.Min (orthoSizeDueToSpeed, maxOrthographicSizeDueToSpeed);

			// The Bike field, not the tracked object, decides whether the height zoom applies, so
			// Bike must be assigned.
			if (!this.Bike.IsTouchingGround)
			{
				// Simplifies to distance to ground plus 8, capped at 32; while grounded this stays
				// at the starting size.
				orthoSizeDueToDistance = minOrthographicSize * (objectToTrack.DistanceToGround / minOrthographicSize) + 8;
				orthoSizeDueToDistance = Mathf.Min (orthoSizeDueToDistance, maxOrthographicSizeDueToDistance);
			}

			// The larger of the speed zoom and the height zoom wins.
			targetOrthographicSize = Mathf.Max (orthoSizeDueToSpeed, orthoSizeDueToDistance);

			if (AdditionalZoomOffsetTimer > 0.01f)
			{
				AdditionalZoomOffsetTimer -= Time.deltaTime;
				targetOrthographicSize += AdditionalZoomOffset;
			}

			if (IsSquare)
			{
				targetOrthographicSize += 4f;
			}

			// Closes one thirtieth of the gap per step and rescales the background only when the
			// size actually changes; gaps within 0.01 are left alone.
			if (Math.Abs (targetOrthographicSize - GameCamera.orthographicSize) > 0.01)
			{
				GameCamera.orthographicSize += (targetOrthographicSize - GameCamera.orthographicSize) / 30;
				scaleBgToFitCamSize ();
			}
        }
    }

	/// <summary>
	/// Scales background so it's size adapts to camera size (and no black gaps appear).
	/// </summary>
	protected void scaleBgToFitCamSize() {
		// Scale is relative to the starting size, so a size of 20 against a starting size of 10
		// doubles the background.
		float scale = GameCamera.orthographicSize / minOrthographicSize;
		CameraBackground.transform.localScale = new Vector3(scale, scale, 1);
	}

    #region Rewind

    /// <summary>
    /// Expects a RewindableCameraman2D; any other object makes the cast null and the first field
    /// read throws. It sets the camera size directly and re-derives the background scale and tint
    /// so the restored state shows at once.
    /// </summary>
    public void RewindSetState(object state)
    {
        RewindableCameraman2D s = state as RewindableCameraman2D;

        offset = s.Offset;
        targetOffset = s.TargetOffset;
        
        AdditionalOffset = s.AdditionalOffset;
        AdditionalOffsetTimer = s.AdditionalOffsetTimer;
        
        AdditionalZoomOffset = s.AdditionalZoomOffset;
        AdditionalZoomOffsetTimer = s.AdditionalZoomOffsetTimer;

        targetOrthographicSize = s.TargetOrthographicSize;
        
        // A shake resumes only if a shake camera is still set; the shake angle and target are not
        // in the record and keep their current values.
        isShakingRotation = s.IsShakingRotation && rotationShakeTargetCam != null;

        BoostEffectEnabled = s.BoostEffectEnabled;

		GameCamera.orthographicSize = s.GameCameraOrthographicsSize;

		scaleBgToFitCamSize();

        boostBackgroundColorASR.SetPhaseAndValue(s.BoostBackgroundColorASRPhase, s.BoostBackgroundColorASRValue);
        BackgroundSprite.color = Color.Lerp(Color.white, boostBackgroundColor, boostBackgroundColorASR.Value);
    }

	/// <summary>
	/// Builds a new record on each call; the camera position, tracked object and shake angles are
	/// not captured.
	/// </summary>
	public object RewindGetState() {
        return new RewindableCameraman2D
        (
            offset,
            targetOffset,
            AdditionalOffset,
            AdditionalOffsetTimer,
            AdditionalZoomOffset,
            AdditionalZoomOffsetTimer,
            targetOrthographicSize,
            isShakingRotation,
            BoostEffectEnabled,
            GameCamera.orthographicSize,
            boostBackgroundColorASR.Value,
            boostBackgroundColorASR.Phase
        );
	}

    /// <summary>
    /// Holds one camera snapshot; the constructor takes the fields in the same order that
    /// RewindGetState passes them.
    /// </summary>
    public class RewindableCameraman2D
    { // do not serialize
        public Vector2 Offset;
        public Vector2 TargetOffset;

        public Vector2 AdditionalOffset;
        public float AdditionalOffsetTimer;

        public float AdditionalZoomOffset;
        public float AdditionalZoomOffsetTimer;

        public float TargetOrthographicSize;
        public bool IsShakingRotation;

        public bool BoostEffectEnabled;
        public float GameCameraOrthographicsSize;
        public float BoostBackgroundColorASRValue;
        public InputASR.Phases BoostBackgroundColorASRPhase;

        public RewindableCameraman2D(Vector2 offset, Vector2 targetOffset, Vector2 additionalOffset, float additionalOffsetTimer, float additionalZoomOffset, float additionalZoomOffsetTimer, float targetOrthographicSize, bool isShakingRotation, bool boostEffectEnabled, float gameCameraOrthographicsSize, float boostBackgroundColorASRValue, InputASR.Phases boostBackgroundColorASRPhase)
        {
            this.Offset = offset;
            this.TargetOffset = targetOffset;
            this.AdditionalOffset = additionalOffset;
            this.AdditionalOffsetTimer = additionalOffsetTimer;
            this.AdditionalZoomOffset = additionalZoomOffset;
            this.AdditionalZoomOffsetTimer = additionalZoomOffsetTimer;
            this.TargetOrthographicSize = targetOrthographicSize;
            this.IsShakingRotation = isShakingRotation;
            this.BoostEffectEnabled = boostEffectEnabled;
            this.GameCameraOrthographicsSize = gameCameraOrthographicsSize;
            this.BoostBackgroundColorASRValue = boostBackgroundColorASRValue;
            this.BoostBackgroundColorASRPhase = boostBackgroundColorASRPhase;
        }

        /// <summary>
        /// Lists every field, one per line.
        /// </summary>
        public override string ToString()
        {
            return
                " * RewindableCameraman2DRecord\n" +
                "    - Offset: " + this.Offset + "\n" +
                "    - TargetOffset: " + this.TargetOffset + "\n" +
                "    - AdditionalOffset: " + this.AdditionalOffset + "\n" +
                "    - AdditionalOffsetTimer: " + this.AdditionalOffsetTimer + "\n" +
                "    - AdditionalZoomOffset: " + this.AdditionalZoomOffset + "\n" +
                "    - AdditionalZoomOffsetTimer: " + this.AdditionalZoomOffsetTimer + "\n" +
                "    - TargetOrthographicSize: " + this.TargetOrthographicSize + "\n" +
                "    - IsShakingRotation: " + this.IsShakingRotation + "\n" +
                "    - BoostEffectEnabled: " + this.BoostEffectEnabled + "\n" +
                "    - GameCameraOrthographicsSize: " + this.GameCameraOrthographicsSize + "\n" +
                "    - BoostBackgroundColorASRValue: " + this.BoostBackgroundColorASRValue + "\n" +
                "    - BoostBackgroundColorASRPhase: " + this.BoostBackgroundColorASRPhase + "\n";

        }
    }
    #endregion
}
