// Stands in for NGUI's SpringPosition: springs the object's local position to a target, then disables itself.
using UnityEngine;

public class SpringPosition : MonoBehaviour
{
    [SerializeField] private Vector3 _target;
    [SerializeField] private float _strength;

    public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPosition sp = go.GetComponent<SpringPosition>();
        if (sp == null)
        {
            sp = go.AddComponent<SpringPosition>();
        }
        sp._target = pos;
        sp._strength = strength;
        sp.enabled = true;
        return sp;
    }

    private void Update()
    {
        Vector3 pos = Vector3.Lerp(transform.localPosition, _target, 1f - Mathf.Exp(-_strength * Time.deltaTime));
        // NGUI stops once the gap falls under a thousandth of the distance the spring started from
        // and then notifies its finish listeners; this stub stops at a fixed 0.001 units and
        // notifies nobody.
        if ((_target - pos).magnitude < 0.001f)
        {
            pos = _target;
            enabled = false;
        }
        transform.localPosition = pos;
    }
}
