/*
 * Eases this object toward a target once StartFollow is called: x and y chase the target each late
 * update, while the z offset shrinks from its starting value to zero over two seconds.
 */
using UnityEngine;

public class PetFollow : MonoBehaviour
{
    private Transform _target;
    private bool _follow;
    private float _smoothMultiplier;

    [SerializeField]
    private float _followSmoothX = 2;

    [SerializeField]
    private float _followSmoothY = 4;

    void LateUpdate()
    {
        if (_follow)
        {
            Vector3 pos = transform.position;
            pos.x = Mathf.Lerp(pos.x, _target.position.x, GameTime.DeltaTime * _followSmoothX * _smoothMultiplier);
            pos.y = Mathf.Lerp(pos.y, _target.position.y, GameTime.DeltaTime * _followSmoothY * _smoothMultiplier);
            // Uses the factor before it grows; with a starting offset of 4, after about one second
            // the factor is 0.5 and the pet sits 2 units from the target in z.
            float zmod = _target.position.z + Mathf.Lerp(_initialDist, 0, _zlerpFactor);
            _zlerpFactor = Mathf.Clamp01(_zlerpFactor + (GameTime.DeltaTime * 0.5f));
            pos.z = zmod;
            transform.position = pos;
        }
    }

    public void StartFollow(Transform target, float smoothMultiplier = 1)
    {
        _target = target;
        _follow = true;
        _smoothMultiplier = smoothMultiplier;
        _zlerpFactor = 0;
        _initialDist = transform.position.z - _target.position.z;
    }

    private float _zlerpFactor;
    private float _initialDist;
}
