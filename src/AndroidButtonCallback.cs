/*
 * Proxy implementing a Java callback interface; when Java calls OnClicked, the delegate passed to
 * the constructor runs.
 */
using System;
using UnityEngine;

public class AndroidButtonCallback : AndroidJavaProxy
{
    /// <summary>
    /// https://docs.unity3d.com/ScriptReference/AndroidJavaProxy.html
    /// </summary>
    public Action delegateClicked;

    public AndroidButtonCallback(Action delegateClicked) : base("com.cyvelia.unityplugin.ButtonCallback")
    {
        this.delegateClicked = delegateClicked;
    }

    public void OnClicked()
    {
        delegateClicked();
    }
}
