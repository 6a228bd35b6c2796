/*
 * A level segment that measures its own extent from its child colliders. It exposes connector
 * points where the next segment attaches, along with the player speed range and repeat flag set
 * for it. Awake computes the local bounds once, then creates one default connector at the far z
 * end if the array is empty. Distance reads the z size of those bounds, and LocalBounds throws
 * while they are still zero. Gizmos show the area and the connectors in the editor.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class LevelChunk : MonoBehaviour
{
    [SerializeField]
    private Transform[] _connectors;

    [SerializeField]
    [Range(0, 50)]
    private float _minPlayerSpeed;

    [SerializeField]
    [Range(0, 50)]
    private float _maxPlayerSpeed;

    [SerializeField]
    private bool _canRepeat = true;

    private Bounds _localBounds;

    public Transform[] Connectors
    {
        get { return _connectors; }
    }

    public Bounds LocalBounds
    {
        get
        {
            // ComputeBounds always encloses a point 10 units up, so extents are zero only before
            // Awake has set them.
            if (_localBounds.extents == Vector3.zero)
            {
                throw new UnityException("Invalid chunk local bounds");
            }

            return _localBounds;
        }
    }

    public float MaxPlayerSpeed
    {
        get { return _maxPlayerSpeed; }
    }

    public float MinPlayerSpeed
    {
        get { return _minPlayerSpeed; }
    }

    public float Distance
    {
        get { return LocalBounds.size.z; }
    }

    public bool CanRepeat
    {
        get { return _canRepeat; }
    }


    private void Awake()
    {
        _localBounds = ComputeBounds(true);

        if (_connectors == null || _connectors.Length == 0)
        {
            var connector1 = new GameObject("Connector01");
            connector1.transform.parent = transform;
            // The default connector sits at a local z equal to the bounds' length, e.g. colliders
            // spanning z 0 to 30 put it at z 30.
            connector1.transform.localPosition = new Vector3(0, 0, _localBounds.size.z);
            _connectors = new []{ connector1.transform};
        }
    }

    private void OnDrawGizmosSelected()
    {
        //Draw chunk area
        Gizmos.color = Color.magenta;
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.DrawWireCube(_localBounds.center, _localBounds.size);

        //Draw connectors
        Gizmos.color = Color.green*Color.gray;
        // Each connector is drawn as a small sphere with a one-unit line along its forward axis,
        // showing its position and facing.
        foreach (var connector in _connectors)
        {
            Gizmos.matrix = connector.localToWorldMatrix;
            Gizmos.DrawSphere(Vector3.zero, 0.1f);

            Gizmos.DrawLine(Vector3.zero, Vector3.forward);
        }
    }

    private void OnDrawGizmos2()
    {
        Gizmos.color = Color.black;
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.DrawWireCube(new Vector3(_localBounds.center.x, -0.1f, _localBounds.center.z),
            new Vector3(_localBounds.size.x, 0.05f, _localBounds.size.z));
    }

    private Bounds ComputeBounds(bool includeConnectors)
    {
        // Moving the chunk to the origin with no rotation makes the colliders' world bounds match
        // the chunk's own axes. The transform is restored before returning.
        var currPos = transform.position;
        var currRot = transform.rotation;
        transform.position = Vector3.zero;
        transform.rotation = Quaternion.identity;

        var bounds = new Bounds(Vector3.zero, Vector3.zero);

        var colliders = gameObject.GetComponentsInChildren<Collider>(true);

        if (colliders != null && colliders.Length > 0)
        {
            bounds = colliders[0].bounds;
            for (int i = 1; i < colliders.Length; i++)
            {
                bounds.Encapsulate(colliders[i].bounds);
            }
        }

        // A point 10 units above the origin is always enclosed, which gives a minimum height and
        // nonzero extents even with no colliders.
        bounds.Encapsulate(new Vector3(0f, 10.0f, 0f));
        
        if (includeConnectors)
        {
            foreach (var connector in _connectors)
            {
                // With the chunk at the origin, connector world positions equal their chunk-local
                // positions.
                bounds.Encapsulate(connector.position);
            }
        }

        transform.position = currPos;
        transform.rotation = currRot;

        return bounds;
    }
}
