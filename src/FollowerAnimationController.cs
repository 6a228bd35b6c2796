/*
 * Passes movement and life events to a follower's Animator through public handlers. No events are
 * subscribed here, so other code must call these handlers. Bite and Revive work as one-shot flags:
 * LateUpdate clears each once the Animator starts moving into the Bite or run state.
 */
using UnityEngine;

[RequireComponent( typeof(Animator) )]
public class FollowerAnimationController : MonoBehaviour
{

    private readonly static int BiteState = Animator.StringToHash( "Base Layer.Bite" );
    private readonly static int RunState = Animator.StringToHash("Base Layer.Runforward");
    private readonly static int SpeedParam = Animator.StringToHash("Speed");
    private readonly static int JumpParam = Animator.StringToHash("Jump");
    private readonly static int DirectionParam = Animator.StringToHash("Dir");
    private readonly static int FallingParam = Animator.StringToHash("Falling");
    private readonly static int BiteParam = Animator.StringToHash("Bite");
    private readonly static int ReviveParam = Animator.StringToHash("Revive");

    private Animator _animator;

    public void Awake()
    {
        _animator = GetComponent<Animator>();
    }

    private void LateUpdate()
    {
        var nextAnimation = _animator.GetNextAnimatorStateInfo( 0 );
        if (nextAnimation.nameHash == BiteState)
        {
            _animator.SetBool(BiteParam, false);
        }

        if (nextAnimation.nameHash == RunState)
        {
            _animator.SetBool(ReviveParam, false);
        }
    }

    public void OnStrafeStart(RunnerEnums.Direction direction, bool isGrounded)
    {
        _animator.SetInteger(DirectionParam, direction == RunnerEnums.Direction.Right ? 1 : -1);
    }

    public void OnStrafeFinish(bool isGrounded)
    {
        _animator.SetInteger(DirectionParam, 0);
    }

    public void OnJump(bool special, float extraSpeed)
    {
        _animator.SetBool(JumpParam, true);
    }

    public void OnFalling()
    {
        _animator.SetBool(FallingParam, true);
    }

    public void OnLand()
    {
        _animator.SetBool(JumpParam, false);
        _animator.SetBool(FallingParam, false);
    }

    public void OnRunStart()
    {
        // Sets a fixed Speed of 0.5 with no easing.
        _animator.SetFloat(SpeedParam, 0.5f);
    }

    /// <summary>
    /// Zero lives starts the bite and drops any pending revive; any other count cancels the bite.
    /// </summary>
    public void OnLifeChanged(int remaningLifes)
    {
        if (remaningLifes == 0)
        {
            _animator.SetBool(ReviveParam, false);
            _animator.SetBool(BiteParam, true);
        }
        else
        {
            _animator.SetBool(BiteParam, false);
        }
    }

    public void OnRevive(Vector3 spawnPos)
    {
        // Stays set until LateUpdate sees the transition into the run state.
        _animator.SetBool(ReviveParam, true);
    }
}
