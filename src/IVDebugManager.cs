/*
 * Draws an on-screen IMGUI debug panel from a persistent singleton: Hide and Show Debug buttons,
 * followed by every queued label callback on each OnGUI pass. The callback queue is static and
 * capped at 30, so any code can add lines through SubmitOnGUILabelElement. Start seeds it with FPS
 * and resolution lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class IVDebugManager : MonoBehaviour
{
    private GUIStyle _textsStyle = new GUIStyle();
    /// <summary>
    /// Shared by all instances; OnGUI and SubmitOnGUILabelElement both lock on it while reading or
    /// changing it.
    /// </summary>
    private static List<Action> _commandQueue = new List<Action>();

    private bool _showDebugUI = true;

    private float _deltaTime = 0.0f;
    private float _framePerSecond = 0.0f;

    // Instance
    public static IVDebugManager Instance = null;

    void Awake()
    {
        // A second instance destroys its own component (not its GameObject) and leaves the
        // existing Instance in place.
        if (Instance != null && Instance != this)
        {
            GameObject.Destroy(this);
            return;
        }

        Instance = this;   // 인스턴스

        DontDestroyOnLoad(this.gameObject);   // Scene 변경 되어도 해당 Object 유지
    }

    private void Start()
    {
        _commandQueue.Clear();
        SubmitOnGUILabelElement(() =>
        {
            DateTime now = System.DateTime.Now;
            GUILayout.Label(" <size=20><color=red>[" + now.ToString() + "] FPS: " + _framePerSecond.ToString("N1") + " (" + _deltaTime.ToString() + " m/s)</color></size>", _textsStyle);
        });

        SubmitOnGUILabelElement(() =>
        {
            DateTime now = System.DateTime.Now;
            GUILayout.Label(" <size=20><color=red>[" + now.ToString() + "] Resolution: " + Screen.width.ToString() + " x " + (Screen.height).ToString() + "</color></size>", _textsStyle);            
        });
    }

    private void OnDestroy()
    {
        // Only the live singleton clears the shared queue, so destroying a rejected duplicate
        // leaves it intact.
        if (Instance == this)
            _commandQueue.Clear();
    }

    private void Update()
    {        
        _deltaTime = Time.deltaTime; 
        // Value from a single frame; for example, a delta time of 0.016 s gives 62.5.
        _framePerSecond = 1 / Time.deltaTime;
    }

    void OnGUI()
    {
        if (!_showDebugUI)
            return;             

        GUILayout.BeginArea(new Rect(Screen.width * 0.7f, (Screen.height) * 0.025f, (Screen.width* 1.2f), (400)));

        GUILayout.BeginHorizontal(GUILayout.Width(100));
        // Once hidden, nothing in this class sets the flag back, so OnGUI returns early from then
        // on.
        if (_showDebugUI && GUILayout.Button("Hide", new GUIStyle(GUI.skin.button), GUILayout.Height(50)))
        {
            _showDebugUI = false;            
        }
        GUILayout.Space(23);
        

        if (GUILayout.Button("Show Debug", new GUIStyle(GUI.skin.button), GUILayout.Height(50)))
        {
            IVTestMode iVTestMode = GameObject.FindObjectOfType<IVTestMode>();
            iVTestMode?.GetComponent<IVTestMode>()?.ActiveButton();            
        }
        
        GUILayout.EndHorizontal();

        GUILayout.Label(" <size=20><color=red>Debug Log : </color></size>", _textsStyle);

        lock (_commandQueue)
        {
            foreach (Action guiCommand in _commandQueue)
                guiCommand();
        }
      
        GUILayout.EndArea();
    }

    public static void SubmitOnGUILabelElement(Action function)
    {
        lock (_commandQueue)
        {
            // At 30 entries the oldest callback is dropped before the new one is added, so the two
            // seeded lines go first.
            if (_commandQueue.Count >= 30 )
            {
                _commandQueue.Remove(_commandQueue.First());
            }

            _commandQueue.Add(function);
        }
    }
}
