using UnityEngine;

/// <summary>
/// Class managing all mechanics involved in clouds and ship.
/// </summary>
public class Clouds : JellySingleton<Clouds, Clouds>
{

	/*
	 * properties
	 */

	// defines if ship is active (dont play animation)

	public bool IsShipActive
	{
		get
		{
			return _isShipActive;
		}

		set
		{
			_isShipActive = value;
			// Setting the flag also shows or hides the ship object, so Update stops rotating it
			// and it disappears from view together.
			Ship.gameObject.SetActive(_isShipActive);
		}
	}

	/*
	 * public fields
	 */

	// links to background clouds
	public Transform BackClouds; 
	// links to foregound clouds
	public Transform FrontClouds;
	// links to ship
	public Transform Ship;
	// how fast back clouds rotate
	public float BackCloudsMovement = 0.4f; 
	// how fast front clouds rotate
	public float FrontCloudsMovement = 1.0f; 
	// how fast ship moves
	public float ShipMovement = 0.6f;
	// to avoid gap with reseted clouds materials
	public bool ReverseMoveDirection;
	/*
	 * private fields
	 */ 
	// is ship active
	private bool _isShipActive; 
	// assigment of internal value
	private float _initialBackCloudsMovement;

	// assigment of internal value
	private float _initialFrontCloudsMovement;
	private ValueToTween _frontCloudsTween;
	private ValueToTween _backCloudsTween;

	// Use this for initialization
	void Start () 
	{
		// save initial speeds
		_initialBackCloudsMovement = BackCloudsMovement;
		// Kept so ResetSpeed can tween back to the inspector speeds after ChangeSpeed has altered
		// them.
		_initialFrontCloudsMovement = FrontCloudsMovement;

		// subscribe to receive each tick on the speed changes
		_frontCloudsTween = FrontClouds.GetComponent<ValueToTween>();
		// The tweens are optional here, but ChangeSpeed and ResetSpeed use them without a null
		// check, so both need a ValueToTween on the cloud objects.
		if(_frontCloudsTween != null)
		{
			_frontCloudsTween.OnValueChanged += OnFrontCloudsValueChanged;
		}

		// subscribe to receive each tick on the speed changes
		_backCloudsTween = BackClouds.GetComponent<ValueToTween>();
		if(_backCloudsTween != null)
		{
			_backCloudsTween.OnValueChanged += OnBackCloudsValueChanged;
		}

		// set rendering order explicitly 
		// to avoid conflicts with island (underwater scene)
		BackClouds.GetComponentInChildren<Renderer>().material.renderQueue++;
		// Raising the queue by 1, 2 and 3 draws back clouds, then front clouds, then the ship,
		// each after the island material.
		FrontClouds.GetComponentInChildren<Renderer>().material.renderQueue+=2;
		Ship.GetComponentInChildren<Renderer>().material.renderQueue+=3;

		IsShipActive = true;
	}

	// assigns back clouds speed to background clouds 
	private void OnBackCloudsValueChanged(float currentValue)
	{
		BackCloudsMovement = currentValue;
	}

	// assigns front clouds speed to foreground clouds 
	private void OnFrontCloudsValueChanged(float currentValue)
	{
		FrontCloudsMovement = currentValue;
	}

	// Update is called once per frame
	void Update () 
	{
		// Speeds are in degrees per second; at 0.4 and 60 frames per second the back clouds turn
		// about 0.0067 degrees per frame.
		float speedMultiplier = Time.deltaTime;

		if(ReverseMoveDirection)
		{
			FrontClouds.Rotate(0,-(FrontCloudsMovement * speedMultiplier),0);
			BackClouds.Rotate(0,-(BackCloudsMovement * speedMultiplier),0);
		}
		else
		{			
			FrontClouds.Rotate(0,FrontCloudsMovement * speedMultiplier,0);
			BackClouds.Rotate(0,BackCloudsMovement * speedMultiplier,0);
		}

		// ship moves back (against back clouds)
		if(IsShipActive)
		{
			// The ship always turns opposite to the unreversed cloud direction, whatever
			// ReverseMoveDirection says.
			Ship.Rotate(0,-(this.ShipMovement * speedMultiplier),0);
		}
	}

	/// <summary>
	/// Changes the speed of clouds and defines clouds direction
	/// </summary>
	/// <param name="frontCloudsSpeed">
	/// Front clouds speed.
	/// </param>
	/// <param name="backCloudsSpeed">
	/// Back clouds speed.
	/// </param>
	/// <param name="reverse">
	/// Defines clouds direction. 
	/// true - cloud move forward (to avoid repeated animation mistake), false - backward.
	/// </param>
	public void ChangeSpeed(float frontCloudsSpeed, float backCloudsSpeed, bool reverse)
	{
		// Clears a pending ResetDirection from an earlier ResetSpeed so it cannot flip the
		// direction back after this change.
		_frontCloudsTween.OnTweenComplete = null;

		ReverseMoveDirection = reverse;

		_frontCloudsTween.Stop();
		_backCloudsTween.Stop();

		// Tweens start from the current speed, so a change during a running tween continues
		// smoothly instead of jumping.
		_frontCloudsTween.Play(FrontCloudsMovement, frontCloudsSpeed, 0.5f, Easing.EaseType.ExpoEaseOut, 0.0f);
		_backCloudsTween.Play(BackCloudsMovement, backCloudsSpeed, 0.5f, Easing.EaseType.ExpoEaseOut, 0.0f);
	}

	/// <summary>
	/// Resets the speed and returns direction to positive.
	/// </summary>
	public void ResetSpeed() 
	{
		// The direction is only restored once the front tween ends, so the clouds slow down before
		// they turn around.
		_frontCloudsTween.OnTweenComplete = ResetDirection;

		_frontCloudsTween.Stop();
		_backCloudsTween.Stop();

		_frontCloudsTween.Play(FrontCloudsMovement, _initialFrontCloudsMovement, 0.3f, Easing.EaseType.ExpoEaseOut, 0.0f);
		_backCloudsTween.Play(BackCloudsMovement, _initialBackCloudsMovement, 0.3f, Easing.EaseType.ExpoEaseOut, 0.0f);
	}

	private void ResetDirection()
	{
		ReverseMoveDirection = false;
	}

	public override void Init() {
	}
}
