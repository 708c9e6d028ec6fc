/*
 * Runs the per-mode main menu. Awake picks the title's localization key from _landingpage, Start
 * wires the home, graphic-mode and data-mode buttons, and OnEnable focuses the graphic-mode button
 * after a short delay. Each button sets IVConfig._landingPage before calling
 * IVUtil.IVMoveToLandingPageDelegate, so the page is in place when the move runs.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

/// <summary>
/// IVMainMenuPanel
/// </summary>
public class IVMainMenuPanel : MonoBehaviour
{
    public Button _homeButton;
    public TMP_Text _titleText;
    TMP_Text uiFontAsset;
    public Button _graphicModeButton;
    public Button _dataModeButton;

    public IVConfig.LANDINGPAGE _landingpage;
    public IVConfig.LANDINGPAGE _datamodepage;

    void Awake()
    {
        string title = null;
        // Only the five *_SCENE values have a key. Any other value leaves title null when it is
        // passed to UpdateLocalizeKey.
        switch (_landingpage)
        {
            case IVConfig.LANDINGPAGE.DRIVINGRANGES_SCENE:
                title = "Scene.Main.Menu.DrivingRanges.Title";
                break;

            case IVConfig.LANDINGPAGE.PUTTINGPRACTICE_SCENE:
                title = "Scene.Main.Menu.PuttingPractice.Title";
                break;

            case IVConfig.LANDINGPAGE.NEARPIN_SCENE:
                title = "Scene.Main.Menu.Nearpin.Title";
                break;

            case IVConfig.LANDINGPAGE.GAME_SCENE:
                title = "Scene.Main.Menu.Game.Title";
                break;

            case IVConfig.LANDINGPAGE.MULTI_SCENE:
                title = "Scene.Main.Menu.Multi.Title";
                break;
        }

        _titleText.GetComponent<IVLocalizedText>().UpdateLocalizeKey(title);
    }

    void Start()
    {
        _homeButton.onClick.AddListener(() =>
        {
            IVSoundHelper.PlayMenuClick();
            IVConfig._landingPage = IVConfig.LANDINGPAGE.HOME_PAGE;
            // Requires an IVGamePlayerPanel on this same object. It is reset to show only its main
            // container before leaving for home.
            this.GetComponent<IVGamePlayerPanel>()._mainContainer.SetActive(true);
            this.GetComponent<IVGamePlayerPanel>()._playerContainer.SetActive(false);
            this.GetComponent<IVGamePlayerPanel>()._courseContainer.SetActive(false);
            IVUtil.IVMoveToLandingPageDelegate();
        });

        _graphicModeButton.onClick.AddListener(() =>
        {
            IVSoundHelper.PlayMenuClick();

            if (_landingpage == IVConfig.LANDINGPAGE.GAME_SCENE)
            {
                // The current selection is saved so it can be restored after the popup closes,
                // whether or not the user confirmed.
                GameObject go = EventSystem.current.currentSelectedGameObject;
                IVUtil.ShowGameSceneEntrancePopup((callback) =>
                {
                    if (callback == true)
                    {
                        IVConfig._landingPage = _landingpage;

                        IVUtil.IVMoveToLandingPageDelegate();
                    }
                    EventSystem.current.SetSelectedGameObject(go);
                });
            }
            else
            {
                IVConfig._landingPage = _landingpage;

                IVUtil.IVMoveToLandingPageDelegate();
            }
        });

        _dataModeButton.onClick.AddListener(() =>
        {
            IVSoundHelper.PlayMenuClick();
            IVConfig._landingPage = _datamodepage;
            IVUtil.IVMoveToLandingPageDelegate();
        });

    }

    void OnEnable()
    {
        // Invoke looks the method up by its name string, so renaming InvokeSelectGameObject would
        // silently stop the focus.
        Invoke("InvokeSelectGameObject", 0.1f);
    }

    void InvokeSelectGameObject()
    {
        IVUtil.SetSelectedGameObject(_graphicModeButton.gameObject);
    }
}
