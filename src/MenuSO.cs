/*
 * A scene asset type created from the Scene Data/Menu asset menu.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;

[CreateAssetMenu(fileName = "New Menu", menuName = "Scene Data/Menu")]
public class MenuSO : GameSceneSO
{
}
