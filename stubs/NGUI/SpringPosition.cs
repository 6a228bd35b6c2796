// Stands in for NGUI's SpringPosition: springs the object's local position to a target, then disables itself.
using UnityEngine;

public class SpringPosition : MonoBehaviour
{
    public Vector3 target;
    public float strength = 10f;

    public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPosition sp = go.GetComponent<SpringPosition>();
        if (sp == null)
        {
            sp = go.AddComponent<SpringPosition>();
        }
        sp.target = pos;
        sp.strength = strength;
        sp.enabled = true;
        return sp;
    }

    private void Update()
    {
        Vector3 pos = Vector3.Lerp(transform.localPosition, target, 1f - Mathf.Exp(-strength * Time.deltaTime));
        if ((target - pos).magnitude < 0.001f)
        {
            pos = target;
            enabled = false;
        }
        transform.localPosition = pos;
    }
}
