// Stands in for NGUI's UITweener: plays from 0 to 1 (forward) or back over a second, after delay;
// at the end it reports onFinished and sends callWhenFinished to eventReceiver. Nothing is drawn.
using UnityEngine;

public class UITweener : MonoBehaviour
{
    public delegate void OnFinished(UITweener tween);

    private const float Duration = 1f;

    public float delay;
    public GameObject eventReceiver;
    public string callWhenFinished;

    public event OnFinished onFinished;

    private float _factor;
    private bool _reverse;
    private bool _started;
    private float _wait;

    public AnimationOrTween.Direction direction
    {
        get { return _reverse ? AnimationOrTween.Direction.Reverse : AnimationOrTween.Direction.Forward; }
    }

    public void Play(bool forward)
    {
        _reverse = !forward;
        enabled = true;
    }

    // Back to the start of the current direction; the delay applies again.
    public void Reset()
    {
        _started = false;
        _factor = _reverse ? 1f : 0f;
    }

    private void Update()
    {
        if (!_started)
        {
            _started = true;
            _wait = delay;
        }
        if (_wait > 0f)
        {
            _wait -= Time.deltaTime;
            return;
        }

        float step = Time.deltaTime / Duration;
        _factor += _reverse ? -step : step;
        // The small margin keeps float sums of frame times from adding a frame.
        if (_reverse ? _factor > 0.0001f : _factor < 0.9999f)
        {
            return;
        }

        _factor = _reverse ? 0f : 1f;
        enabled = false;
        if (onFinished != null)
        {
            onFinished(this);
        }
        if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
        {
            eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
        }
    }
}
