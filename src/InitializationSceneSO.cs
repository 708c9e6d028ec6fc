/*
 * A scene asset type created from the Scene Data/InitializationScene asset menu.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;

[CreateAssetMenu(fileName = "New InitializationScene", menuName = "Scene Data/InitializationScene")]
public class InitializationSceneSO : GameSceneSO
{
}
