/*
 * Base for timed steps that TimeActionController executes in order and resets.
 */
using UnityEngine;

public abstract class ATimeAction : MonoBehaviour {

    public abstract void Execute();

    public abstract void Reset();
}
