/*
 * Asks whether to run the tutorial: OK closes then reports true, and skip reports false then
 * closes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using VELSALIO;

public class IVTutorialPopup : IVBasePopup
{
    [SerializeField] private Button _okButton;
    [SerializeField] private Button _skipButton;

    /// <summary>
    /// Each call adds another listener pair, so calling it twice fires the callback twice per
    /// click.
    /// </summary>
    public void Set(Action<bool> callback)
    {
        _okButton.onClick.AddListener(() =>
        {
            Close();
            callback(true);
        });

        _skipButton.onClick.AddListener(() =>
        {
            callback(false);
            Close();
        });
    }
}
