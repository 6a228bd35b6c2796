/*
 * Pages a horizontal row of store items inside a vertically dragged panel, snaps to registered
 * stop positions and reports which item has focus. Awake creates the child container that actually
 * moves, and AddObjectPos registers the stops. NGUI press and drag messages decide, for each
 * gesture, whether it pages horizontally or scrolls the panel vertically. An optional
 * back-and-forth auto scroll sweeps between the first and last stops until the player pages by
 * hand; after that, a saved preference keeps it off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VerticalStoreList : MonoBehaviour {
    [SerializeField]
    private UISprite _leftArrow;
    [SerializeField]
    private UISprite _rightArrow;

    private GameObject _listObject;
    /// <summary>
    /// Target list positions, one per item in the order they were added, stored already negated.
    /// </summary>
    private List<float> _scrollPositions;
    
    private UIDragPanelContents _dragPanel;

    private ScrollMode _scrollMode;
    private bool _pageNotChanged;

    /// <summary>
    /// Index of the stop the list last snapped to; FindScrollPosition updates it.
    /// </summary>
    private int _selectedIndex;

    private enum ScrollMode { Vertical, Horizontal, None }
    private SpringPosition _springPosition;
    /// <summary>
    /// Saved flag, 1 by default, that allows auto scroll until DisableAutoScroll writes 0.
    /// </summary>
    private static readonly string StartAutoScrollSaveKey = "StartAutoScroll2";
    private bool _autoScroll;
    private float _time;
    private float _targetPos;
    private int _initialPosIndex;
    private int _finalPosIndex;

    private VerticalListData _listData;

    public class VerticalListData
    {
        public GameObject GameObjectData;
        public IList ListData;

        public VerticalListData(GameObject gameObjectData, IList listData)
        {
            GameObjectData = gameObjectData;
            ListData = listData;
        }
    }

    /// <summary>
    /// Last focused index, starting at 0, so focusing item 0 raises nothing until some other item
    /// has had focus.
    /// </summary>
    private int _currentIndexFocus;
    public Action<VerticalListData, int> EventItemFocus;

    public Transform ListTransform
    {
        get
        {
            return _listObject.transform;
        }
    }

    private void Awake()
    {
        // The list moves this child container rather than itself, and its spring stays off until a
        // release starts it.
        _listObject = InstantiateEmptyListItem(this.transform);
        _springPosition = _listObject.AddComponent<SpringPosition>();
        _springPosition.enabled = false;
        _dragPanel = this.GetComponent<UIDragPanelContents>();

        _scrollPositions = new List<float>();
        _scrollMode = ScrollMode.None;
    }

    public void SetListData(VerticalListData listData)
    {
        _listData = listData;
    }

    public void StartAutoScroll()
    {
        var doAutoScroll = (PlayerPrefs.GetInt(StartAutoScrollSaveKey, 1) == 1);
        if (doAutoScroll)
        {
            // The sweep runs from the first stop to the last, so stops must already be added
            // because Update indexes them.
            _initialPosIndex = 0;
            _finalPosIndex = _scrollPositions.Count - 1;
            _time = 0;
            _autoScroll = true;
        }
    }

    public void StopAutoScroll()
    {
        _autoScroll = false;
    }

    public void DisableAutoScroll()
    {
        var doAutoScroll = (PlayerPrefs.GetInt(StartAutoScrollSaveKey, 1) == 1);
        if (doAutoScroll)
        {
            PlayerPrefs.SetInt(StartAutoScrollSaveKey, 0);
            PlayerPrefs.Save();
        }
    }

    void Update()
    {
        if (_autoScroll)
        {
            // Interpolates between the two end stops and converts the result to world x using the
            // list's scale.
            var movePosition = Mathf.Lerp(_scrollPositions[_initialPosIndex], _scrollPositions[_finalPosIndex], _time);
            _listObject.transform.position = new Vector3(movePosition * _listObject.transform.lossyScale.x, _listObject.transform.position.y, _listObject.transform.position.z);

            // Advancing by 0.1 per second makes each sweep take ten seconds; at the end the two
            // ends swap, so the list moves back and forth.
            _time = Mathf.Clamp01(_time + GameTime.DeltaTime * .1f);
            if (_time >= 1)
            {
                if (_initialPosIndex == 0)
                {
                    _initialPosIndex = _scrollPositions.Count - 1;
                    _finalPosIndex = 0;
                }
                else
                {
                    _initialPosIndex = 0;
                    _finalPosIndex = _scrollPositions.Count - 1;
                }

                _time = 0;
            }

            // Dividing world x by the scale gives the units in which the stops are measured.
            var listPos = _listObject.transform.position.x / _listObject.transform.lossyScale.x;
            var index = FindClosestPositionIndex(listPos);
            RaiseFocusEvent(index);
        }
    }

    private void OnPress(bool pressed)
    {
        // Any press stops auto scroll; a press that was the one to stop it skips the snapshot
        // below.
        var wasActive = _autoScroll;
        _autoScroll = false;
        if (pressed)
        {
            if (!wasActive)
            {
                // Updates _selectedIndex from where the list sits now, so the release can compare
                // against it.
                FindScrollPosition();
            }
        }
        else
        {
            // On release, vertical scrolling returns, the next drag chooses its axis again, and
            // the list springs to the chosen stop with strength 14.
            _dragPanel.enabled = true;
            _scrollMode = ScrollMode.None;
            SpringPosition.Begin(_listObject, FindScrollPosition(), 14);
            RaiseFocusEvent(_selectedIndex);
        }
    }

    private void OnDrag(Vector2 delta)
    {
        // The first drag delta of a gesture fixes its axis: a mostly horizontal delta pages the
        // list and locks the panel, and any other delta scrolls the panel.
        if (_scrollMode == ScrollMode.None)
        {
            _springPosition.enabled = false;
            if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
            {
                _dragPanel.enabled = false;
                _scrollMode = ScrollMode.Horizontal;
                // Paging by hand turns auto scroll off for good through the saved flag.
                DisableAutoScroll();
            }
            else
            {
                _scrollMode = ScrollMode.Vertical;
            }
        }

        if (_scrollMode == ScrollMode.Horizontal)
        {
            _listObject.transform.Translate(delta.x * _listObject.transform.lossyScale.x, 0, 0);
            var listPos = _listObject.transform.position.x / _listObject.transform.lossyScale.x;
            var index = FindClosestPositionIndex(listPos);
            RaiseFocusEvent(index);
        }
    }
    
    void RaiseFocusEvent(int index)
    {
        // Fires only when the index changes.
        if (_currentIndexFocus != index && EventItemFocus != null)
        {
            EventItemFocus(_listData, index);            
        }
        _currentIndexFocus = index;        
    }

    /// <summary>
    /// Linear scan for the nearest stop; ties keep the lower index, and an empty list returns 0.
    /// </summary>
    int FindClosestPositionIndex(float listPos)
    {
        var closestIndex = 0;
        var closestDif = float.MaxValue;
        for (int i = 0; i < _scrollPositions.Count; i++)
        {
            var scrollPos = _scrollPositions[i];
            var positionDif = Mathf.Abs(listPos - scrollPos);
            if(positionDif < closestDif)
            {
                closestDif = positionDif;
                closestIndex = i;
            }
        }

        return closestIndex;
    }

    private Vector3 FindScrollPosition()
    {
        var listPos = _listObject.transform.position.x / _listObject.transform.lossyScale.x;
        var closestIndex = FindClosestPositionIndex(listPos);
        var direction = listPos - _scrollPositions[closestIndex];

        // A drag of more than 10 units that has not reached another stop still pages one step. For
        // example, with stops 0, -200 and -400, item 1 selected and the list at -180, direction is
        // 20, so index 0 is chosen.
        if (closestIndex == _selectedIndex && Mathf.Abs(direction) > 10)
        {
            if (direction > 0)
            {
                closestIndex--;
            }
            else
            {
                closestIndex++;
            }
        }

        // Clamping keeps a step past either end within range.
        if (closestIndex < 0)
            closestIndex = 0;
        else if (closestIndex > _scrollPositions.Count - 1)
            closestIndex = _scrollPositions.Count - 1;

        _selectedIndex = closestIndex;
        return new Vector3(_scrollPositions[closestIndex], 0,    0);
    }

    private GameObject InstantiateEmptyListItem(Transform parent)
    {
        return new GameObject(name: "empty")
        {
            transform =
            {
                parent = parent,
                localPosition = Vector3.zero,
                localScale = Vector3.one
            }
        };
    }

    public void AddObjectPos(float pos)
    {
        // Stored negated, so larger positions become stops further to the left.
        _scrollPositions.Add(-pos);
    }
}
