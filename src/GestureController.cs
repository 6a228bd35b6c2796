/*
 * Turns touch input, and the W/A/S/D/X keys, into swipe gestures and taps for the InputController
 * on the same GameObject. Awake first pushes the inspector settings into Gesture's shared static
 * fields, including an angle-bound table for four or eight directions. It then caches the input
 * interface and creates the per-finger Gesture map. Each Update, every touch is routed by phase to
 * a Gesture reused per fingerId, and key presses bypass Gesture and send ready-made gesture data
 * straight to the interface.
 */
using UnityEngine;
using System.Collections.Generic;

public class GestureController : MonoBehaviour {

	/// <summary>
	/// Set once in Awake from GetComponent&lt;InputController&gt;(), so an InputController must sit
	/// on the same GameObject before any input arrives.
	/// </summary>
	private IInputInterface _inputInterface;

	private bool pressed;

	/// <summary>
	/// One Gesture per finger id, created lazily by GetGesture and never removed, so a finger id's
	/// Gesture object is reused for every later touch with that id.
	/// </summary>
	Dictionary<int, Gesture> _gestures;


	/// <summary>
	/// Read only in Init, so changing it after Awake has no effect on the angle table or
	/// Gesture.TotalDirections.
	/// </summary>
	[SerializeField]
	private Gesture.GestureTotalDirections _totalDirections = Gesture.GestureTotalDirections.Eight;

	[SerializeField]
	private float _minimumAmplitude = .25f;

	[SerializeField]
	private float _horizontalAngleRange = 45f;

	[SerializeField]
	private float _verticalAngleRange = 45f;


	#region properties

	/// <summary>
	/// These setters only store the field; the direction table built in Awake is not rebuilt, and
	/// Gesture.MinimumAmplitude is not updated after Awake.
	/// </summary>
	public float MinimumAmplitude {
		get {
			return _minimumAmplitude;
		}

		set {
			_minimumAmplitude = value;
		}
	}

	public float HorizontalAngleRange {
		get {
			return _horizontalAngleRange;
		}

		set {
			_horizontalAngleRange = value;
		}
	}

	public float VerticalAngleRange {
		get {
			return _verticalAngleRange;
		}

		set {
			_verticalAngleRange = value;
		}
	}
	#endregion


	/// <summary>
	/// Writes static Gesture settings, which every Gesture instance shares, so it must run before
	/// any Gesture is started; Awake calls it first.
	/// </summary>
	void Init()
	{
		Gesture.MinimumAmplitude = _minimumAmplitude;
		Gesture.TotalDirections = _totalDirections;
		
		if (_totalDirections == Gesture.GestureTotalDirections.Eight)
		{
			InitAngleTable8();
		}
		else
		{
			InitAngleTable4();
		}
	}

	void InitAngleTable8()
	{
		// Sixteen floats holding eight lower/upper angle pairs, centred in order on 0, 45, 90,
		// 135, 180, -135, -90 and -45 degrees.
		float[] directionRanges = new float[16];
		float halfHorizontalValue = _horizontalAngleRange * .5f;
		float halfVerticalValue = _verticalAngleRange * .5f;
		// Splits whatever the vertical and horizontal sectors leave over among four diagonal
		// sectors, each 2 * diagonalValue wide, so all eight sectors sum to 360. With the defaults
		// of 45 and 45: (360 - 180) / 8 = 22.5, giving a 22.5..67.5 sector around 45.
		float diagonalValue = (360 - (_verticalAngleRange + _horizontalAngleRange) * 2) / 8;
		
		directionRanges[0] = -halfVerticalValue;
		directionRanges[1] = 0 + halfVerticalValue;
		
		directionRanges[2] = 45 - diagonalValue;
		directionRanges[3] = 45 + diagonalValue;
		directionRanges[4] = 90 - halfHorizontalValue;
		directionRanges[5] = 90 + halfHorizontalValue;
		directionRanges[6] = 135 - diagonalValue;
		directionRanges[7] = 135 + diagonalValue;
		
		// The sector around 180 wraps across ±180, so this pair has its lower bound greater than
		// its upper, e.g. 157.5 and -157.5 with the defaults.
		directionRanges[8] = 180 - halfVerticalValue;
		directionRanges[9] = -180 + halfVerticalValue;
		
		directionRanges[10] = -135 - diagonalValue;
		directionRanges[11] = -135 + diagonalValue;
		directionRanges[12] = -90 - halfHorizontalValue;
		directionRanges[13] = -90 + halfHorizontalValue;
		directionRanges[14] = -45 - diagonalValue;
		directionRanges[15] = -45 + diagonalValue;
		
		Gesture.DirectionRange = directionRanges;
	}

