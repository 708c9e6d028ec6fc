/*
 * A scene asset type created from the Scene Data/GameMode asset menu.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;

[CreateAssetMenu(fileName = "New GameModeScene", menuName = "Scene Data/GameMode")]
public class GameModeSO : GameSceneSO
{
}
