using UnityEngine;

/// <summary>
/// Shows the tutorial's try-again message after a failed tutorial chunk, for a few seconds of game
/// time or until EndAll.
/// </summary>
public class TutorialController : MonoBehaviour
{
    [SerializeField] private GameObject _tryAgainMessage;
    [SerializeField] private float _messageTime = 2.5f;

    private float _timer;

    private void Start()
    {
        EndAll();
    }

    private void Update()
    {
        if (_timer > 0f && (_timer -= GameTime.DeltaTime) <= 0f)
        {
            EndAll();
        }
    }

    public void ShowTryAgainMessage()
    {
        _tryAgainMessage.SetActive(true);
        _timer = _messageTime;
    }

    public void EndAll()
    {
        _timer = 0f;
        _tryAgainMessage.SetActive(false);
    }
}
