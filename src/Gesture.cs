using UnityEngine;

/// <summary>
/// Follows one finger from Start to End and reports it to the input interface: a path longer than
/// MinimumAmplitude (in inches) is a swipe, reported once as soon as it is long enough and lies in
/// one of the direction sectors; a shorter one is a tap. Swipes between the sectors are ignored.
/// </summary>
public class Gesture
{
    public enum GestureTotalDirections
    {
        Four,
        Eight
    }

    public struct GestureData
    {
        public int angle;
        public RunnerEnums.Direction direction;
        public GestureTotalDirections totalDirections;
    }

    // Used when the screen does not report its density.
    private const float DefaultDpi = 160f;

    // Sector order of DirectionRange: each direction is a pair of start and end angles; an
    // eight-way table has a diagonal pair after each, which no direction takes.
    private static readonly RunnerEnums.Direction[] SectorDirections =
    {
        RunnerEnums.Direction.Up, RunnerEnums.Direction.Right, RunnerEnums.Direction.Down, RunnerEnums.Direction.Left
    };

    public static float MinimumAmplitude;
    public static GestureTotalDirections TotalDirections;

    /// <summary>
    /// Start/end angle pairs in degrees, clockwise from up (right is 90, left -90, down ±180), in
    /// the order up, right, down, left, with the diagonals between them when TotalDirections is
    /// Eight. A pair whose start is above its end wraps through ±180.
    /// </summary>
    public static float[] DirectionRange;

    private readonly IInputInterface _inputInterface;
    private Vector2 _startPosition;
    private bool _tracking;

    public Gesture(IInputInterface inputInterface)
    {
        _inputInterface = inputInterface;
    }

    public void Start(Vector2 position)
    {
        _startPosition = position;
        _tracking = true;
    }

    public void Process(Vector2 position)
    {
        if (_tracking && IsSwipe(position) && ReportSwipe(position))
        {
            _tracking = false;
        }
    }

    public void End(Vector2 position)
    {
        if (!_tracking)
        {
            return;
        }

        _tracking = false;
        if (IsSwipe(position))
        {
            ReportSwipe(position);
        }
        else
        {
            _inputInterface.HandleTap(position);
        }
    }

    public void Cancel()
    {
        _tracking = false;
    }

    private bool IsSwipe(Vector2 position)
    {
        float dpi = Screen.dpi > 0f ? Screen.dpi : DefaultDpi;
        return Vector2.Distance(_startPosition, position) / dpi > MinimumAmplitude;
    }

    private bool ReportSwipe(Vector2 position)
    {
        Vector2 delta = position - _startPosition;
        float angle = Mathf.Atan2(delta.x, delta.y) * Mathf.Rad2Deg;

        int step = TotalDirections == GestureTotalDirections.Eight ? 4 : 2;
        for (int i = 0; DirectionRange != null && i < SectorDirections.Length && step * i + 1 < DirectionRange.Length; ++i)
        {
            float start = DirectionRange[step * i];
            float end = DirectionRange[step * i + 1];
            bool inside = start <= end ? angle >= start && angle <= end : angle >= start || angle <= end;
            if (inside)
            {
                GestureData data;
                data.angle = Mathf.RoundToInt(angle < 0f ? angle + 360f : angle) % 360;
                data.direction = SectorDirections[i];
                data.totalDirections = TotalDirections;
                _inputInterface.HandleGesture(data);
                return true;
            }
        }
        return false;
    }
}
