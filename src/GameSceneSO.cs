/*
 * Describes a scene asset by its category and an Addressables reference to the scene.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;

public class GameSceneSO : DescriptionBaseSO
{
    public enum GameSceneType
    {
        Menu,
        GameMode,
        Initialization
    }

    public GameSceneType sceneType;
    public AssetReference sceneReference;
}
