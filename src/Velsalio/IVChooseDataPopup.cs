/*
 * Builds a popup that lists groups of game-data keys as toggles and lets the user swap one
 * selected key for another. Set must run before Save is pressed, because it fetches the
 * ToggleGroup and creates one container per named group, each given that same group. Save passes
 * the replaced key and the chosen toggle's key to _changeSelectDataDelegate, then closes.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static IVGameData;

namespace VELSALIO
{
    [RequireComponent(typeof(ToggleGroup))]
    public class IVChooseDataPopup : IVBasePopup
    {
        public Button _closeButton;
        public Button _resetButton;
        public Button _saveButton;
        public Transform _selectDataContainer;
        public IVSelectDataContainer _selectDataContainerProperty;

        private List<GameDataEnum> _selectGameDataList = new List<GameDataEnum>();
        private List<(string, List<GameDataEnum>)> _dataEnumList;
        private GameDataEnum _removeGameData;
        private ToggleGroup _toggleGroup;

        public void Set(List<(string, List<GameDataEnum>)> dataEnumList, GameDataEnum removeGameData)
        {
            _dataEnumList = dataEnumList;
            _removeGameData = removeGameData;

            // Starts from the shared selection minus the key being replaced; List.Remove drops
            // only its first occurrence. Each call to Set appends again.
            _selectGameDataList.AddRange(IVGameData._selectGameDataList);
            _selectGameDataList.Remove(removeGameData);

            _toggleGroup = gameObject.GetComponent<ToggleGroup>();

            for (int i = 0; i < _dataEnumList.Count; i++)
            {
                var container = Instantiate(_selectDataContainerProperty, _selectDataContainer);
                var (_name, _dataKeyList) = _dataEnumList[i];
                container.Set(_name, _dataKeyList, _selectGameDataList, _toggleGroup);
            }
            // The template is hidden only after cloning, so the clones stay active.
            _selectDataContainerProperty.gameObject.SetActive(false);
        }

        private void Start()
        {
            _closeButton.onClick.AddListener(Close);
            _resetButton.onClick.AddListener(Close);
            _saveButton.onClick.AddListener(() =>
           {
               var activeToggle = _toggleGroup.ActiveToggles().FirstOrDefault();
               // With no toggle on, Save does nothing and the popup stays open.
               if (activeToggle == null)
                   return;
               var toggle = activeToggle.GetComponent<IVSelectData>();
               var dataKey = toggle._dataKey;

               _changeSelectDataDelegate.Invoke(_removeGameData, dataKey);

               Close();
           });
        }
    }
}
