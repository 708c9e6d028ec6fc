/*
 * Loads a CSV table of per-language strings and serves lookups and font switching for TextMeshPro
 * texts. OnAwake prepares one empty dictionary per Language value and starts ReadLocalizationCSV.
 * That coroutine downloads the table, falls back to a cached copy and then to a bundled resource,
 * fills the dictionaries and applies the language saved in PlayerPrefs. ChangeLanguage picks the
 * font and raises OnLocalizationChanged, and the Localize overloads read the current language's
 * dictionary; the TMP_Text overload does nothing until loading has finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using BestHTTP;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Events;

public class IVLocalizationManager : SingletonMonoBehaviour<IVLocalizationManager>
{
    /// <summary>
    /// Order matters: a value's index selects both its CSV column (index + 1) and its Addressables
    /// font key in keys.
    /// </summary>
    public enum Language
    {
        english,    //영문...
        korean,     //한국어
        japanese,   //일본어
        vietnamese, //베트남어
    }

    private Language _currentLanguage;

    public Language CurrentLanguage => _currentLanguage;

    [SerializeField]
    private TMP_FontAsset _defaultFontAsset;
    private TMP_FontAsset _localizeFontAsset;

    private string[] keys = { "EnglishFont", "KoreanFont", "JapaneseFont", "VietnameseFont" };
    private bool _hasRead = false;


    [HideInInspector]
    public UnityEvent OnLocalizationChanged = new UnityEvent();

    private readonly Dictionary<Language, Dictionary<string, string>> languageDic = new Dictionary<Language, Dictionary<string, string>>();
    private readonly string _csvKey = "";

    protected override void OnAwake()
    {
        foreach (Language item in Enum.GetValues(typeof(Language)))
        {
            languageDic.Add(item, new Dictionary<string, string>());
        }

        StartCoroutine(ReadLocalizationCSV());
    }

    private IEnumerator ReadLocalizationCSV()
    {
        // Runs at most once per instance, since _hasRead is set only after parsing finishes.
        if (_hasRead) yield break;
        
        string csv = string.Empty;

        // 로컬 캐싱
        string resultFile = Path.Combine(Application.persistentDataPath + $"/Localization_lorrovex.csv");
        string strURL = IVConfig.IV_LOCALIZATION_CSV_URL;
        
        var request = new HTTPRequest(new Uri(strURL));
        var handle = request.GetAsStringAsync();
        // Yields until BestHTTP ends the request; a finished request without IsSuccess, or any
        // other end state, falls back to the cached file.
        yield return request;

        if (request.State == HTTPRequestStates.Finished)
        {
            if (request.Response.IsSuccess)
            {
                // A successful download overwrites the cache in persistentDataPath so later starts
                // without a download can reuse it.
                csv = handle.Result;
                StreamWriter writer;
                FileInfo t = new FileInfo(resultFile);
                writer = t.CreateText();
                writer.Write(handle.Result);
                writer.Close();
            }
            else
            {
                if (File.Exists(resultFile))
                {
                    StreamReader reader = new StreamReader(resultFile);
                    csv = reader.ReadToEnd();
                    reader.Close();
                }
            }
        }
        else
        {
            if (File.Exists(resultFile))
            {
                StreamReader reader = new StreamReader(resultFile);
                csv = reader.ReadToEnd();
                reader.Close();
            }
        }

        // Reached with no download and either no cache file or an empty one, in which case the
        // table bundled in Resources is used.
        if (csv == string.Empty)
        {
            csv = Resources.Load<TextAsset>($"Localization_lorrovex").text;
        }
        
        StringReader reader2 = new StringReader(csv);
        // The first line is a header and is discarded.
        string line = reader2.ReadLine();
        int langLength = Enum.GetValues(typeof(Language)).Length;
        while ((line = reader2.ReadLine()) != null)
        {
            string[] lineArray = line.Split(",");
            string key = lineArray[0];
            // Cells cannot hold real commas because lines are split on them; the text "[comma]" in
            // columns 1 to 4 becomes ", ", so "a[comma]b" becomes "a, b".
            if (lineArray.Length > langLength)
            {
                for (int i = 1; i <= langLength; i++)
                {
                    lineArray[i] = lineArray[i].Replace("[comma]", ", ");
                }
            }

            // Rows need a key and more than four cells, and shorter rows are skipped.
            // Dictionary.Add throws on a repeated key, which stops the coroutine before _hasRead
            // is set. For example, "HELLO,Hi,b,c,d" maps english to "Hi" and vietnamese to "d".
            if (!string.IsNullOrEmpty(key) && key.Length > 0 && lineArray.Length > langLength)
            {
                for (Language item = Language.english; item <= Language.vietnamese; item++)
                {
                    languageDic[item].Add(key, lineArray[(int)item + 1]);
                }
            }
        }

        _hasRead = true;
        // A stored index of 0, the default, means english.
        ChangeLanguage((Language)PlayerPrefs.GetInt("Language", 0));
        PrintCharacterSets(Language.japanese);
    }

    /// <summary>
    /// For non-English languages listeners are notified twice: first with the Resources font (the
    /// Korean font unless japanese or vietnamese is chosen), then again once the Addressables font
    /// loads, after which the Resources font is unloaded. If that load fails, the Resources font
    /// stays.
    /// </summary>
    public void ChangeLanguage(Language language)
    {
        _currentLanguage = language;
        if (_currentLanguage == Language.english)
        {
            OnLocalizationChanged.Invoke();
        }
        else
        {
            string fontName = "Fonts & Materials/IV_Korean SDF";
            if(language == Language.japanese)
                fontName = "Fonts & Materials/IV_Japanese SDF";
            if (language == Language.vietnamese)
                fontName = "Fonts & Materials/IV_Vietnamese SDF";
                
            TMP_FontAsset font = Resources.Load<TMP_FontAsset>(fontName);
            _localizeFontAsset = font;
            
            OnLocalizationChanged.Invoke();
            Addressables.LoadAssetAsync<TMP_FontAsset>(keys[(int)_currentLanguage]).Completed += op =>
            {
                if (op.Status == UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationStatus.Succeeded)
                {
                    TMP_FontAsset loadedFont = op.Result;
                    TMP_FontAsset orgFont = _localizeFontAsset;
                    _localizeFontAsset = loadedFont;
                    OnLocalizationChanged.Invoke();
                    Resources.UnloadAsset(orgFont);
                }
            };
        }
    }

    public string Localize(string key)
    {
        // A missing key answers with the "No Key:" marker that the callers test for.
        return languageDic[_currentLanguage].TryGetValue(key, out string text) ? text : "No Key: " + key;
    }

    /// <summary>
    /// Fonts are applied before the key check, so an empty key still updates the font; a
    /// non-English language with no font loaded yet leaves the text unchanged.
    /// </summary>
    public void Localize(string key, TMP_Text text)
    {
        if (!_hasRead) return;

        if (_currentLanguage == Language.english)
        {
            text.font = _defaultFontAsset;
        }
        else
        {
            if (_localizeFontAsset == null) return;
            text.font = _localizeFontAsset;
        }

        if (string.IsNullOrEmpty(key)) return;

        if (languageDic[_currentLanguage].ContainsKey(key))
        {
            text.text = languageDic[_currentLanguage][key];
        }
        else
        {
            Debug.Log("Fail to Localize >> objects : " + text.name + " / key : " + key);
        }
    }

    /// <summary>
    /// A missing key formats the "No Key:" text. Braces in the stored text act as placeholders, so
    /// "{0} yd" with 150 gives "150 yd"; a placeholder index beyond args throws FormatException.
    /// </summary>
    public string Localize(string localizationKey, params object[] args)
    {
        string localizedText = Localize(localizationKey);
        return string.Format(localizedText, args);
    }

    /// <summary>
    /// Logs every distinct character from a fixed sample text plus all strings of the given
    /// language, in HashSet order and with no separator.
    /// </summary>
    private void PrintCharacterSets(Language language)
    {
        HashSet<char> hashSet = new HashSet<char>();
        string originText = " !%&'()*+,-./0123456789<>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[]_abcdefghijklmnopqrstuvwxyz°·…℃℉━╋、。【】";

        originText += "バグ修正および改善事項- ファームウェア アップデート失敗現象修正セッションセーブ時にスピンが0でセーブされていた現象を修正- physicsエンジンの改善及びバンカーとラフでペナルティ適用数式の改善";
        originText += "<size=29>新機能<br>- ニアピン練習場の新デザイン適用<br>- ニアピンの目標距離を10ydから200yd距離まで設定可能<br>- ニアピンに描いた高度マップを含むミニマップが追加される<br>- その他のグラフィック表現が追加される<br>変更事項<br>- コンシード距離設定に0ft(m)(使用しない)オプションが追加される<br>- ドライビングレンジ練習場の2階オプションが除去される<br>バグ修正<br>- ゲームモードスコアボードの中間合計が正しくなかった問題を修正する<br>- 練習場からメイン画面に移動する時、ディレー現象を修正する<br>- その他のグラフィックエラーを修正する<br>知られた問題<br>- ドライビングレンジデータモードのセッション保存時、スピン量の値が0で保存される/size";

        for (int i = 0; i < originText.Length; i++)
        {
            hashSet.Add(originText[i]);
        }
        
        foreach (var item in languageDic[language].Values)
        {
            for (int i = 0; i < item.Length; i++)
            {
                hashSet.Add(item[i]);
            }
        }

        var sb = new System.Text.StringBuilder();
        foreach (var item in hashSet)
        {
            sb.Append(item);
        }
        Debug.Log($"{sb}");
    }
}
