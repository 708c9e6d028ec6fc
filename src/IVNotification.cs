/*
 * Rebuilds the notice list each time the panel is enabled. Notices whose category is "urgent" are
 * skipped, one item is stacked per remaining notice, and the items are linked into an explicit
 * up/down navigation chain that starts at _notificationButton.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class IVNotification : MonoBehaviour {
	IVHome ivHome;
	public GameObject _container;
	public RectTransform _notificationItem;
	public Button _notificationButton;
	/// <summary>
	/// -1 marks the value as not yet computed; the getter then caches item height plus _spacing, so
	/// later changes to either are not picked up.
	/// </summary>
	private float m_itemScale = -1;
	public float _itemScale {
		get {
			if(_notificationItem != null && m_itemScale == -1) {
				m_itemScale = _notificationItem.sizeDelta.y + _spacing;
			}
			return m_itemScale;
		}
	}

	public float _spacing = 0f;

	private List<IVNotificationItem> _list = new List<IVNotificationItem>();

	private void Awake() {
		ivHome = transform.parent.GetComponent<IVHome>();
	}

	private void OnEnable() {
		// Destroy takes effect at the end of the frame, so old children are still present while
		// the new ones are added.
		if(_container.transform.childCount > 0) {
			foreach(Transform item in _container.transform) {
				Destroy(item.gameObject);
			}
			_list.Clear();
		}

		int count = 0;
		for(int i = 0; SingletonMonoBehaviour<IVNoticeManager>.Instance.notice.notices != null && i < SingletonMonoBehaviour<IVNoticeManager>.Instance.notice.notices.Length; i++) {
			if(SingletonMonoBehaviour<IVNoticeManager>.Instance.notice.notices[i].category == "urgent")
				continue;
			RectTransform rect = Instantiate(_notificationItem, _container.transform);
			// The name keeps the notice's index in the notices array, so skipped notices leave
			// gaps in the numbering.
			rect.name = (i).ToString();
			// count only advances for shown items, so the stack has no gaps: with a step of 100
			// the items sit at 0, -100 and -200.
			rect.anchoredPosition = new Vector2(0, -_itemScale * count);
			count++;

			rect.gameObject.SetActive(true);

			_list.Add(rect.GetComponent<IVNotificationItem>());

			rect.GetComponent<IVNotificationItem>().UpdateItem(i, SingletonMonoBehaviour<IVNoticeManager>.Instance.notice);
		}

		for(int i = 0; i < _list.Count; i++) {
			Navigation navigation = new Navigation();
			navigation.mode = Navigation.Mode.Explicit;

			// The first item links up to the button, and the button's down link is pointed back at
			// it; the last item gets no down link.
			if(i == 0) {
				navigation.selectOnUp = _notificationButton;
				Navigation original = _notificationButton.navigation;
				original.selectOnDown = _list[i].GetComponent<Button>();
				_notificationButton.navigation = original;
			} else {
				navigation.selectOnUp = _list[i - 1].GetComponent<Button>();
			}

			if(i + 1 < _list.Count) {
				navigation.selectOnDown = _list[i + 1].GetComponent<Button>();
			}

			_list[i].GetComponent<Button>().navigation = navigation;
		}
	}
}
