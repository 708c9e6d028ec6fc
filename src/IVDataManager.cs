/*
 * Turns text assets under the Resources "Data/" folder into objects, either as JSON through
 * Newtonsoft or as XML through XmlSerializer. Init loads only the sound data into Sound. A load or
 * parse failure there is logged and replaced by an empty SoundData, while the generic loaders let
 * their exceptions reach the caller.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.IO;
using System.Text;
using System;
using Newtonsoft.Json;

public class IVDataManager
{
    public SoundData Sound { get; private set; }

    public void Init()
    {
        Sound = LoadSingleXml("SoundData");
    }

    public Loader LoadJson2<Loader, Key, Value>(string str) where Loader : ILoader<Key, Value>
    {
        // Takes the JSON text itself rather than a path. Key and Value only constrain Loader.
        return JsonConvert.DeserializeObject<Loader>(str);
    }

    private Loader LoadJson<Loader, Key, Value>(string path) where Loader : ILoader<Key, Value>
    {
        // Loads through IVManagers.Resource, whereas the XML loaders call Resources.Load directly.
        return JsonConvert.DeserializeObject<Loader>(IVManagers.Resource.Load<TextAsset>("Data/" + path).text);
    }

    private SoundData LoadSingleXml(string name)
    {
        try
        {
            XmlSerializer serializer = new XmlSerializer(typeof(SoundData));
            TextAsset _xmlFile = Resources.Load<TextAsset>("Data/" + name);
            using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(_xmlFile.text)))
                return serializer.Deserialize(stream) as SoundData;
        }
        catch (Exception e)
        {
            Debug.Log($"{e}");
            Debug.LogWarning(e.StackTrace);
        }
        // Reached only after an exception, so Sound is never left null by Init.
        return new SoundData();
    }

    private Loader LoadXml<Loader, Key, Item>(string name) where Loader : ILoader<Key, Item>, new()
    {
        XmlSerializer serializer = new XmlSerializer(typeof(Loader));
        TextAsset _xmlFile = Resources.Load<TextAsset>("Data/" + name);
        using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(_xmlFile.text)))
            return (Loader)serializer.Deserialize(stream);
    }
}
