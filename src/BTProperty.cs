/*
 * Holds one name together with its signal and progress objects and its rssi Image, all set once by
 * the constructor.
 */
using UnityEngine;
using UnityEngine.UI;

public class BTProperty
{
    public string name;
    public GameObject signal;
    public GameObject progress;
    public Image rssi;

    public BTProperty(string name, GameObject signal, GameObject progress, Image rssi)
    {
        this.name = name;
        this.signal = signal;
        this.progress = progress;
        this.rssi = rssi;
    }
}
