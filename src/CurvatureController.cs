/*
 * Bends the rendered world through global shader values and ties animation playback speed to how
 * fast a source transform moves along z. Update measures the source's z movement each frame to set
 * _animSpeed, which is applied to every enabled animation state and to cross-fade times.
 * LateUpdate runs after that movement and sends the distortion values and the source's matrices to
 * shaders. EnableShader and DisableShader swap a pair of keywords and use _shaderEnabled so the
 * swap happens only when the state changes. In edit mode the effect runs only when
 * _activeInEditMode is set.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CurvatureController : Singleton<CurvatureController>
{
	[Range(-10, 10)]
	[SerializeField]
	private float _horizontalDistortion;

	[Range(-10, 10)]
	[SerializeField]
	private float _verticalDistortion;

	[SerializeField]
	private Transform _curveSourceTransform;

    [SerializeField]
    private bool _activeInEditMode;

	private bool _shaderEnabled;

    [SerializeField]
	private float _animationBaseSpeed = 10f;

	private float _animSpeed = 1;

	public void PlayAnimationClip(AnimationClip clip)
	{
		// The fade lasts half the clip's length times the current speed scale, e.g. a 2 s clip at
		// speed 1.5 fades over 1.5 s.
		animation.CrossFade(clip.name, (clip.length * 0.5f) * _animSpeed);
	}

	private Vector3 _lastSourcePosition;

	void OnEnable()
	{
		if (_curveSourceTransform != null) {
			// Starting from the current position keeps the first Update from measuring a jump from
			// the origin.
			_lastSourcePosition = _curveSourceTransform.position;
		}
	}

	void Update ()
	{
		if (_curveSourceTransform == null) {
			return;
		}
		var pos = _curveSourceTransform.position;
		var deltaZ = Mathf.Abs(pos.z - _lastSourcePosition.z);
		// Speed scale from how far the curve source moved along z this frame; moving at the base
		// speed per second gives 1, e.g. 0.5 units in 0.025 s with base 10 gives 2. A frame with
		// no time passed keeps the last speed.
		if (Time.deltaTime > 0f) {
			_animSpeed = deltaZ / (Time.deltaTime) / _animationBaseSpeed;
		}
		
		foreach(AnimationState state in animation) {
			if(state.enabled) {
				state.speed = _animSpeed;
			}
		}
		
		// Stored after the speed is computed so the next frame measures only its own movement.
		_lastSourcePosition = _curveSourceTransform.position;
	}

	void LateUpdate ()
	{
		// In the editor outside play mode, with the edit-mode flag off, the tint is reset to white
		// and the curvature keywords are switched off.
		if (!_activeInEditMode && !Application.isPlaying) {
			Shader.SetGlobalColor("_GlobalTintColor", Color.white);

			DisableShader();
			return;
		}

		EnableShader();
		
		// Inspector values from -10 to 10 become -0.01 to 0.01 for the shader, e.g. 5 gives 0.005.
		Shader.SetGlobalFloat("_HorizontalDistortion", _horizontalDistortion / 1000f);
		Shader.SetGlobalFloat("_VerticalDistortion", _verticalDistortion / 1000f);
		
		if (_curveSourceTransform != null) {
			// Without a source these matrices are not sent, so shaders keep whatever was last set.
			Shader.SetGlobalMatrix("_CurvatureMV", _curveSourceTransform.worldToLocalMatrix);
			Shader.SetGlobalMatrix("_CurvatureI_MV", _curveSourceTransform.localToWorldMatrix);
		}
	}

	void EnableShader()
	{
		// Because the flag starts false, the first EnableShader always sets the keywords, while a
		// DisableShader before it changes nothing.
		if (_shaderEnabled) {
			return;
		}
		
		Shader.EnableKeyword("CURVATURE_ENABLED");
		Shader.DisableKeyword("CURVATURE_DISABLED");
		_shaderEnabled = true;
	}

	void DisableShader()
	{
		if (!_shaderEnabled) {
			return;
		}
		
		// Distortion is zeroed as well as the keywords being swapped.
		Shader.SetGlobalFloat("_HorizontalDistortion", 0);
		Shader.SetGlobalFloat("_VerticalDistortion", 0);
		Shader.DisableKeyword("CURVATURE_ENABLED");
		Shader.EnableKeyword("CURVATURE_DISABLED");
		_shaderEnabled = false;
	}
	
	void OnDisable()
	{
		DisableShader();
	}
}
