// Part of the player stand-in: players, courses, HUD and dialogs as the authored scenes and prefabs hold what their code
// relies on: the game panel's four player rows (login, nickname, level, tee, handed, emoji, remove) and its course list
// (a ScrollRect whose content carries the infinite scroll and its controller, the category buttons under "Tab" wired to
// the sorts, the course row prefab with "Item/Data (0..3)" and five level stars each), the player-setting popup's four
// rows, the tutorial's pages and buttons, and the choose-data popup's section and toggle-row templates.
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace StandIn.Player
{
    public static partial class GameScenes
    {
        static partial void RegisterHud()
        {
            Placeholders.PrefabBuilders["Popup2/IVPlayerSettingPopup"] = PlayerSettingPopupPrefab;
            Placeholders.PrefabBuilders["Popup2/IVTutorial"] = TutorialPrefab;
            Placeholders.PrefabBuilders["Popup2/IVChooseDataPopup"] = ChooseDataPopupPrefab;
        }

        static GameObject HudButton(GameObject parent, string name) => Child(parent, name, typeof(RectTransform), typeof(Image), typeof(Button));

        /// <summary>The game panel's player setup and course list (IVGamePlayerPanel with its containers), under the given parent.</summary>
        public static IVGamePlayerPanel GamePlayerPanel(GameObject parent)
        {
            var panel = parent.AddComponent<IVGamePlayerPanel>();
            panel._mainContainer = Child(parent, "Main Container", typeof(RectTransform));
            panel._playerContainer = Child(parent, "Player Container", typeof(RectTransform));
            panel._courseContainer = Child(parent, "Course Container", typeof(RectTransform));
            panel._onPlayerSetting = HudButton(panel._mainContainer, "Player Setting").GetComponent<Button>();
            panel._onCourseSelect = HudButton(panel._mainContainer, "Course Select").GetComponent<Button>();
            panel._firstSelect_mainContainer = panel._onPlayerSetting.gameObject;

            panel._playerList = new GameObject[4];
            panel._subPlayer = new Button[3];
            for (int i = 0; i < 4; i++)
            {
                var row = Child(panel._playerContainer, "Player " + (i + 1), typeof(RectTransform));
                foreach (var name in new[] { "Login", "Nickname", "Level", "Tee", "Handed", "Emoji" }) HudButton(row, name);
                if (i > 0) panel._subPlayer[i - 1] = HudButton(row, "Remove").GetComponent<Button>();
                panel._playerList[i] = row;
            }
            panel._firstSelect_playerContainer = panel._playerList[0].transform.GetChild(1).gameObject;
            var buttons = Child(panel._playerContainer, "Buttons", typeof(RectTransform));
            panel._addPlayer = HudButton(buttons, "Add").GetComponent<Button>();
            panel._playerContainerOK = HudButton(panel._playerContainer, "OK").GetComponent<Button>();

            panel._courseSelectOK = HudButton(panel._courseContainer, "OK").GetComponent<Button>();
            Child(panel._courseContainer, "Thumbnail", typeof(RectTransform), typeof(IVCourseThumbnail));
            var list = CourseList(panel._courseContainer, panel._courseSelectOK);
            list.GetComponent<IVCourseItemScrollController>()._ivGamePlayerPanel = panel;
            panel._firstSelect_courseContainer = list._categorybtn[0].gameObject;
            return panel;
        }

        /// <summary>The course list: a ScrollRect whose content holds the rows, with the sort buttons and OK.</summary>
        static IVCourseItemInfiniteScroll CourseList(GameObject parent, Button ok)
        {
            var tab = Child(parent, "Tab", typeof(RectTransform));
            var scroll = Child(parent, "Scroll View", typeof(RectTransform), typeof(ScrollRect));
            var content = Child(scroll, "Content", typeof(RectTransform), typeof(IVCourseItemInfiniteScroll), typeof(IVCourseItemScrollController));
            var list = content.GetComponent<IVCourseItemInfiniteScroll>();
            content.GetComponent<IVCourseItemScrollController>()._infiniteScroll = list;
            list._okbtn = ok;
            list._itemListSize = content.GetComponent<RectTransform>();
            list._GolfCourseItem = CourseRowPrefab();

            var sorts = new UnityEngine.Events.UnityAction[] { list.SortByName, list.SortByCountry, list.SortByHole, list.SortByDistance, list.SortByCourse, list.SortByGreen };
            string[] names = { "Name", "Country", "Holes", "Distance", "Course", "Green" };
            list._categorybtn = new Button[sorts.Length];
            for (int i = 0; i < sorts.Length; i++)
            {
                list._categorybtn[i] = HudButton(Child(tab, names[i], typeof(RectTransform)), "Button").GetComponent<Button>();
                list._categorybtn[i].onClick.AddListener(sorts[i]);
            }
            return list;
        }

        /// <summary>The course row prefab: name, country, holes and length in "Item/Data (0..3)", five stars for each level.</summary>
        static RectTransform CourseRowPrefab()
        {
            var row = Placeholders.MakePrefab("GolfCourseItem", typeof(RectTransform), typeof(Image), typeof(Button), typeof(EventTrigger), typeof(IVGolfCourseItem));
            row.GetComponent<RectTransform>().sizeDelta = new Vector2(1200f, 80f);
            var item = row.GetComponent<IVGolfCourseItem>();
            var data = Placeholders.MakePrefabChild(row, "Item", typeof(RectTransform));
            var texts = new TMP_Text[4];
            for (int i = 0; i < 4; i++)
            {
                var cell = Placeholders.MakePrefabChild(data, "Data (" + i + ")", typeof(RectTransform));
                texts[i] = Placeholders.MakePrefabChild(cell, "Text", typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TMP_Text>();
            }
            (item._courseName, item._country, item._holes, item._length) = (texts[0], texts[1], texts[2], texts[3]);
            item._levelCourse = Stars(row, "Course Level");
            item._levelGreen = Stars(row, "Green Level");
            return row.GetComponent<RectTransform>();
        }

        static Image[] Stars(GameObject row, string name)
        {
            var group = Placeholders.MakePrefabChild(row, name, typeof(RectTransform));
            var stars = new Image[5];
            for (int i = 0; i < 5; i++) stars[i] = Placeholders.MakePrefabChild(group, "Star " + i, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            return stars;
        }

        /// <summary>The choose-data popup: its section template holds a toggle row template (title, toggle) under a list.</summary>
        static void ChooseDataPopupPrefab(GameObject prefab)
        {
            var popup = prefab.GetComponent<VELSALIO.IVChooseDataPopup>();
            popup._selectDataContainer = Placeholders.MakePrefabChild(prefab, "Sections", typeof(RectTransform)).transform;
            var section = Placeholders.MakePrefabChild(popup._selectDataContainer.gameObject, "Section", typeof(RectTransform), typeof(IVSelectDataContainer)).GetComponent<IVSelectDataContainer>();
            section._selectDataParent = Placeholders.MakePrefabChild(section.gameObject, "Items", typeof(RectTransform)).transform;
            var row = Placeholders.MakePrefabChild(section._selectDataParent.gameObject, "Item", typeof(RectTransform), typeof(Toggle), typeof(IVSelectData)).GetComponent<IVSelectData>();
            row._toggle = row.GetComponent<Toggle>();
            row._title = Placeholders.MakePrefabChild(row.gameObject, "Item Label", typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TMP_Text>();
            section._title = Placeholders.MakePrefabChild(section.gameObject, "Title", typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TMP_Text>();
            section._selectDataTemplate = row;
            popup._selectDataContainerProperty = section;
            // The placeholders made for these fields before they were set are not part of the authored popup.
            Object.DestroyImmediate(prefab.transform.Find("_selectDataContainerProperty").gameObject);
            Object.DestroyImmediate(section.transform.Find("_selectDataTemplate").gameObject);
        }

        /// <summary>The player-setting popup: four player rows (rows 2 to 4 hidden until added), a remove button on each of them.</summary>
        static void PlayerSettingPopupPrefab(GameObject prefab)
        {
            var popup = prefab.GetComponent<IVPlayerSettingPopup>();
            popup._playerSettings = new GameObject[4];
            popup._playerSubButtons = new Button[3];
            for (int i = 0; i < 4; i++)
            {
                var row = Placeholders.MakePrefabChild(prefab, "Player " + (i + 1), typeof(RectTransform));
                if (i > 0)
                {
                    popup._playerSubButtons[i - 1] = Placeholders.MakePrefabChild(row, "Remove", typeof(RectTransform), typeof(Image), typeof(Button)).GetComponent<Button>();
                    row.SetActive(false);
                }
                popup._playerSettings[i] = row;
            }
            var add = Placeholders.MakePrefabChild(prefab, "Add", typeof(RectTransform));
            popup._playerAddButton = Placeholders.MakePrefabChild(add, "Button", typeof(RectTransform), typeof(Image), typeof(Button)).GetComponent<Button>();
        }

        /// <summary>The tutorial: each of its three sections has three pages.</summary>
        static void TutorialPrefab(GameObject prefab)
        {
            var tutorial = prefab.GetComponent<IVTutorial>();
            foreach (var (section, pages) in new[] { ("_connectingDeviceGO", "_connectingDevicePages"), ("_usingLaunchMonitorGO", "_usingLaunchMonitorPages"), ("_usingSwingStickGO", "_usingSwingStckPages") })
            {
                var go = Placeholders.MakePrefabChild(prefab, section.Trim('_'), typeof(RectTransform));
                go.SetActive(false);
                var list = new GameObject[3];
                for (int i = 0; i < 3; i++) list[i] = Placeholders.MakePrefabChild(go, "Page " + (i + 1), typeof(RectTransform));
                Set(tutorial, section, go);
                Set(tutorial, pages, list);
            }
            // The home page shows the exit; the paging buttons appear in a section, the next one with its label.
            foreach (var paging in new[] { "_prevButton", "_nextButton" })
                ((Button)typeof(IVTutorial).GetField(paging, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(tutorial)).gameObject.SetActive(false);
            var next = (Button)typeof(IVTutorial).GetField("_nextButton", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(tutorial);
            Placeholders.MakePrefabChild(next.gameObject, "Label", typeof(RectTransform), typeof(TextMeshProUGUI), typeof(IVLocalizedText));
            // The home page's section buttons, the paging buttons and the exit, with the calls the prefab gives them.
            T Field<T>(string name) => (T)typeof(IVTutorial).GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(tutorial);
            var calls = prefab.AddComponent<TutorialButtonCalls>();
            calls.tutorial = tutorial;
            calls.sections = new[] { "ConnectingDeviceButton", "UsingLaunchMonitorButton", "UsingSwingStickButton" }
                .Select(n => Placeholders.MakePrefabChild(Field<GameObject>("_homePage"), n, typeof(RectTransform), typeof(Image), typeof(Button)).GetComponent<Button>()).ToArray();
            calls.previous = Field<Button>("_prevButton");
            calls.next = next;
            calls.exit = Field<IVLocalizedText>("_exit").gameObject.AddComponent<Button>();
        }
    }

    /// <summary>The calls that the tutorial prefab's buttons make, as Unity keeps them with the prefab: each copy's buttons call that
    /// copy (the three sections, previous and next page, close).</summary>
    public class TutorialButtonCalls : MonoBehaviour
    {
        public IVTutorial tutorial;
        public Button[] sections;
        public Button previous, next, exit;

        void Awake()
        {
            sections[0].onClick.AddListener(tutorial.OpenConnectingDevicePage);
            sections[1].onClick.AddListener(tutorial.OpenUsingLaunchMonitorPage);
            sections[2].onClick.AddListener(tutorial.OpenUsingSwingStickage);
            previous.onClick.AddListener(tutorial.PreviousPage);
            next.onClick.AddListener(tutorial.NextPage);
            exit.onClick.AddListener(tutorial.Close);
        }
    }
}
