/*
 * Drives the character's Animator from gameplay events. Start subscribes handlers to the sibling
 * MovementController, and to a ProjectileThrower when one is present. Each handler sets Animator
 * bools, the strafe direction integer or the run-speed float. LateUpdate then clears the one-shot
 * bools once the Animator reports a transition into the matching state, and eases the Speed
 * parameter up toward its target blend. The flags _death and _damage carry state between handlers:
 * the first stops a front collision from replaying a death, the second holds the strafe direction
 * still until the damage strafe ends.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(MovementController))]
public class AnimationController : MonoBehaviour
{
    private MovementController _movementController;
    private Animator _animator;
    /// <summary>
    /// Smoothing time given to SmoothDamp while the Speed blend rises after a run start or a hit.
    /// </summary>
    [SerializeField] private float _runChangeTime = 2.0f;

    /// <summary>
    /// Parameter names are hashed once, so each SetBool, SetFloat or SetInteger call passes an int
    /// and skips a string lookup.
    /// </summary>
    private readonly static int SpeedParam = Animator.StringToHash("Speed");
    private readonly static int RunSpeedParam = Animator.StringToHash("RunSpeed");
    private readonly static int JumpParam = Animator.StringToHash("Jump");
    private readonly static int Jump2Param = Animator.StringToHash("Jump2");
    private readonly static int Jump3Param = Animator.StringToHash("Jump3");
    private readonly static int Jump4Param = Animator.StringToHash("Jump4");
    private readonly static int SlideParam = Animator.StringToHash("Slide");
    private readonly static int DirectionParam = Animator.StringToHash("Dir");
    private readonly static int FallingParam = Animator.StringToHash("Falling");
    private readonly static int DeathWallHitParam = Animator.StringToHash("DeathWallHit");
    private readonly static int DeathSlideParam = Animator.StringToHash("DeathSlide");
    private readonly static int DeathLeftParam = Animator.StringToHash("DeathLeft");
    private readonly static int DeathRightParam = Animator.StringToHash("DeathRight");
    private readonly static int DamageParam = Animator.StringToHash("Damage");
    private readonly static int ThrowParam = Animator.StringToHash("Throw");
    private readonly static int TumbleParam = Animator.StringToHash("Tumble");
    private readonly static int FlyParam = Animator.StringToHash("Fly");
    private readonly static int ReviveParam = Animator.StringToHash("Revive");

    //animations State
    private readonly static int DeathWallHitState = Animator.StringToHash("Base Layer.DeathWallhit");
    /// <summary>
    /// Full-path state hashes, compared with AnimatorStateInfo.nameHash in LateUpdate and
    /// OnThrowing to tell which state the Animator is in or is entering.
    /// </summary>
    private readonly static int DeathSlideState = Animator.StringToHash("Base Layer.DeathSlide");
    private readonly static int DeathLeftState = Animator.StringToHash("Base Layer.DeathLeft");
    private readonly static int DeathRightState = Animator.StringToHash("Base Layer.DeathRight");
    private readonly static int Jump2State = Animator.StringToHash("Base Layer.Jump2");
    private readonly static int SlideInState = Animator.StringToHash("Base Layer.SlideIn");
    private readonly static int SlideLoopState = Animator.StringToHash("Base Layer.SlideLoop");
    private readonly static int SlideOutState = Animator.StringToHash("Base Layer.SlideOut");
    private readonly static int ThrowState = Animator.StringToHash("Throwing.Throw");
    private readonly static int TrumbleFrontState = Animator.StringToHash("Base Layer.TrumbleFront");

    private readonly static int FlyState = Animator.StringToHash("Base Layer.Fly");
    private readonly static int FlyRightState = Animator.StringToHash("Base Layer.FlyRight");
    private readonly static int FlyLeftState = Animator.StringToHash("Base Layer.Flyleft");
    private readonly static int RunState = Animator.StringToHash("Base Layer.Runforward");

    private float _lastJumpTime;
    private float _throwingWeight;
    /// <summary>
    /// Set by the first front collision and cleared only by OnRevive, so later front collisions
    /// before a revive change nothing.
    /// </summary>
    private bool _death;
    /// <summary>
    /// Current and target values for the Speed parameter. Both start at 0, so Speed is not written
    /// until OnRunStart raises the target to 1.
    /// </summary>
    private float _currentRunBlend;
    private float _targetRunBlend;
    /// <summary>
    /// True from a surviving back-to-lane hit until the next strafe finish; while it is set,
    /// OnStrafeStart leaves the Dir parameter alone.
    /// </summary>
    private bool _damage;


    public void Start()
    {
        // The Animator is searched for on child objects, so the model can sit below this object;
        // SetAnimator also sets layer 1 to full weight.
        SetAnimator(GetComponentInChildren<Animator>());

        _movementController = GetComponent<MovementController>();
        _movementController.EventStrafeStart += OnStrafeStart;
        _movementController.EventStrafeFinish += OnStrafeFinish;
        _movementController.EventJump += OnJump;
        _movementController.EventSlideStart += OnSlideStart;
        _movementController.EventSlideFinish += OnSlideFinish;
        _movementController.EventLand += OnLand;
        _movementController.EventRunStart += OnRunStart;
        _movementController.EventIgnoreSideColision += OnIgnoreSideColision;
        _movementController.EventBackTolane += OnBackTolane;
        _movementController.EventIgnoreFrontColision += OnIgnoreFrontColision;
        _movementController.EventFrontCollision += OnFrontCollision;
        _movementController.EventFalling += OnFalling;
        _movementController.EventSpeedChange += OnSpeedChange;
        _movementController.EventFlyStart += OnFlyStart;
        _movementController.EventPlayAgainChunkStart += OnPlayAgainChunkStart;
        _movementController.EventPlayAgainChunkEnd += OnPlayAgainChunkEnd;
        _movementController.EventRevive += OnRevive;

        // Throwing is optional; without a ProjectileThrower the Throw parameter is never set.
        ProjectileThrower thrower =  GetComponent<ProjectileThrower>();
        if(thrower != null)
        {
            thrower.EventThrowing += OnThrowing;
        }

    }

	/// <summary>
	/// Public, so another Animator can be assigned later. Layer 1 is the layer LateUpdate checks
	/// for the Throw state, and its weight is forced to 1 so that layer plays at full influence.
	/// </summary>
	public void SetAnimator(Animator animator) {
        _animator = animator;
        _animator.SetLayerWeight(1, 1.0f);
    }

    private void LateUpdate()
    {
        // Skips all work while no Animator is assigned.
        if (_animator == null) return;

        // Next-state info only describes a state while a transition is in progress; otherwise its
        // hash matches none of the states below and nothing is cleared.
        var currentAnimation = _animator.GetCurrentAnimatorStateInfo(0);
        var nextAnimation = _animator.GetNextAnimatorStateInfo(0);
        // Death and tumble bools work as triggers. They stay true until the Animator starts moving
        // into one of these states, then all of them are cleared together, so the state is entered
        // once and not re-entered when it ends.
        if (nextAnimation.nameHash == DeathWallHitState ||
            nextAnimation.nameHash == DeathSlideState ||
            nextAnimation.nameHash == DeathLeftState ||
            nextAnimation.nameHash == DeathRightState ||
            nextAnimation.nameHash == TrumbleFrontState)
        {
            _animator.SetBool(DeathWallHitParam, false);
            _animator.SetBool(DeathSlideParam, false);
            _animator.SetBool(DeathLeftParam, false);
            _animator.SetBool(DeathRightParam, false);
            _animator.SetBool(TumbleParam, false);
        }

        // Revive is cleared the same way, once the Animator heads back into the run state.
        if(nextAnimation.nameHash == RunState)
        {
            _animator.SetBool(ReviveParam, false);
        }

        // Falling is cleared on entering Fly, except when the current state is FlyRight or
        // FlyLeft, where it is left as it is.
        if(nextAnimation.nameHash == FlyState && currentAnimation.nameHash != FlyRightState && currentAnimation.nameHash != FlyLeftState)
        {
            _animator.SetBool(FallingParam, false);
        }

        if(nextAnimation.nameHash == FlyState)
        {
            _animator.SetBool(FlyParam, false);
        }

        // Layer 1 holds the throw; its Throw bool is reset as that layer moves into
        // Throwing.Throw.
        if(_animator.GetNextAnimatorStateInfo(1).nameHash == ThrowState)
        {
            _animator.SetBool(ThrowParam, false);
        }


        // Speed only moves upward here. Once it reaches the target nothing more is written; when a
        // hit halves _currentRunBlend, the next frame starts climbing again from the lower value.
        if (_currentRunBlend < _targetRunBlend)
        {
            // Velocity starts at 0 on each frame, so each step is an independent SmoothDamp call
            // over _runChangeTime.
            var speedVel = 0.0f;
            _currentRunBlend = Mathf.SmoothDamp(_currentRunBlend, _targetRunBlend, ref speedVel, _runChangeTime);
            _animator.SetFloat(SpeedParam, _currentRunBlend);

            // Within 0.01 of the target the blend snaps to it and the easing stops. For a target
            // of 1, a value of 0.995 is written to Speed and then set to exactly 1.
            if(_currentRunBlend > _targetRunBlend - 0.01f)
            {
                _currentRunBlend = _targetRunBlend;
            }
        }
    }

    /// <summary>
    /// With zero lives left a side hit becomes a death to the matching side. Otherwise the
    /// character tumbles and the blend is halved: 1.0 drops to 0.5, and LateUpdate eases it back
    /// up.
    /// </summary>
    private void OnIgnoreSideColision(RunnerEnums.Direction direction, int remaningLifes)
    {
        if (remaningLifes == 0)
        {
            if (direction == RunnerEnums.Direction.Right)
            {
                _animator.SetBool(DeathRightParam, true);
            }
            else
            {
                _animator.SetBool(DeathLeftParam, true);
            }
        }
        else
        {
            _animator.SetBool(TumbleParam, true);
            _currentRunBlend *= 0.5f;
        }
    }

    /// <summary>
    /// Uses the same death branch as a side hit, but a surviving hit plays Damage and sets _damage,
    /// which holds the strafe direction until OnStrafeFinish.
    /// </summary>
    private void OnBackTolane(RunnerEnums.Direction direction, int remaningLifes)
    {
        if (remaningLifes == 0)
        {
            if (direction == RunnerEnums.Direction.Right)
            {
                _animator.SetBool(DeathRightParam, true);
            }
            else
            {
                _animator.SetBool(DeathLeftParam, true);
            }
        }
        else
        {
            _animator.SetBool(DamageParam, true);
            _damage = true;
            _currentRunBlend *= 0.5f;
        }
    }

    /// <summary>
    /// A fatal front hit always uses the left death. A surviving hit tumbles only when not sliding,
    /// but the blend is halved either way.
    /// </summary>
    private void OnIgnoreFrontColision(int remaningLifes)
    {
        if (remaningLifes == 0)
        {
            _animator.SetBool(DeathLeftParam, true);
        }
        else
        {
            if (!_animator.GetBool(SlideParam))
            {
                _animator.SetBool(TumbleParam, true);
            }
            _currentRunBlend *= 0.5f;

        }
    }

    /// <summary>
    /// Only the first call before a revive plays a death. A head hit picks the slide death, any
    /// other body part the wall-hit death, and the lives count plays no part.
    /// </summary>
    private void OnFrontCollision(int remaningLifes, GameObject gameObject, RunnerEnums.BodyPart bodyPart)
    {

        if (!_death)
        {
            _death = true;
            if (bodyPart == RunnerEnums.BodyPart.Head)
            {
                _animator.SetBool(DeathSlideParam, true);
            }
            else
            {
                _animator.SetBool(DeathWallHitParam, true);
            }
        }
    }

    /// <summary>
    /// Right maps to 1 and any other direction to -1.
    /// </summary>
    private void OnStrafeStart(RunnerEnums.Direction direction, bool isGrounded)
    {
        if(!_damage)
            _animator.SetInteger(DirectionParam, direction == RunnerEnums.Direction.Right ? 1 : -1);
    }

    /// <summary>
    /// Ends any damage started by OnBackTolane and clears Tumble and Dir; OnRevive calls this as
    /// well to reset the pose.
    /// </summary>
    private void OnStrafeFinish(bool isGrounded)
    {
        if (_damage)
        {
            _animator.SetBool(DamageParam, false);
            _damage = false;
        }
       _animator.SetBool(TumbleParam, false);
        _animator.SetInteger(DirectionParam, 0);
    }

    /// <summary>
    /// WaitForSeconds counts scaled time, so at a scale of 0.2 the half second lasts about 2.5 real
    /// seconds before the scale is set back to 1.
    /// </summary>
    IEnumerator SlowDown()
    {
        Time.timeScale = 0.2f;

        yield return new WaitForSeconds(0.5f);

        Time.timeScale = 1f;
    }


    /// <summary>
    /// Special jumps use Jump4 plus the slow-motion effect, and jumps with extra speed above 0.01
    /// use Jump3. Ordinary jumps pick Jump or Jump2 with even odds, because the integer form
    /// Random.Range(0, 2) returns 0 or 1.
    /// </summary>
    private void OnJump(bool special, float extraSpeed)
    {
        if(special)
        {
            _animator.SetBool(Jump4Param, true);
            StartCoroutine(SlowDown());
        }
        else if (extraSpeed > 0.01f)
        {
            _animator.SetBool(Jump3Param, true);
        }
        else if (Random.Range(0, 2) > 0)
        {
            _animator.SetBool(JumpParam, true);
        }
        else
        {
            _animator.SetBool(Jump2Param, true);
        }
    }

    /// <summary>
    /// Cleared again by OnLand, or by entering Fly from a state other than FlyRight or FlyLeft.
    /// </summary>
    private void OnFalling()
    {
        _animator.SetBool(FallingParam, true);
    }

    /// <summary>
    /// Throws are suppressed while the base layer is in any slide state or in Jump2.
    /// </summary>
    private void OnThrowing()
    {
        var currentAnimation = _animator.GetCurrentAnimatorStateInfo(0);
        if( currentAnimation.nameHash != SlideInState && currentAnimation.nameHash != SlideLoopState && currentAnimation.nameHash != SlideOutState && currentAnimation.nameHash != Jump2State)
            _animator.SetBool(ThrowParam, true);
    }

    private void OnSlideStart(float timeSeconds, bool isGrounded)
    {
        _animator.SetBool(SlideParam, true);
    }

    private void OnSlideFinish()
    {
        _animator.SetBool(SlideParam, false);
    }

    /// <summary>
    /// Clears every jump variant, whichever one OnJump chose.
    /// </summary>
    private void OnLand()
    {
        _animator.SetBool(JumpParam, false);
        _animator.SetBool(Jump2Param, false);
        _animator.SetBool(Jump3Param, false);
        _animator.SetBool(Jump4Param, false);

        _animator.SetBool(FallingParam, false);
    }

    /// <summary>
    /// Starts the Speed blend at 0.11 and lets LateUpdate ease it up to 1.
    /// </summary>
    private void OnRunStart()
    {
        _currentRunBlend = 0.11f;
        _targetRunBlend = 1.0f;
    }

    /// <summary>
    /// The factor is passed to RunSpeed without any clamping.
    /// </summary>
    private void OnSpeedChange(float factor)
    {
        _animator.SetFloat(RunSpeedParam, factor);
    }

    private void OnFlyStart()
    {
        _animator.SetBool(FlyParam, true);
    }

    /// <summary>
    /// The Animator is frozen for the whole chunk. OnPlayAgainChunkEnd turns it back on and clears
    /// the jump and falling flags, so it does not resume in the middle of a jump.
    /// </summary>
    private void OnPlayAgainChunkStart()
    {
        _animator.enabled = false;
    }

    private void OnPlayAgainChunkEnd()
    {
        _animator.enabled = true;
        OnLand();
    }

    /// <summary>
    /// Clears the death guard and reuses the finish handlers to reset the strafe, slide, jump and
    /// falling flags. Revive stays set until LateUpdate sees the run state coming.
    /// </summary>
    private void OnRevive(Vector3 spawnPos)
    {
        _death = false;
        _animator.SetBool(ReviveParam, true);

        OnStrafeFinish(true);
        OnSlideFinish();
        OnLand();
    }
}
