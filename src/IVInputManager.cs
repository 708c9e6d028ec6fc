/*
 * Turns IR key codes received from DRANOFENConnector into Event values and hands them to a static
 * delegate from a coroutine loop. OnIRMessage maps a raw code, and QueueIR starts a ProcessIR
 * coroutine that writes the shared _event under _Lock. IM_Update, started in Start, reads _event a
 * frame later, passes it to _EventDelegate and resets it to Wait. The same loop keeps a stack of
 * UI objects that held EventSystem selection, which is used to restore selection after Back closes
 * a popup. OnAwake registers the IR handler and OnDestroy removes it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// IR,mqtt 키를 사용하기위하여 사용하는 매니저
/// </summary>
public class IVInputManager : SingletonMonoBehaviour<IVInputManager>
{
    /// <summary>
    /// Wait must stay 0 because IM_Update compares the event against 0 directly; Null has no case
    /// in the dispatch switch.
    /// </summary>
    public enum Event : int
    {
        Wait = 0,

        Menu = 1,
        Hint = 2,

        Up = 3,
        Down = 4,
        Left = 5,
        Right = 6,
        Select = 7,
        Mute = 8,
        Back = 9,
        Power = 10,
        Stat = 11,
        Mobile = 12,
        Mulligan = 13,
        ClubUp = 14,
        ClubDown = 15,

        Null = 16,
    }

    /// <summary>
    /// Raw codes passed by the connector; OnIRMessage maps only these values and refuses any other
    /// code.
    /// </summary>
    private enum IR_KEYCODE : uint
    {
        IR_MENU = 0x8B,
        IR_BACK = 0x9E,
        IR_UP = 0x67,
        IR_DOWN = 0x6C,
        IR_LEFT = 0x69,
        IR_RIGHT = 0x6A,
        IR_OK = 0x160,
        IR_MULLIGAN = 0x83,
        IR_MUTE = 0x71,
        IR_HELP = 0x8A,
        IR_CLUB_UP = 0x68,
        IR_CLUB_DOWN = 0x6d,
        IR_POWER = 0xffffffff,
        IR_STAT = 0xfffffffe,
    }

    private const string TAG = "InputManager";

    #region members

    /// <summary>
    /// Single pending input slot, written by ProcessIR and read and reset by IM_Update; a newer
    /// input overwrites one not yet dispatched.
    /// </summary>
    private IMEvent _event;
    private readonly static object _Lock = new object();
    /// <summary>
    /// Holds deferred ProcessIR starts; each ProcessIR runs the next entry one frame after writing
    /// its own event.
    /// </summary>
    private static Queue<Action> _irQueue = new Queue<Action>();

    private GameObject _current = null;
    private GameObject _peek = null;

    /// <summary>
    /// History of selected UI objects, newest on top, without consecutive duplicates; it is cleared
    /// once it holds more than 200 entries.
    /// </summary>
    public Stack<GameObject> _selected = new Stack<GameObject>();

    public delegate void EventDelegate(Event eventID, object matbtn);
    /// <summary>
    /// Receives every dispatched input, with repeat passed as a boxed int; it defaults to IREvent,
    /// and setting it to null pauses dispatch.
    /// </summary>
    public static EventDelegate _EventDelegate = IREvent;

    #endregion // members

    #region mono

    protected override void OnAwake()
    {
        Debug.Log("InputManager::OnAwake");
        DRANOFENConnector.Instance.SetIRMessageHandler(OnIRMessage);
    }

    private void Start()
    {
        Debug.Log("InputManager::Start");
        StartCoroutine(IM_Update());
    }

    private void OnApplicationQuit()
    {
        Debug.Log("InputManager::OnApplicationQuit");
    }

    private void OnDestroy()
    {
        Debug.Log("InputManager::OnDestroy");
        DRANOFENConnector.Instance?.UnsetIRMessageHandler(OnIRMessage);
    }

    #endregion // mono

    #region private

    private struct IMEvent
    {
        public Event evt;
        public int repeat;
    }

    private IEnumerator IM_Update()
    {
        while (true)
        {
            if (_selected.Count > 200)
            {
                _selected.Clear();
            }

            _current = EventSystem.current?.currentSelectedGameObject;
            if (_selected.Count > 0)
            {
                _peek = _selected.Peek();
            }

            if (_current != null)
            {
                // A push happens only when the selection differs from the top, so staying on one
                // button for many frames adds a single entry.
                if (_selected.Count == 0 || _peek != _current)
                    _selected.Push(_current);
            }

            yield return null;

            // With no receiver the loop polls every 0.15 s and leaves _event untouched, so the
            // pending input is delivered once a delegate is set.
            if (_EventDelegate == null)
            {
                yield return new WaitForSeconds(0.15f);
                continue;
            }

            switch (_event.evt)
            {
                case Event.Menu:
                    _EventDelegate(Event.Menu, _event.repeat);
                    break;
                case Event.Hint:
                    _EventDelegate(Event.Hint, _event.repeat);
                    break;
                case Event.Up:
                    _EventDelegate(Event.Up, _event.repeat);
                    break;
                case Event.Down:
                    _EventDelegate(Event.Down, _event.repeat);
                    break;
                case Event.Left:
                    _EventDelegate(Event.Left, _event.repeat);
                    break;
                case Event.Right:
                    _EventDelegate(Event.Right, _event.repeat);
                    break;
                case Event.Select:
                    _EventDelegate(Event.Select, _event.repeat);
                    break;
                case Event.Mute:
                    _EventDelegate(Event.Mute, _event.repeat);
                    break;
                case Event.Back:
                    _EventDelegate(Event.Back, _event.repeat);
                    // Only repeat 0 closes the top popup; with repeat 1 the Back event is passed
                    // on without closing anything.
                    if (_event.repeat == 0)
                    {
                        ClosePopup();
                    }

                    break;
                case Event.Power:
                    _EventDelegate(Event.Power, _event.repeat);
                    break;
                case Event.Stat:
                    _EventDelegate(Event.Stat, _event.repeat);
                    break;
                case Event.Mobile:
                    _EventDelegate(Event.Mobile, _event.repeat);
                    break;
                case Event.ClubUp:
                    _EventDelegate(Event.ClubUp, _event.repeat);
                    break;
                case Event.ClubDown:
                    _EventDelegate(Event.ClubDown, _event.repeat);
                    break;
                case Event.Mulligan:
                    _EventDelegate(Event.Mulligan, _event.repeat);
                    break;
                case Event.Wait:
                default:
                    break;
            }

            // Every dispatched event except Left and Right pauses the loop 0.2 s before clearing,
            // so Left and Right can fire every frame while others fire at most once per 0.2 s; an
            // input stored during the pause is replaced by Wait.
            if (_event.evt != Event.Left && _event.evt != Event.Right && _event.evt != 0)
            {
                yield return new WaitForSeconds(0.2f);
            }

            _event.evt = Event.Wait;
        }
    }

    #endregion // private

    #region IEnumerator

    /// <summary>
    /// Waits for the end of the frame, then, if _peek is null, pops entries until a non-null object
    /// appears or the stack empties, and selects that object, which may be null; a non-null _peek
    /// is selected as is.
    /// </summary>
    public IEnumerator SelectLastSelectedGameObjectCoroutine()
    {
        yield return IVUtil.YieldInstructionCache.WaitForEndOfFrame;
        while (_peek == null && _selected.Count > 0)
        {
            _peek = _selected.Pop();
        }

        IVUtil.SetSelectedGameObject(_peek);
    }

    #endregion // IEnumerator

    #region browser

    /// <summary>
    /// Returns true when the code was recognised and queued and false for any other code; repeat is
    /// forwarded as the action argument.
    /// </summary>
    private bool OnIRMessage(uint code, int repeat)
    {
        Debug.Log($"{TAG}::OnMqttIRDelegate({code})");
        switch (code)
        {
            case (uint)IR_KEYCODE.IR_POWER:
                QueueIR(Event.Power, repeat);
                break;
            case (uint)IR_KEYCODE.IR_MENU:
                QueueIR(Event.Menu, repeat);
                break;
            case (uint)IR_KEYCODE.IR_MUTE:
                QueueIR(Event.Mute, repeat);
                break;
            case (uint)IR_KEYCODE.IR_STAT:
                QueueIR(Event.Stat, repeat);
                break;
            case (uint)IR_KEYCODE.IR_UP:
                QueueIR(Event.Up, repeat);
                break;
            case (uint)IR_KEYCODE.IR_DOWN:
                QueueIR(Event.Down, repeat);
                break;
            case (uint)IR_KEYCODE.IR_LEFT:
                QueueIR(Event.Left, repeat);
                break;
            case (uint)IR_KEYCODE.IR_RIGHT:
                QueueIR(Event.Right, repeat);
                break;
            case (uint)IR_KEYCODE.IR_OK:
                QueueIR(Event.Select, repeat);
                break;
            case (uint)IR_KEYCODE.IR_BACK:
                QueueIR(Event.Back, repeat);
                break;
            case (uint)IR_KEYCODE.IR_MULLIGAN:
                QueueIR(Event.Mulligan, repeat);
                break;
            case (uint)IR_KEYCODE.IR_CLUB_UP:
                QueueIR(Event.ClubUp, repeat);
                break;
            case (uint)IR_KEYCODE.IR_CLUB_DOWN:
                QueueIR(Event.ClubDown, repeat);
                break;
            default:
                return false;
        }

        return true;
    }

    #endregion // browser

    /// <summary>
    /// Queues behind pending entries when _irQueue is non-empty; otherwise ProcessIR starts at
    /// once.
    /// </summary>
    public void QueueIR(Event eventID, int action = 0)
    {
        Debug.Log($"{TAG}:QueueIR({eventID}, queue: {_irQueue.Count})");

        if (_irQueue.Count > 0)
        {
            _irQueue.Enqueue(() => { StartCoroutine(ProcessIR(eventID, action)); });
        }
        else
        {
            StartCoroutine(ProcessIR(eventID, action));
        }
    }

    /// <summary>
    /// Action 0 stores the event with repeat 0 and action 2 stores it with repeat 1; any other
    /// action sets repeat to 0 but keeps the previous event. For example, action 2 with Up yields
    /// _event {Up, 1}.
    /// </summary>
    private IEnumerator ProcessIR(Event eventID, int action)
    {
        Debug.Log($"{TAG}:ProcessIR({eventID})");
        lock (_Lock)
        {
            if (action == 0 || action == 2)
            {
                _event.evt = eventID;
            }

            if (action == 2)
            {
                _event.repeat = 1;
            }
            else
            {
                _event.repeat = 0;
            }
        }

        yield return null;

        if (_irQueue.Count > 0)
        {
            var dequeued = _irQueue.Dequeue();
            dequeued();
        }
    }

    /// <summary>
    /// Drops only deferred inputs; an event already written to _event is still dispatched.
    /// </summary>
    public void ClearIR()
    {
        Debug.Log($"{TAG}:ClearIR");
        _irQueue.Clear();
    }


    /// <summary>
    /// Acts only when a popup is open and the last one is non-null, then restores selection from
    /// the stack.
    /// </summary>
    private void ClosePopup()
    {
        if (IVUtil.PopupCount > 0)
        {
            if (IVUtil.LastPopup != null)
            {
                IVUtil.LastPopup.Close();
                SingletonMonoBehaviour<IVInputManager>.Instance.StartCoroutine(
                    IVInputManager.Instance.SelectLastSelectedGameObjectCoroutine());
            }
        }
    }

    /// <summary>
    /// On Mute with repeat 0 this flips background sound and copies the new value to sound effects:
    /// any non-zero value becomes 0 for both, and 0 becomes 1. The unboxing cast requires repeat to
    /// be a boxed int.
    /// </summary>
    private static void IREvent(Event eventID, object repeat)
    {
        if (eventID == Event.Mute && (int)repeat == 0)
        {
            int curState = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Background_sound);
            curState = curState != 0 ? 0 : 1;
            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Background_sound, curState);
            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Sound_effect, curState);
        }
    }
}
