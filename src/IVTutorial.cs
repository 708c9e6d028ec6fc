/*
 * Tutorial popup with a home page and three sections: connecting a device, using the launch
 * monitor and using the swing stick. Each Open method hides the home page, shows its section at
 * page 0 and sets a localization key prefix. NextPage and PreviousPage step through that section's
 * pages and build the title key from the prefix, "Title" and the one-based page number. Leaving
 * the last page returns to the home page. ToggleExitGroup swaps the exit button with the previous
 * and next buttons on each entry and exit.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using VELSALIO;

public class IVTutorial : IVBasePopup
{
    [SerializeField] private IVLocalizedText _title;
    [SerializeField] private IVLocalizedText _exit;

    [Space]
    [SerializeField] private GameObject _homePage;
    [SerializeField] private GameObject _connectingDeviceGO;
    [SerializeField] private GameObject _usingLaunchMonitorGO;
    [SerializeField] private GameObject _usingSwingStickGO;

    [Space]
    [SerializeField] private GameObject[] _connectingDevicePages = null;
    [SerializeField] private GameObject[] _usingLaunchMonitorPages = null;
    [SerializeField] private GameObject[] _usingSwingStckPages = null;

    [Space]
    [SerializeField] private Button _prevButton;
    [SerializeField] private Button _nextButton;
    /// <summary>
    /// Page array of the open section. While it is null, before any section opens, both page
    /// buttons do nothing.
    /// </summary>
    private GameObject[] _currentPages;
    private int _index = 0;

    /// <summary>
    /// Prefix for the title keys of the open section.
    /// </summary>
    private string _currentLocalizationKeyPrefix;

    public void Start()
    {
        // m_firstSelectedObject comes from IVBasePopup.
        IVUtil.SetSelectedGameObject(m_firstSelectedObject);
    }

    public void Set(Action callback)
    {
        SetCallback(callback);
    }

    // 연결 하기
    public void OpenConnectingDevicePage()
    {
        _homePage.SetActive(false);
        _connectingDeviceGO.SetActive(true);
        _index = 0;
        _currentPages = _connectingDevicePages;
        _currentLocalizationKeyPrefix = "Tutorial.ConnectingDevice.";

        // Shows only the first page of the section.
        for (int i = 0; i < _currentPages.Length; i++)
        {
            _currentPages[i].SetActive(i == _index);
        }

        _title.UpdateLocalizeKey("Tutorial.ConnectingDevice.Title1");

        ToggleExitGroup();
    }

    // 골프기기 사용하기
    public void OpenUsingLaunchMonitorPage()
    {
        _homePage.SetActive(false);
        _usingLaunchMonitorGO.SetActive(true);
        _index = 0;
        _currentPages = _usingLaunchMonitorPages;
        _currentLocalizationKeyPrefix = "Tutorial.UsingLaunchMonitor.";

        for (int i = 0; i < _currentPages.Length; i++)
        {
            _currentPages[i].SetActive(i == _index);
        }

        _title.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Tutorial.UsingLaunchMonitor.Title1");

        ToggleExitGroup();
    }

    // 스윙스틱 사용하기
    public void OpenUsingSwingStickage()
    {
        _homePage.SetActive(false);
        _usingSwingStickGO.SetActive(true);
        _index = 0;
        _currentPages = _usingSwingStckPages;
        _currentLocalizationKeyPrefix = "Tutorial.UsingSwingStick.";
        for (int i = 0; i < _currentPages.Length; i++)
        {
            _currentPages[i].SetActive(i == _index);
        }

        _title.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Tutorial.UsingSwingStick.Title1");

        ToggleExitGroup();
    }

    public void NextPage()
    {
        if (_currentPages == null) return;

        // On the last page, Next acts as OK and closes the section.
        if (_index >= _currentPages.Length - 1)
        {
            ClosePage();
            return;
        }

        _currentPages[_index].SetActive(false);
        _currentPages[++_index].SetActive(true);

        // The key number is one-based, so moving from index 0 to 1 selects the current prefix's
        // "Title2" key.
        _title.UpdateLocalizeKey($"{_currentLocalizationKeyPrefix}Title" + (_index + 1));

        // For a section of 3 pages, reaching index 2 relabels Next as OK.
        if (_index == _currentPages.Length - 1)
        {
            _nextButton.GetComponentInChildren<IVLocalizedText>().UpdateLocalizeKey("Common.OK");
        }
    }

    public void PreviousPage()
    {
        if (_currentPages == null) return;

        // Does nothing on the first page.
        if (_index <= 0) return;

        _currentPages[_index].SetActive(false);
        _currentPages[--_index].SetActive(true);
        _title.UpdateLocalizeKey($"{_currentLocalizationKeyPrefix}Title" + (_index + 1));
        // After stepping back the page is never the last one, so the label returns to Next.
        _nextButton.GetComponentInChildren<IVLocalizedText>().UpdateLocalizeKey("Tutorial.Next");
    }

    /// <summary>
    /// Flips each of exit, previous and next to the opposite of its current state. It must run once
    /// on entering a section and once on leaving, so exit shows only on the home page. Focus goes
    /// to exit when it is shown, otherwise to next.
    /// </summary>
    private void ToggleExitGroup()
    {
        _exit.gameObject.SetActive(!_exit.gameObject.activeInHierarchy);
        _prevButton.gameObject.SetActive(!_prevButton.gameObject.activeInHierarchy);
        _nextButton.gameObject.SetActive(!_nextButton.gameObject.activeInHierarchy);
        IVUtil.SetSelectedGameObject(_exit.gameObject.activeInHierarchy ? _exit.gameObject : _nextButton.gameObject);
    }

    private void ClosePage()
    {
        _connectingDeviceGO.SetActive(false);
        _usingLaunchMonitorGO.SetActive(false);
        _usingSwingStickGO.SetActive(false);
        _homePage.SetActive(true);
        ToggleExitGroup();
        _nextButton.GetComponentInChildren<IVLocalizedText>().UpdateLocalizeKey("Tutorial.Next");
        _title.UpdateLocalizeKey("Tutorial.Title");
    }

    /// <summary>
    /// Restores focus to what was selected before the popup opened.
    /// </summary>
    public override void Close()
    {
        base.Close();
        IVUtil.SetLastSelectedGameObject();
    }
}
