/*
 * Runs the hero frame by frame. StartMovement begins a look-behind delay, then the run starts.
 * While running, Update ramps the speed, moves the hero along z, eases x toward the current lane,
 * applies gravity to jumps, adds score and counts down life recovery. Gestures and taps reach the
 * hero only while it is running, input is enabled and no play-again chunk is active. They change
 * lane, start jumps or slides, or ask the ProjectileThrower to throw. Trigger messages sort each
 * touched collider into an interactable, a mystery box or an obstacle. Obstacles the hero is
 * passing above or below go into a contact list that is checked again every frame. State changes
 * are announced through events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The hero: runs forward (+z) on three lanes, strafes, jumps, slides and throws from gestures and
/// taps, counts score, coins and lives, and decides how each obstacle touched is taken.
/// Needs a trigger collider and a Rigidbody on its object to receive the trigger messages.
/// </summary>
public class MovementController : MonoBehaviour
{
    /// <summary>
    /// Speed ramps from _minSpeed by _acceleration per second up to _maxSpeed times
    /// MaxSpeedMultiplier. With these defaults, going from 10 to 20 takes 50 seconds.
    /// </summary>
    [SerializeField] private float _minSpeed = 10f;
    [SerializeField] private float _maxSpeed = 20f;
    [SerializeField] private float _acceleration = 0.2f;
    /// <summary>
    /// Lanes are -1, 0 and 1, offset from _centerX by this width. With 2, the lane x values are
    /// centre-2, centre and centre+2.
    /// </summary>
    [SerializeField] private float _laneWidth = 2f;
    [SerializeField] private float _strafeSpeed = 12f;
    /// <summary>
    /// The launch speed is sqrt(2 * _gravity * _jumpHeight). With 40 and 2.5 that is about 14.1
    /// units per second, which peaks 2.5 units up when ExtraJumpSpeed is 0.
    /// </summary>
    [SerializeField] private float _jumpHeight = 2.5f;
    [SerializeField] private float _gravity = 40f;
    [SerializeField] private float _slideTime = 0.8f;
    /// <summary>
    /// The width and the two heights size the box that HeroBounds builds for obstacle tests.
    /// _slideHeight is used while sliding.
    /// </summary>
    [SerializeField] private float _width = 0.8f;
    [SerializeField] private float _height = 2f;
    [SerializeField] private float _slideHeight = 0.8f;
    /// <summary>
    /// A front obstacle whose top is below feet plus this height is stumbled over and costs one
    /// life, instead of ending the run.
    /// </summary>
    [SerializeField] private float _stumbleHeight = 0.4f;
    /// <summary>
    /// While flying, the hero eases toward _groundY plus this height, and its forward speed is
    /// multiplied by _flySpeedMultiplier.
    /// </summary>
    [SerializeField] private float _flyHeight = 8f;
    [SerializeField] private float _flySpeedMultiplier = 2f;
    [SerializeField] private float _lookBehindTime = 1f;
    /// <summary>
    /// Lives lost are given back one at a time, each after _lifeRecoverTime seconds, up to
    /// _maxLifes.
    /// </summary>
    [SerializeField] private int _maxLifes = 2;
    [SerializeField] private float _lifeRecoverTime = 8f;
    /// <summary>
    /// Coins taken within this many seconds of the previous coin extend the coin sequence.
    /// </summary>
    [SerializeField] private float _coinSequenceTime = 0.5f;
    [SerializeField] private string _misteryBoxTag = "MisteryBox";
    [SerializeField] private SFXData _powerUpCollectedSound;
    [SerializeField] private Transform _petAnchorRight;
    [SerializeField] private Transform _petAnchorRightUp;

    public event Action EventLookBehind;
    public event Action EventRunStart;
    public event Action<RunnerEnums.Direction, bool> EventStrafeStart;
    public event Action<bool> EventStrafeFinish;
    public event Action<bool, float> EventJump;
    public event Action EventFalling;
    public event Action EventLand;
    public event Action<float, bool> EventSlideStart;
    public event Action EventSlideFinish;
    public event Action EventThrowing;
    public event Action<float> EventSpeedChange;
    public event Action<float> EventScore;
    public event Action<float, float> ScoreMultiplierChanged;
    public event Action<int> EventCollectCoin;
    public event Action EventGotMisteryBox;
    public event Action<int> EventLifeChanged;
    public event Action<RunnerEnums.Direction, int> EventIgnoreSideColision;
    public event Action<RunnerEnums.Direction, int> EventBackTolane;
    public event Action<int> EventIgnoreFrontColision;
    public event Action<int, GameObject, RunnerEnums.BodyPart> EventFrontCollision;
    public event Action<Vector3> EventRevive;
    public event Action EventFlyStart;
    public event Action EventFlyEnd;
    public event Action EventPlayAgainChunkStart;
    public event Action EventPlayAgainChunkEnd;

    // Asked on Revive for the place to come back to.
    [NonSerialized] public Func<Vector3> EventRetriveEmptyChunkPosition;

    private LevelController _levelController;
    private ProjectileThrower _thrower;
    private float _centerX;
    private float _groundY;
    /// <summary>
    /// Current lane in -1..1. _previousLane is the lane left by the last strafe, so a side hit can
    /// send the hero back to it.
    /// </summary>
    private int _lane;
    private int _previousLane;
    private bool _strafing;
    private bool _started;
    private bool _running;
    private bool _inputDisabled;
    private float _lookBehindTimer;
    private bool _grounded = true;
    private bool _falling;
    private float _verticalSpeed;
    private int _jumpCount;
    private bool _sliding;
    private float _slideTimer;
    private bool _flying;
    /// <summary>
    /// The ramped speed is kept apart from Speed, so the fly multiplier and AutoMaxSpeed do not
    /// disturb the ramp.
    /// </summary>
    private float _rampSpeed;
    /// <summary>
    /// Zero or below means no recovery countdown is running.
    /// </summary>
    private float _recoverTimer;
    /// <summary>
    /// Set to 0.3 seconds by a costed hit. While it is above zero, further overlapping obstacles
    /// are taken at no cost.
    /// </summary>
    private float _hitTimer;
    /// <summary>
    /// Starting at -1 makes the first coin's gap exceed _coinSequenceTime, so the first sequence
    /// starts at 1.
    /// </summary>
    private float _coinTimeStamp = -1f;
    private int _coinSequence;
    private bool _playAgain;
    /// <summary>
    /// When the hero's z reaches this value, the play-again chunk is over and control returns.
    /// </summary>
    private float _playAgainEndZ;
    private int _scoreMultiplier = 1;
    /// <summary>
    /// Added to the profile's multiplier in BaseScoreMultiplier.
    /// </summary>
    private float _scoreMultiplierSum;
    private int _maxJumps = 1;
    private float _maxSpeedMultiplier = 1f;
    // Obstacles entered while passing above or below them, checked again while they overlap.
    private readonly List<Collider> _contacts = new List<Collider>();

    /// <summary>
    /// When set, Speed goes straight to the cap instead of following the ramp.
    /// </summary>
    public bool AutoMaxSpeed { get; set; }

    public int MaxJumps
    {
        get { return _maxJumps; }
        set { _maxJumps = value; }
    }

    public float MaxSpeedMultiplier
    {
        get { return _maxSpeedMultiplier; }
        set { _maxSpeedMultiplier = value; }
    }

    /// <summary>
    /// Added to every jump's launch speed and passed along with EventJump.
    /// </summary>
    public int ExtraJumpSpeed { get; set; }
    /// <summary>
    /// When set, TryHit takes every obstacle without any cost.
    /// </summary>
    public bool Invencible { get; set; }
    public int CollectedMisteryBoxes { get; set; }
    public int Lifes { get; private set; }
    public float Score { get; private set; }

    // Current forward speed; LevelController picks chunks by it.
    public float Speed { get; private set; }

    public int MaxLifes
    {
        get { return _maxLifes; }
    }

    public Transform PetAnchorRight
    {
        get { return _petAnchorRight; }
    }

    public Transform PetAnchorRightUp
    {
        get { return _petAnchorRightUp; }
    }

    /// <summary>
    /// Setting either multiplier raises ScoreMultiplierChanged with the combined base value and
    /// this factor.
    /// </summary>
    public int ScoreMultiplier
    {
        get { return _scoreMultiplier; }
        set
        {
            _scoreMultiplier = value;
            NotifyScoreMultiplier();
        }
    }

    public float ScoreMultiplierSum
    {
        get { return _scoreMultiplierSum; }
        set
        {
            _scoreMultiplierSum = value;
            NotifyScoreMultiplier();
        }
    }

    // The profile's multiplier from completed mission sets plus the pet and character bonus.
    private float BaseScoreMultiplier
    {
        // With a profile multiplier of 3 and a sum of 0.5, the base is 3.5. Each frame then scores
        // distance * 3.5 * _scoreMultiplier.
        get { return (RunnerApp.Instance != null ? RunnerApp.Instance.PlayerProfile.ScoreMultiplier : 1f) + _scoreMultiplierSum; }
    }

    private bool CanControl
    {
        // Gestures and taps are ignored unless this is true.
        get { return _running && !_inputDisabled && !_playAgain; }
    }

    /// <summary>
    /// The starting position fixes the centre-lane x and the ground y used for lanes, landing and
    /// revives, so the object must start on the centre lane at ground level.
    /// </summary>
    private void Awake()
    {
        Lifes = _maxLifes;
        _centerX = transform.position.x;
        _groundY = transform.position.y;
        _rampSpeed = _minSpeed;
    }

    /// <summary>
    /// Each of these components may be absent. A missing one simply leaves its input or throwing
    /// unhandled.
    /// </summary>
    private void Start()
    {
        InputController input = FindObjectOfType(typeof(InputController)) as InputController;
        if (input != null)
        {
            input.EventHandleGesture += OnGesture;
            input.EventHandleTap += OnTap;
        }

        _thrower = GetComponent<ProjectileThrower>();
        if (_thrower != null)
        {
            _thrower.EventThrowing += OnThrowing;
        }

        _levelController = FindObjectOfType(typeof(LevelController)) as LevelController;
    }

    /// <summary>
    /// Looks behind first; the run itself starts after the look-behind time.
    /// </summary>
    public void StartMovement()
    {
        // Later calls are ignored, so the look-behind plays once.
        if (_started)
        {
            return;
        }
        _started = true;
        _lookBehindTimer = _lookBehindTime;

        if (EventLookBehind != null)
        {
            EventLookBehind();
        }
        // A look-behind time of zero or less starts the run at once. Otherwise Update counts the
        // timer down.
        if (_lookBehindTime <= 0f)
        {
            BeginRun();
        }
    }

    private void BeginRun()
    {
        _running = true;
        // The first recovery tick comes with full lives and tells the chaser to fall back.
        _recoverTimer = _lifeRecoverTime;
        // A zero-time update sets the first Speed and raises EventSpeedChange before
        // EventRunStart.
        UpdateSpeed(0f);

        if (EventRunStart != null)
        {
            EventRunStart();
        }
    }

    public void DisableInput(bool disable)
    {
        _inputDisabled = disable;
    }

    private void Update()
    {
        float deltaTime = GameTime.DeltaTime;

        // The look-behind countdown only runs while lives remain and the run has not begun.
        if (_started && !_running && _lookBehindTimer > 0f && Lifes > 0)
        {
            _lookBehindTimer -= deltaTime;
            if (_lookBehindTimer <= 0f)
            {
                BeginRun();
            }
        }

        if (!_running)
        {
            return;
        }

        UpdateSpeed(deltaTime);

        Vector3 position = transform.position;
        // x moves toward the lane at _strafeSpeed. A 2-unit lane change at 12 per second takes
        // about 0.17 seconds.
        float targetX = _centerX + _lane * _laneWidth;
        position.x = Mathf.MoveTowards(position.x, targetX, _strafeSpeed * deltaTime);
        float distance = Speed * deltaTime;
        position.z += distance;
        position.y = UpdateHeight(position.y, deltaTime);
        transform.position = position;

        // Exact equality works because MoveTowards returns the target itself once it is within
        // reach.
        if (_strafing && position.x == targetX)
        {
            _strafing = false;
            if (EventStrafeFinish != null)
            {
                EventStrafeFinish(_grounded);
            }
        }

        // The slide timer only counts down while sliding. When it runs out, the slide ends.
        if (_sliding && (_slideTimer -= deltaTime) <= 0f)
        {
            EndSlide();
        }

        // Score grows with distance travelled, so flying at double speed also scores twice as
        // fast.
        float added = distance * BaseScoreMultiplier * _scoreMultiplier;
        Score += added;
        if (added > 0f && EventScore != null)
        {
            EventScore(added);
        }

        // The hit cooldown counts down every frame. Going below zero is harmless, because only a
        // positive value is tested.
        _hitTimer -= deltaTime;
        // When the timer runs out, one life is given back. The timer restarts only if lives are
        // still below the maximum. For example, with a maximum of 2, one loss gives back the life
        // after 8 seconds and then stops the timer.
        if (_recoverTimer > 0f && (_recoverTimer -= deltaTime) <= 0f)
        {
            Lifes = Mathf.Min(Lifes + 1, _maxLifes);
            _recoverTimer = Lifes < _maxLifes ? _lifeRecoverTime : 0f;
            LifeChanged();
        }

        // Contacts are checked after moving, so overlaps are judged at this frame's position.
        CheckContacts();

        if (_playAgain && transform.position.z >= _playAgainEndZ)
        {
            _playAgain = false;
            if (EventPlayAgainChunkEnd != null)
            {
                EventPlayAgainChunkEnd();
            }
        }
    }

    /// <summary>
    /// The cap is floored at 0.1, so a zero MaxSpeedMultiplier cannot stop the hero. The event
    /// reports speed relative to _minSpeed: 15 gives 1.5, and flying at 20 * 2 gives 4. It fires
    /// only when Speed changes.
    /// </summary>
    private void UpdateSpeed(float deltaTime)
    {
        float max = Mathf.Max(_maxSpeed * MaxSpeedMultiplier, 0.1f);
        _rampSpeed = Mathf.Min(_rampSpeed + _acceleration * deltaTime, max);
        float speed = AutoMaxSpeed ? max : _rampSpeed;
        if (_flying)
        {
            speed *= _flySpeedMultiplier;
        }

        if (speed != Speed)
        {
            Speed = speed;
            if (EventSpeedChange != null)
            {
                EventSpeedChange(Speed / _minSpeed);
            }
        }
    }

    /// <summary>
    /// Flying climbs toward the flight height at _flyHeight per second, so reaching it from the
    /// ground takes about a second. Otherwise the airborne height follows gravity. EventFalling is
    /// raised once, at the top of the arc, and reaching the ground clamps y and calls Landed.
    /// </summary>
    private float UpdateHeight(float y, float deltaTime)
    {
        if (_flying)
        {
            return Mathf.MoveTowards(y, _groundY + _flyHeight, _flyHeight * deltaTime);
        }
        if (_grounded)
        {
            return y;
        }

        _verticalSpeed -= _gravity * deltaTime;
        y += _verticalSpeed * deltaTime;
        if (!_falling && _verticalSpeed <= 0f)
        {
            _falling = true;
            if (EventFalling != null)
            {
                EventFalling();
            }
        }
        if (y <= _groundY)
        {
            y = _groundY;
            Landed();
        }
        return y;
    }

    /// <summary>
    /// Only the four directions are handled. Anything else is ignored.
    /// </summary>
    private void OnGesture(Gesture.GestureData data)
    {
        if (!CanControl)
        {
            return;
        }

        switch (data.direction)
        {
            case RunnerEnums.Direction.Left:
                Strafe(-1);
                break;
            case RunnerEnums.Direction.Right:
                Strafe(1);
                break;
            case RunnerEnums.Direction.Up:
                Jump();
                break;
            case RunnerEnums.Direction.Down:
                Slide();
                break;
        }
    }

    private void OnTap(Vector2 position)
    {
        if (CanControl && _thrower != null)
        {
            // The current forward speed is passed to the thrower with each throw.
            _thrower.Throw(Speed);
        }
    }

    private void OnThrowing()
    {
        if (EventThrowing != null)
        {
            EventThrowing();
        }
    }

    private void Strafe(int direction)
    {
        // The lane is clamped to -1..1. A strafe past the edge does nothing and raises no event.
        // Strafing is allowed in the air, and the event reports whether the hero is grounded.
        int lane = Mathf.Clamp(_lane + direction, -1, 1);
        if (lane == _lane)
        {
            return;
        }

        _previousLane = _lane;
        _lane = lane;
        _strafing = true;
        if (EventStrafeStart != null)
        {
            EventStrafeStart(direction < 0 ? RunnerEnums.Direction.Left : RunnerEnums.Direction.Right, _grounded);
        }
    }

    /// <summary>
    /// From the ground or, up to MaxJumps in all, in the air. The air jumps of the special jump
    /// daily event are special.
    /// </summary>
    private void Jump()
    {
        // A ground jump sets the count to 1, and each air jump adds one while the count is below
        // MaxJumps. With MaxJumps 3 that is one ground jump plus two air jumps. After EndFly the
        // count is 0, so one jump is allowed while falling.
        if (_flying)
        {
            return;
        }
        if (_grounded)
        {
            _jumpCount = 1;
        }
        else if (_jumpCount < MaxJumps)
        {
            _jumpCount++;
        }
        else
        {
            return;
        }

        // Jumping cancels a slide first, so the taller hero box applies again.
        if (_sliding)
        {
            EndSlide();
        }

        // special is true only for air jumps, and only while the daily event's SpecialJump is on.
        bool special = _jumpCount > 1 && DailyEventsManager.Instance != null && DailyEventsManager.Instance.SpecialJump;
        _grounded = false;
        _falling = false;
        // The vertical speed is replaced, not added to, so an air jump always gives the same lift.
        _verticalSpeed = Mathf.Sqrt(2f * _gravity * _jumpHeight) + ExtraJumpSpeed;
        if (EventJump != null)
        {
            EventJump(special, ExtraJumpSpeed);
        }
    }

    /// <summary>
    /// In the air the hero drops fast and keeps sliding for the rest of the slide time.
    /// </summary>
    private void Slide()
    {
        // A slide during a slide restarts the timer. In the air, the fall speed becomes at least
        // _gravity / 2, which is -20 with the defaults.
        if (_flying)
        {
            return;
        }

        _sliding = true;
        _slideTimer = _slideTime;
        if (!_grounded)
        {
            _verticalSpeed = Mathf.Min(_verticalSpeed, -_gravity * 0.5f);
        }
        if (EventSlideStart != null)
        {
            EventSlideStart(_slideTime, _grounded);
        }
    }

    private void EndSlide()
    {
        _sliding = false;
        if (EventSlideFinish != null)
        {
            EventSlideFinish();
        }
    }

    /// <summary>
    /// Resets jump state so the next jump counts from the ground again.
    /// </summary>
    private void Landed()
    {
        _grounded = true;
        _falling = false;
        _verticalSpeed = 0f;
        _jumpCount = 0;
        if (EventLand != null)
        {
            EventLand();
        }
    }

    /// <summary>
    /// Brings the hero down to the ground at once (the land zone after a flight).
    /// </summary>
    public void Land()
    {
        // Has no effect while flying or when already on the ground.
        if (_flying || _grounded)
        {
            return;
        }

        Vector3 position = transform.position;
        position.y = _groundY;
        transform.position = position;
        Landed();
    }

    /// <summary>
    /// Ends any slide first. Setting _grounded false with zero vertical speed lets UpdateHeight
    /// take over, climbing toward the flight height.
    /// </summary>
    public void StartFly()
    {
        if (_sliding)
        {
            EndSlide();
        }
        _flying = true;
        _grounded = false;
        _falling = false;
        _verticalSpeed = 0f;
        if (EventFlyStart != null)
        {
            EventFlyStart();
        }
    }

    /// <summary>
    /// The hero falls from the flight height until the ground or a land zone.
    /// </summary>
    public void EndFly()
    {
        // After this the hero is airborne with zero vertical speed, so the next frame raises
        // EventFalling and gravity brings it down.
        if (!_flying)
        {
            return;
        }

        _flying = false;
        _verticalSpeed = 0f;
        _jumpCount = 0;
        if (EventFlyEnd != null)
        {
            EventFlyEnd();
        }
    }

    /// <summary>
    /// The sequence uses Time.time, not GameTime. Coins at 10.0, 10.3 and 10.9 seconds give
    /// sequences 1, 2 and 1.
    /// </summary>
    public void CollectCoin(Coin coin)
    {
        // Coins taken close after each other make a sequence, which raises the coin sound's pitch.
        _coinSequence = Time.time - _coinTimeStamp <= _coinSequenceTime ? _coinSequence + 1 : 1;
        _coinTimeStamp = Time.time;
        if (EventCollectCoin != null)
        {
            EventCollectCoin(coin.Amount);
        }
    }

    public float GetCoinCollectTimeStamp()
    {
        return _coinTimeStamp;
    }

    public int GetCoinSequenceCount()
    {
        return _coinSequence;
    }

    public void OnPowerUpCollected()
    {
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySoundEffect(_powerUpCollectedSound, 1f);
        }
    }

    /// <summary>
    /// Full lives again, back on the centre lane at the place EventRetriveEmptyChunkPosition gives.
    /// </summary>
    public void Revive()
    {
        // Without a provider, the hero revives where it stands, moved to the centre lane at ground
        // level.
        Vector3 position = EventRetriveEmptyChunkPosition != null ? EventRetriveEmptyChunkPosition() : transform.position;
        ResetMotion(position);
        _flying = false;
        _running = true;
        _started = true;
        Lifes = _maxLifes;
        // Lives are full, so no recovery countdown is needed.
        _recoverTimer = 0f;

        if (EventRevive != null)
        {
            EventRevive(transform.position);
        }
        LifeChanged();
    }

    private void ResetMotion(Vector3 position)
    {
        // Clearing the contacts keeps obstacles overlapped before the move from hitting after it.
        // The flying state is left to the callers.
        _contacts.Clear();
        _lane = 0;
        _previousLane = 0;
        _strafing = false;
        _sliding = false;
        _grounded = true;
        _falling = false;
        _verticalSpeed = 0f;
        _jumpCount = 0;
        transform.position = new Vector3(_centerX, _groundY, position.z);
    }

    /// <summary>
    /// The listener receives the combined base multiplier and the separate integer factor.
    /// </summary>
    private void NotifyScoreMultiplier()
    {
        if (ScoreMultiplierChanged != null)
        {
            ScoreMultiplierChanged(BaseScoreMultiplier, _scoreMultiplier);
        }
    }

    private void LifeChanged()
    {
        if (EventLifeChanged != null)
        {
            EventLifeChanged(Lifes);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!_running)
        {
            return;
        }

        // Interactables are handled first, then mystery boxes by tag. Then come solid colliders
        // that are not projectiles. Any other trigger collider is ignored.
        IInteractable interactable = other.GetComponent(typeof(IInteractable)) as IInteractable;
        if (interactable != null)
        {
            interactable.Interact(this);
        }
        else if (other.gameObject.tag == _misteryBoxTag)
        {
            other.gameObject.SetActive(false);
            CollectedMisteryBoxes++;
            if (EventGotMisteryBox != null)
            {
                EventGotMisteryBox();
            }
        }
        else if (!other.isTrigger && other.GetComponent<ProjectileController>() == null && !TryHit(other))
        {
            _contacts.Add(other);
        }
    }

    private void CheckContacts()
    {
        // The loop walks backwards so RemoveAt keeps the remaining indices valid. It stops early
        // once a hit ends the run.
        for (int i = _contacts.Count - 1; i >= 0 && _running; i--)
        {
            Collider contact = _contacts[i];
            // A contact is dropped when it is gone, disabled, inactive, no longer overlapping the
            // hero's box, or has been taken.
            if (contact == null || !contact.enabled || !contact.gameObject.activeInHierarchy || !HeroBounds().Intersects(contact.bounds) || TryHit(contact))
            {
                _contacts.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// The box starts at the feet. At y 0 it spans 0 to 2 standing and 0 to 0.8 while sliding, with
    /// default heights.
    /// </summary>
    private Bounds HeroBounds()
    {
        float height = _sliding ? _slideHeight : _height;
        Vector3 position = transform.position;
        return new Bounds(new Vector3(position.x, position.y + height * 0.5f, position.z), new Vector3(_width, height, _width));
    }

    /// <summary>
    /// Takes an obstacle touched; false when the hero passes above or below it for now. The part of
    /// the hero under the obstacle's box decides: its lateral span around the hero's centre makes
    /// a front hit (low ones are stumbled over), otherwise the side it lies on is hit.
    /// </summary>
    private bool TryHit(Collider other)
    {
        // Returning true here takes the obstacle at no cost, so it is not kept as a contact.
        if (_flying || Invencible || _playAgain)
        {
            return true;
        }

        Bounds hero = HeroBounds();
        Bounds box = other.bounds;
        float feet = hero.min.y;
        // The 0.05 margin treats a box whose top is at foot level as passed below. A sliding hero
        // spanning 0 to 0.8 passes under a box starting at 1.0: this returns false and the box
        // stays in the contacts.
        if (box.max.y <= feet + 0.05f || box.min.y >= hero.max.y)
        {
            return false;
        }
        // The cooldown after a costed hit keeps one obstacle made of several colliders from
        // costing more than once.
        if (_hitTimer > 0f)
        {
            return true;
        }
        _hitTimer = 0.3f;

        // In the tutorial a hit is not paid for: the hero goes through a play-again chunk and
        // meets the failed chunk again.
        Vector3 start;
        float endZ;
        // When LevelController inserts a play-again chunk, the hero is moved to its start and
        // loses nothing. Control stays off until _playAgainEndZ is reached.
        if (_levelController != null && _levelController.InsertPlayAgainChunk(out start, out endZ))
        {
            ResetMotion(start);
            _playAgain = true;
            _playAgainEndZ = endZ;
            if (EventPlayAgainChunkStart != null)
            {
                EventPlayAgainChunkStart();
            }
            return true;
        }

        Vector3 position = transform.position;
        // A front hit needs the hero's centre x strictly inside the obstacle's x span.
        if (box.min.x < position.x && position.x < box.max.x)
        {
            if (box.max.y < feet + _stumbleHeight)
            {
                LoseLife();
                if (EventIgnoreFrontColision != null)
                {
                    EventIgnoreFrontColision(Lifes);
                }
            }
            else
            {
                // The head is hit when the box starts at or above half the standing height, which
                // is feet + 1 with the defaults. A front hit ends the run at once.
                RunnerEnums.BodyPart bodyPart = box.min.y >= feet + _height * 0.5f ? RunnerEnums.BodyPart.Head : RunnerEnums.BodyPart.Body;
                Lifes = 0;
                _running = false;
                LifeChanged();
                if (EventFrontCollision != null)
                {
                    EventFrontCollision(Lifes, other.gameObject, bodyPart);
                }
            }
            return true;
        }

        // The side is chosen by which side of the hero the obstacle's centre lies on.
        RunnerEnums.Direction direction = box.center.x < position.x ? RunnerEnums.Direction.Left : RunnerEnums.Direction.Right;
        LoseLife();
        // Strafing into the obstacle bounces the hero back to the lane it came from.
        if (_strafing && (direction == RunnerEnums.Direction.Left) == (_lane < _previousLane))
        {
            _lane = _previousLane;
            if (EventBackTolane != null)
            {
                EventBackTolane(direction, Lifes);
            }
        }
        else if (EventIgnoreSideColision != null)
        {
            EventIgnoreSideColision(direction, Lifes);
        }
        return true;
    }

    /// <summary>
    /// Each loss restarts the recovery countdown, and reaching zero stops the run.
    /// </summary>
    private void LoseLife()
    {
        Lifes = Mathf.Max(Lifes - 1, 0);
        _recoverTimer = _lifeRecoverTime;
        if (Lifes == 0)
        {
            _running = false;
        }
        LifeChanged();
    }
}
