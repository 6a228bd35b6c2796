/*
 * Plays a sound effect for each movement event raised by the sibling MovementController, with the
 * handlers subscribed in Start. Each playback first checks that the SoundManager singleton exists,
 * so nothing plays without one. Collision handlers switch to the death sound when no lives remain,
 * and jumps pick one of two clips. _slideFinished stops a slide from replaying its start sound
 * until that slide has finished.
 */
using UnityEngine;

[RequireComponent(typeof(MovementController))]
public class CharacterSoundListener : MonoBehaviour
{
    [SerializeField]
    private SFXData _strafeStart;
    [SerializeField]
    private SFXData _strafeFinish;
    [SerializeField]
    private SFXData _jump1;
    [SerializeField]
    private SFXData _jump2;
    [SerializeField]
    private SFXData _slideStart;
    [SerializeField]
    private SFXData _slideFinish;
    [SerializeField]
    private SFXData _land;
    [SerializeField]
    private SFXData _runStart;
    [SerializeField]
    private SFXData _ignoreSideColision;
    [SerializeField]
    private SFXData _backTolane;
    [SerializeField]
    private SFXData _ignoreFrontColision;
    [SerializeField]
    private SFXData _frontCollision;
    [SerializeField]
    private SFXData _dead;

    private MovementController _movementController;
    /// <summary>
    /// Set true in Start, cleared when a slide sound plays, and set again by OnSlideFinish.
    /// </summary>
    private bool _slideFinished;

    private void Start()
    {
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
        _slideFinished = true;

    }

    /// <summary>
    /// Zero remaining lives plays the death sound instead of the side-hit sound.
    /// </summary>
    private void OnIgnoreSideColision(RunnerEnums.Direction direction, int remaningLifes)
    {
        if (remaningLifes == 0)
        {
            if (Singleton<SoundManager>.Instance != null)
            {
                Singleton<SoundManager>.Instance.PlaySoundEffect(_dead, 1f);
            }
        }
        else
        {
            if (Singleton<SoundManager>.Instance != null)
            {
                Singleton<SoundManager>.Instance.PlaySoundEffect(_ignoreSideColision, 1f);
            }
        }
    }

    /// <summary>
    /// Same lives rule as for a side hit, with the back-to-lane sound for a surviving hit.
    /// </summary>
    private void OnBackTolane(RunnerEnums.Direction direction, int remaningLifes)
    {
        if (remaningLifes == 0)
        {
            if (Singleton<SoundManager>.Instance != null)
            {
                Singleton<SoundManager>.Instance.PlaySoundEffect(_dead, 1f);
            }
        }
        else
        {
            if (Singleton<SoundManager>.Instance != null)
            {
                Singleton<SoundManager>.Instance.PlaySoundEffect(_backTolane, 1f);
            }
        }
    }

    /// <summary>
    /// Same lives rule again, with the front-hit sound for a surviving hit.
    /// </summary>
    private void OnIgnoreFrontColision(int remaningLifes)
    {
        if (remaningLifes == 0)
        {
            if (Singleton<SoundManager>.Instance != null)
            {
                Singleton<SoundManager>.Instance.PlaySoundEffect(_dead, 1f);
            }
        }
        else
        {
            if (Singleton<SoundManager>.Instance != null)
            {
                Singleton<SoundManager>.Instance.PlaySoundEffect(_ignoreFrontColision, 1f);
            }
        }
    }

    /// <summary>
    /// Plays the same sound whatever the lives count or body part.
    /// </summary>
    private void OnFrontCollision(int remaningLifes, GameObject gameObject, RunnerEnums.BodyPart bodyPart)
    {
        if (Singleton<SoundManager>.Instance != null)
        {
            Singleton<SoundManager>.Instance.PlaySoundEffect(_frontCollision, 1f);
        }
    }

    private void OnStrafeStart(RunnerEnums.Direction direction, bool isGrounded)
    {
        if (Singleton<SoundManager>.Instance != null)
        {
            Singleton<SoundManager>.Instance.PlaySoundEffect(_strafeStart, 1f);
        }
    }

    private void OnStrafeFinish(bool isGrounded)
    {
        if (Singleton<SoundManager>.Instance != null)
        {
            Singleton<SoundManager>.Instance.PlaySoundEffect(_strafeFinish, 1f);
        }
    }

    private void OnJump(bool special, float extraSpeed)
    {
        if (Singleton<SoundManager>.Instance != null)
        {
            // The integer form Random.Range(0, 2) returns 0 or 1, so each jump clip has even odds.
            Singleton<SoundManager>.Instance.PlaySoundEffect(Random.Range(0, 2) > 0 ? _jump1 : _jump2, 1f);
        }
    }

    /// <summary>
    /// Repeated slide starts before a finish stay silent, so only the first one of each slide is
    /// heard.
    /// </summary>
    private void OnSlideStart(float timeSeconds, bool isGrounded)
    {
        if (_slideFinished)
        {
            _slideFinished = false;

            if (Singleton<SoundManager>.Instance != null)
            {
                Singleton<SoundManager>.Instance.PlaySoundEffect(_slideStart, 1f);
            }
        }
    }

    private void OnSlideFinish()
    {
        _slideFinished = true;
    }

    private void OnLand()
    {
        if (Singleton<SoundManager>.Instance != null)
        {
            Singleton<SoundManager>.Instance.PlaySoundEffect(_land, 1f);
        }
    }

    private void OnRunStart()
    {
        if (Singleton<SoundManager>.Instance != null)
        {
            Singleton<SoundManager>.Instance.PlaySoundEffect(_runStart, 1f);
        }
    }
}
