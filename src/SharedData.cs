/*
 * Keeps one object alive across scene loads. It caches IFL text assets and sprite textures in
 * static dictionaries that every instance shares, holds a per-instance name-to-object table, and
 * wraps PlayerPrefs. The caches fill from Resources on request and are never pruned in this class,
 * and PlayerPrefs are flushed to disk when the object is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class SharedData : MonoBehaviour
{
    public static Dictionary<string, Dictionary<string, Texture2D>> IFLAnimationSprites = new Dictionary<string, Dictionary<string, Texture2D>>();

    public static Dictionary<string, TextAsset> IFLTextData = new Dictionary<string, TextAsset>();

    Dictionary<string, object> m_HashDataTable = new Dictionary<string, object>();

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    private void OnDestroy()
    {
        // Flushes any int and float preference writes that have not yet been saved.
        SavePlayerPrefs();
    }

    public void SetIFLData(string path)
    {
        // The _E key alone marks a path as loaded. When that variant does not exist, each call
        // tries all three loads again, and the variants already cached are skipped.
        if (IFLTextData.ContainsKey(path + "_E.ifl"))
            return;

        string[] exts = new string[] { "_E.ifl", "_EU.ifl", "_M.ifl" };

        TextAsset ta = null;

        for (int i = 0; i < exts.Length; i++)
        {
            ta = Resources.Load<TextAsset>(path + exts[i]);

            if (ta && !IFLTextData.ContainsKey(path + exts[i]))
            {
                IFLTextData.Add(path + exts[i], ta);
                continue;
            }
        }
    }

    public void SetIFLAnimationSprite(string bodyId, string seqPath)
    {
        // Loads every sprite under seqPath and converts each one to a Texture2D keyed by sprite
        // name. When names repeat, the first sprite wins.
        Sprite[] sprites = Resources.LoadAll<Sprite>(seqPath);

        if (sprites == null || sprites.Length == 0)
        {
            Debug.LogError("The Provided Base-Atlas Sprite `" + seqPath + "` does not exist!");
            return;
        }

        Dictionary<string, Texture2D> texDict = new Dictionary<string, Texture2D>();

        for (int i = 0; i < sprites.Length; i++)
        {
            if (!texDict.ContainsKey(sprites[i].name))
                texDict.Add(sprites[i].name, IVUtil.SpriteToTexture2D(sprites[i]));
        }

        // A bodyId that already exists keeps its first texture set, and the set just built is
        // dropped.
        if (!IFLAnimationSprites.ContainsKey(bodyId))
            IFLAnimationSprites.Add(bodyId, texDict);

        texDict = null;
    }

    public void SetData(string name, object data)
    {
        // Storing under an existing name overwrites it, so SetData works as an insert-or-update.
        if (m_HashDataTable.ContainsKey(name))
        {
            m_HashDataTable[name] = data;
            return;
        }
        m_HashDataTable.Add(name, data);
    }

    public void RemoveData(string name)
    {
        m_HashDataTable.Remove(name);
    }

    /// <summary>
    /// Data를 가져옵니다.
    /// 가져온후 Cast 캐스팅을 해야 합니다. 비추천.
    /// </summary>      
    public object GetData(string name)
    {
        // Returns null both for a missing name and for a name that was stored with a null value.
        if (!(m_HashDataTable.ContainsKey(name)))
            return null;

        return m_HashDataTable[name];
    }
    public void Clear()
    {
        m_HashDataTable.Clear();
    }

    #region PlayerPrefs 

    //--String------------------
    public void SetPlayerPrefsString(string key, string val = "")
    {
        // Strings are saved to disk immediately. The int and float setters below only change
        // memory until SavePlayerPrefs or OnDestroy runs.
        PlayerPrefs.SetString(key, val);
        PlayerPrefs.Save();
    }

    //--Int------------------
    public void SetPlayerPrefsInt(string key, int val)
    {
        PlayerPrefs.SetInt(key, val);
    }

    //--Float------------------
    public void SetPlayerPrefsFloat(string key, float val)
    {
        PlayerPrefs.SetFloat(key, val);
    }

    //--Get------------------
    public string GetPlayerPrefsString(string key, string defaultVal = "")
    {
        return PlayerPrefs.GetString(key, defaultVal);
    }

    public string GetPlayerPrefsString(string key)
    {
        return PlayerPrefs.GetString(key);
    }

    public int GetPlayerPrefsInt(string key, int defaultVal)
    {
        return PlayerPrefs.GetInt(key, defaultVal);
    }

    public int GetPlayerPrefsInt(string key)
    {
        return PlayerPrefs.GetInt(key);
    }

    public float GetPlayerPrefsFloat(string key, float defaultVal)
    {
        return PlayerPrefs.GetFloat(key, defaultVal);
    }

    public float GetPlayerPrefsFloat(string key)
    {
        return PlayerPrefs.GetFloat(key);
    }

    public void DeletePlayerPrefsKey(string key)
    {
        PlayerPrefs.DeleteKey(key);
    }

    public void DeleteAllPlayerPrefsString()
    {
        // Deletes every stored key of every type, not only strings.
        PlayerPrefs.DeleteAll();
    }

    public void SavePlayerPrefs()
    {
        PlayerPrefs.Save();
    }
    #endregion
}
