/*
 * Builds a fixed number of notification rows once in Start by cloning a template, laying the
 * clones along the chosen axis and passing each one to the IVInfiniteScrollSetup components on the
 * same GameObject. After every row has been filled, each setup component gets OnPostSetupItems.
 * Reset destroys the rows and runs the build again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class IVInfiniteScroll : MonoBehaviour
{

    public RectTransform _itemPrototype;
    public RectTransform _NotificationItem;
    public float _spacing;
    public List<string> _list;

    #region declare
    /// <summary>
    /// Number of clones built, limited to 0–30 in the inspector; the setup component hides any rows
    /// beyond the data.
    /// </summary>
    [Range(0, 30)] [SerializeField] private int _instantateItemCount = 10;

    [SerializeField] public Direction _direction = Direction.Vertical;

    public OnItemPositionChange _onUpdateItem = new OnItemPositionChange();

    /// <summary>
    /// Rows in build order; First is the top row, which the notification controller uses as a
    /// navigation target.
    /// </summary>
    public LinkedList<RectTransform> _itemList = new LinkedList<RectTransform>();

    private float _diffPreFramePosition;
    private int _currentItemNo;

    #endregion

    private RectTransform m_rectTransform;
    public RectTransform _rectTransform
    {
        get
        {
            if (m_rectTransform == null)
            {
                m_rectTransform = GetComponent<RectTransform>();
            }
            return m_rectTransform;
        }
    }
    private float _anchoredPosition
    {
        get
        {
            return _direction == Direction.Horizontal ? _rectTransform.anchoredPosition.x : -_rectTransform.anchoredPosition.y;
        }
    }

    private float m_itemScale = -1f;
    public float _itemScale
    {
        get
        {
            if (_itemPrototype != null && m_itemScale == -1f)
            {
                m_itemScale = _direction == Direction.Vertical
                    ? _itemPrototype.sizeDelta.y + _spacing
                    : _itemPrototype.sizeDelta.x + _spacing;
            }
            return m_itemScale;
        }
    }
    
    
    private void Start()
    {

        // Setup components are looked up on this GameObject only, so a controller on a parent or
        // child object is not called.
        var list = GetComponents<MonoBehaviour>().Where((item) => item is IVInfiniteScrollSetup).Select((item) => item as IVInfiniteScrollSetup).ToList();
        
        var scrollRect = GetComponentInParent<ScrollRect>();
        scrollRect.horizontal = _direction == Direction.Horizontal;
        scrollRect.vertical = _direction == Direction.Vertical;
        scrollRect.content = _rectTransform;

        // The notification template replaces _itemPrototype and is hidden so that only the clones
        // show; each clone copies the hidden state and is switched on below.
        _itemPrototype = _NotificationItem;
        _itemPrototype.gameObject.SetActive(false);


        for (var instantateCount = 0; instantateCount < _instantateItemCount; instantateCount++)
        {
            var item = Instantiate(_itemPrototype, transform);

            // The notification controller's ScrollMove reads these index names back with
            // int.Parse.
            item.name = instantateCount.ToString();

            item.anchoredPosition = _direction == Direction.Vertical
                ? new Vector2(0, -_itemScale * instantateCount)
                : new Vector2(_itemScale * instantateCount, 0);
            _itemList.AddLast(item);
            item.gameObject.SetActive(true);

            foreach (var l in list)
            {
                l.OnUpdateItem(instantateCount, item.gameObject);
            }
        }

        // Post-setup runs once, after every row has had OnUpdateItem.
        foreach (var l in list)
        {
            l.OnPostSetupItems();
        }
    }

    public void Reset()
    {
        _onUpdateItem = new OnItemPositionChange();

        foreach (var item in _itemList)
        {
            Destroy(item.gameObject);
        }
        _itemList.Clear();

        // Rebuilds the same number of rows; the template is already hidden from the first build.
        Start();
    }

    #region IV Settings

    #endregion IV Settings

    [Serializable]
    public enum Direction
    {
        Vertical,
        Horizontal
    }

    [Serializable]
    public class OnItemPositionChange : UnityEvent<int, GameObject> { }
}