	/// <summary>
	/// Builds the same table as the eight-direction case, but only the four sectors around 0, 90,
	/// 180 and -90. Any gap between them, e.g. 45..67.5 with the defaults, is covered by no sector.
	/// </summary>
	void InitAngleTable4()
	{
		float[] directionRanges = new float[8];
		float halfHorizontalValue = _horizontalAngleRange * .5f;
		float halfVerticalValue = _verticalAngleRange * .5f;
		
		directionRanges[0] = -halfVerticalValue;
		directionRanges[1] = 0 + halfVerticalValue;
		directionRanges[2] = 90 - halfHorizontalValue;
		directionRanges[3] = 90 + halfHorizontalValue;
		directionRanges[4] = 180 - halfVerticalValue;
		directionRanges[5] = -180 + halfVerticalValue;
		directionRanges[6] = -90 - halfHorizontalValue;
		directionRanges[7] = -90 + halfHorizontalValue;
		
		Gesture.DirectionRange = directionRanges;
	}
	
	/// <summary>
	/// Init must run before GetGesture, since each new Gesture is built with the interface and uses
	/// the static settings.
	/// </summary>
	public void Awake() 
	{
		Init();

		_inputInterface = GetComponent<InputController>();

		_gestures = new Dictionary<int, Gesture>();
	}

	/// <summary>
	/// Returns the cached Gesture for the id, or creates and stores one bound to the current input
	/// interface. A duplicate id therefore never creates a second Gesture.
	/// </summary>
	Gesture GetGesture(int id)
	{
		Gesture result;
		if(_gestures.TryGetValue(id, out result))
		{
			return result;
		}

		result = new Gesture(_inputInterface);
		_gestures.Add(id,result);

		return result;
	}
	
	public void Update() 
	{
		HandleMultiTouch();
		HandleKeyboard();
	}

	/// <summary>
	/// Each key sends a finished GestureData straight to the interface, bypassing Gesture. Each is
	/// tagged as four-direction, with 0 for up, 90 for right, 180 for down and 270 for left.
	/// </summary>
	void HandleKeyboard()
	{
		if(Input.GetKeyDown (KeyCode.W))
		{
			// GestureData is a struct local, so every field must be assigned before it is passed;
			// a new field on it must be set in each block here.
			Gesture.GestureData data;

			data.angle = 0;
			data.direction = RunnerEnums.Direction.Up;
			data.totalDirections = Gesture.GestureTotalDirections.Four;
			_inputInterface.HandleGesture(data);
		}

		if(Input.GetKeyDown (KeyCode.S))
		{
			Gesture.GestureData data;

			data.angle = 180;
			data.direction = RunnerEnums.Direction.Down;
			data.totalDirections = Gesture.GestureTotalDirections.Four;
			_inputInterface.HandleGesture(data);
		}

		if(Input.GetKeyDown (KeyCode.A))
		{
			Gesture.GestureData data;
			
			data.angle = 270;
			data.direction = RunnerEnums.Direction.Left;
			data.totalDirections = Gesture.GestureTotalDirections.Four;
			_inputInterface.HandleGesture(data);
		}
		
		if(Input.GetKeyDown (KeyCode.D))
		{
			Gesture.GestureData data;
			
			data.angle = 90;
			data.direction = RunnerEnums.Direction.Right;
			data.totalDirections = Gesture.GestureTotalDirections.Four;
			_inputInterface.HandleGesture(data);
		}

		if(Input.GetKeyDown (KeyCode.X))
		{
			// The tap goes through InputController.HandleTap, which forwards it only when the
			// UICamera raycast at that point hits nothing.
			_inputInterface.HandleTap(Vector2.zero);
		}
	}

	/// <summary>
	/// Uses Gesture id 0, the same dictionary entry as touch finger 0. pressed carries the button
	/// state across frames, so Start runs once per press, Process runs on each held frame and End
	/// runs on release.
	/// </summary>
	void HandleMouse()
	{
		if (Input.GetButton("Fire1")) 
		{
			Vector2 mousePosition  = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
			if (!pressed) 
			{
				//start
				GetGesture(0).Start(mousePosition);

				pressed = true;
			}
			else
			{
				GetGesture(0).Process(mousePosition);
			}
		} 
		else
		{
			if(pressed)
			{
				pressed = false;

				Vector2 mousePosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
				GetGesture(0).End(mousePosition);
			}
		}
	}


	void HandleMultiTouch()
	{
		if(Input.touchCount == 0)
		{
			return;
		}

		for(int i = 0; i < Input.touchCount; ++i)
		{
			Touch touch = Input.GetTouch(i);
			Gesture gesture = GetGesture(touch.fingerId);
			// Phases not listed here, such as Stationary, leave the Gesture untouched for that
			// frame.
			switch(touch.phase)
			{
					case TouchPhase.Began:
					gesture.Start(touch.position);
					break;
					
					case TouchPhase.Moved:
					gesture.Process(touch.position);
					break;

					case TouchPhase.Ended:
					gesture.End(touch.position);
					break;

					case TouchPhase.Canceled:
					gesture.Cancel();
					break;
			}		
		}
	}
}
