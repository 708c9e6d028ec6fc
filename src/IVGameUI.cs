/*
 * Static event hub for game UI updates. Handlers added to _gameUIDelegate receive an id, a
 * GameUIEnum key and an optional value. It starts with the empty GameUIEvent, so it is not null
 * before any handler is added.
 */
using UnityEngine;

public class IVGameUI
{
    public delegate void GameUIDelegate(int id, GameUIEnum key, object value = null);
    public static GameUIDelegate _gameUIDelegate = GameUIEvent;

    public enum GameUIEnum
    {
        CurrentPlayerID = 0,
        ID,
        name,
        yardage,
        shot,
        score,
        total_shot,
        total_score,
        leave,
        holecupinfo,
        color,
        mulligan,
        puttHint,
        HoleOut,
        Ball,
        ChangePlayer,
        CourseThumbnail,
        Replay,
        points
    }

    public static void GameUIEvent(int id, GameUIEnum key, object value = null)
    {

    }
}
