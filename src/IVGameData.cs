/*
 * Holds the latest shot, club and course figures as process-wide static state and reports changes
 * through one shared callback. Most notifying properties store their value in a private field and
 * then invoke _gameDataDelegate with a GameDataEnum key and the value boxed as object. Their
 * _write_only twins store into the same field without calling anything, and both forms read that
 * field. The callback starts as a no-op, so setters work before any handler is attached.
 * _selectGameDataList holds seven chosen keys, and _changeSelectDataDelegate swaps one key for
 * another in that list.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static, so every reader and writer shares one copy of each value; fields start at 0 and the
/// structs at all-zero until something assigns them.
/// </summary>
public static class IVGameData
{
    /// <summary>
    /// Members take implicit values from 0 in declaration order, so inserting or removing one
    /// shifts the integer value of every later member.
    /// </summary>
    public enum GameDataEnum
    {
        /// <summary>
        /// This class never sends the keys in this group itself; only callers pass them to
        /// _gameDataDelegate.
        /// </summary>
        Ingame,
        Shot,
        After_Shot,
        Shot_Done,
        Ball_Setup,
        Mqtt_Setup,
        Mqtt_Club,
        Mqtt_Ready,
        Mqtt_Detect,
        Mqtt_ReadyZone,
        Ball_Bound,
        Field_Layer,

        /// <summary>
        /// Ball_speed through Spin_axis are raised by the matching setters below; the three _3DText
        /// keys have no property here.
        /// </summary>
        Ball_speed,
        Launch_angle,
        Launch_spin,
        Launch_direction,
        Skid,
        Back_spin,
        Side_spin,
        Spin_rate,
        Spin_axis,
        Apex_3DText,
        Carry_3DText,
        Distance_To_Hole_3DText,

        /// <summary>
        /// Apex and the three _vector keys have no property here; Carry, Run, Distance and
        /// Distance_To_Hole do, and Distance_To_Hole is raised by _yardage.
        /// </summary>
        Apex,
        Carry,
        Run,
        Distance,
        Distance_To_Hole,
        Club_speed,
        Club_acceleration,
        Club_path,
        /// <summary>
        /// The spelling Putter_paht is the key _putter_path actually sends, so handlers must match
        /// it as written.
        /// </summary>
        Putter_paht,
        Attack_angle,
        Face_angle,
        Dynamic_loft,
        Lie_angle,
        Club_closure,
        Duff_position,
        Impact_angle,
        Lowest_position,
        Impact_horizontal,
        Impact_vertical,
        Holecup_height,
        Apex_vector,
        Carry_vector,
        Etc_vector,

        /// <summary>
        /// None of the keys from here to the end are raised by this class except HoleCupMaker,
        /// Distance_To_Hole_PtOnly and HasCredit.
        /// </summary>
        MinimapUI,
        MinimapLineDraw,
        HolecupInfoUI,
        TargetUI,

        HoleIn,
        ChangeHole,
        Game_End,
        GameMenu,
        RealtimeBallPos,
        SideError,

        AimingDataToUI,
        AimingDataToSensor,

        SetGameCanvasRenderMode,

        HoleCupMaker,
        Distance_To_Hole_PtOnly,
        HasCredit,

        Mqtt_Charge,

        SetReadyUI,

        ClubData,
        SetClubData,
        Approve_Panal
    }

    /// <summary>
    /// Values sent with GameDataEnum.After_Shot: 1 for a shot in flight (2 is sent for a putt).
    /// </summary>
    public enum AfterShot
    {
        Doing = 1
    }

    /// <summary>
    /// Value sent with GameDataEnum.Shot_Done once the shot's results are set.
    /// </summary>
    public enum ShotDone
    {
        Calculated = 1
    }

    /// <summary>
    /// Auto-properties on a struct: reading a copy and changing a property changes only that copy.
    /// </summary>
    public struct AimingData
    {
        public int Status { get; set; }
        public float Angle { get; set; }
        public Vector3 Position { get; set; }
    }
    
    /// <summary>
    /// Being a struct, a ShotData is copied on every read of _shotdata and boxed into its own copy
    /// when sent through the delegate.
    /// </summary>
    public struct ShotData
    {
        public float speed;
        public float angle;
        public float dir;
        public float srate;
        public float saxis;
        public float backspin;
        public float sidespin;
        public float club_speed;
        public float club_path;
        public float club_face_angle;
        public float club_attack_angle;
        public float club_dynamic_loft;
        public float club_impact_hor;
        public float club_impact_ver;
        public float club_swing_plane;
        public float club_smash_factor;
    }

    /// <summary>
    /// Holds the same nine club_ fields as the tail of ShotData, from club_speed to
    /// club_smash_factor, without the ball figures.
    /// </summary>
    public struct ClubData
    {
        public float club_speed;
        public float club_path;
        public float club_face_angle;
        public float club_attack_angle;
        public float club_dynamic_loft;
        public float club_impact_hor;
        public float club_impact_ver;
        public float club_swing_plane;
        public float club_smash_factor;
    }

    /// <summary>
    /// Backing stores for the properties below; a read returns the last value written through
    /// either the notifying or the _write_only property.
    /// </summary>
    private static float ball_speed;
    private static float launch_angle;
    private static float launch_spin;
    private static float launch_direction;
    private static float skid;
    private static float back_spin;
    private static float side_spin;
    private static float spin_rate;
    private static float spin_AXIS;
    private static float carry;
    private static float run;
    private static float distance;
    private static float yardage;
    private static float yardage_pt;
    private static float side_error;
    private static float club_speed;
    private static float club_acceleration;
    private static float club_path;
    private static float putter_path;
    private static float attack_angle;
    private static float face_angle;
    private static float dynamic_loft;
    private static float lie_angle;
    private static float club_closure;
    private static float duff_position;
    private static float impact_angle;
    private static float lowest_position;
    private static float impact_horizontal;
    private static float impact_vertical;
    private static float holecup_height;
    private static float holecup_marker;
    private static float has_credit;

    private static ShotData shotdata = new ShotData();
    private static AimingData aimingData = new AimingData();

    /// <summary>
    /// The field is written before the callback runs, so a handler that reads _ball_speed already
    /// sees the new value. The call is synchronous: an exception from a handler leaves the
    /// assignment, but the field keeps the new value.
    /// </summary>
    public static float _ball_speed
    {
        get => ball_speed;
        set
        {
            ball_speed = value;
            _gameDataDelegate(GameDataEnum.Ball_speed, value);
        }
    }

    /// <summary>
    /// The getter goes through _ball_speed and so returns the same field; the setter skips the
    /// callback, so no handler learns of the change.
    /// </summary>
    public static float _ball_speed_write_only
    {
        get => _ball_speed;
        set => ball_speed = value;
    }

    public static float _launch_angle
    {
        get => launch_angle;
        set
        {
            launch_angle = value;
            _gameDataDelegate(GameDataEnum.Launch_angle, value);
        }
    }

    public static float _launch_angle_write_only
    {
        get => _launch_angle;
        set => launch_angle = value;
    }

    public static float _launch_spin
    {
        get => launch_spin;
        set
        {
            launch_spin = value;
            _gameDataDelegate(GameDataEnum.Launch_spin, value);
        }
    }

    public static float _launch_spin_write_only
    {
        get => _launch_spin;
        set => launch_spin = value;
    }

    public static float _launch_direction
    {
        get => launch_direction;
        set
        {
            launch_direction = value;
            _gameDataDelegate(GameDataEnum.Launch_direction, value);
        }
    }

    public static float _launch_direction_write_only
    {
        get => _launch_direction;
        set => launch_direction = value;
    }

    public static float _skid
    {
        get => skid;
        set
        {
            skid = value;
            _gameDataDelegate(GameDataEnum.Skid, value);
        }
    }

    public static float _skid_write_only
    {
        get => _skid;
        set => skid = value;
    }

    public static float _back_spin
    {
        get => back_spin;
        set
        {
            back_spin = value;
            _gameDataDelegate(GameDataEnum.Back_spin, value);
        }
    }

    /// <summary>
    /// Same pattern as the ball-speed pair, but this getter reads the field directly; the result is
    /// the same.
    /// </summary>
    public static float _back_spin_write_only
    {
        get => back_spin;
        set => back_spin = value;
    }

    public static float _side_spin
    {
        get => side_spin;
        set
        {
            side_spin = value;
            _gameDataDelegate(GameDataEnum.Side_spin, value);
        }
    }

    public static float _side_spin_write_only
    {
        get => side_spin;
        set => side_spin = value;
    }

    public static float _spin_rate
    {
        get => spin_rate;
        set
        {
            spin_rate = value;
            _gameDataDelegate(GameDataEnum.Spin_rate, value);
        }
    }

    public static float _spin_rate_write_only
    {
        get => spin_rate;
        set => spin_rate = value;
    }

    public static float _spin_AXIS
    {
        get => spin_AXIS;
        set
        {
            spin_AXIS = value;
            _gameDataDelegate(GameDataEnum.Spin_axis, value);
        }
    }

    public static float _spin_AXIS_write_only
    {
        get => spin_AXIS;
        set => spin_AXIS = value;
    }

    /// <summary>
    /// Setting _carry does not update _distance; each figure is stored and reported on its own.
    /// </summary>
    public static float _carry
    {
        get => carry;
        set
        {
            carry = value;
            _gameDataDelegate(GameDataEnum.Carry, value);
        }
    }

    public static float _carry_write_only
    {
        get => carry;
        set => carry = value;
    }

    public static float _run
    {
        get => run;
        set
        {
            run = value;
            _gameDataDelegate(GameDataEnum.Run, value);
        }
    }

    public static float _run_write_only
    {
        get => run;
        set => run = value;
    }

    public static float _distance
    {
        get => distance;
        set
        {
            distance = value;
            _gameDataDelegate(GameDataEnum.Distance, value);
        }
    }

    public static float _distance_write_only
    {
        get => distance;
        set => distance = value;
    }

    /// <summary>
    /// The field is named yardage but the key sent is Distance_To_Hole.
    /// </summary>
    public static float _yardage
    {
        get => yardage;
        set
        {
            yardage = value;
            _gameDataDelegate(GameDataEnum.Distance_To_Hole, value);
        }
    }

    /// <summary>
    /// A separate store from yardage, reported under Distance_To_Hole_PtOnly; it has no _write_only
    /// twin, so every write notifies.
    /// </summary>
    public static float _yardage_pt
    {
        get => yardage_pt;
        set
        {
            yardage_pt = value;
            _gameDataDelegate(GameDataEnum.Distance_To_Hole_PtOnly, value);
        }
    }
    /// <summary>
    /// Also has no _write_only twin, so every write raises SideError.
    /// </summary>
    public static float _side_error
    {
        get => side_error;
        set
        {
            side_error = value;
            _gameDataDelegate(GameDataEnum.SideError, value);
        }
    }

    /// <summary>
    /// Writes only yardage; yardage_pt is left unchanged.
    /// </summary>
    public static float _yardage_write_only
    {
        get => yardage;
        set => yardage = value;
    }

    public static float _club_speed
    {
        get => club_speed;
        set
        {
            club_speed = value;
            _gameDataDelegate(GameDataEnum.Club_speed, value);
        }
    }

    public static float _club_speed_write_only
    {
        get => club_speed;
        set => club_speed = value;
    }


    public static float _club_acceleration
    {
        get => club_acceleration;
        set
        {
            club_acceleration = value;
            _gameDataDelegate(GameDataEnum.Club_acceleration, value);
        }
    }

    public static float _club_acceleration_write_only
    {
        get => club_acceleration;
        set => club_acceleration = value;
    }

    public static float _club_path
    {
        get => club_path;
        set
        {
            club_path = value;
            _gameDataDelegate(GameDataEnum.Club_path, value);
        }
    }

    public static float _club_path_write_only
    {
        get => club_path;
        set => club_path = value;
    }

    /// <summary>
    /// Reports under the key spelled Putter_paht, as declared in the enum.
    /// </summary>
    public static float _putter_path
    {
        get => putter_path;
        set
        {
            putter_path = value;
            _gameDataDelegate(GameDataEnum.Putter_paht, value);
        }
    }

    public static float _putter_path_write_only
    {
        get => putter_path;
        set => putter_path = value;
    }

    public static float _attack_angle
    {
        get => attack_angle;
        set
        {
            attack_angle = value;
            _gameDataDelegate(GameDataEnum.Attack_angle, value);
        }
    }

    public static float _attack_angle_write_only
    {
        get => attack_angle;
        set => attack_angle = value;
    }

    public static float _face_angle
    {
        get => face_angle;
        set
        {
            face_angle = value;
            _gameDataDelegate(GameDataEnum.Face_angle, value);
        }
    }

    public static float _face_angle_write_only
    {
        get => face_angle;
        set => face_angle = value;
    }

    public static float _dynamic_loft
    {
        get => dynamic_loft;
        set
        {
            dynamic_loft = value;
            _gameDataDelegate(GameDataEnum.Dynamic_loft, value);
        }
    }

    public static float _dynamic_loft_write_only
    {
        get => dynamic_loft;
        set => dynamic_loft = value;
    }

    public static float _lie_angle
    {
        get => lie_angle;
        set
        {
            lie_angle = value;
            _gameDataDelegate(GameDataEnum.Lie_angle, value);
        }
    }

    public static float _lie_angle_write_only
    {
        get => lie_angle;
        set => lie_angle = value;
    }

    public static float _club_closure
    {
        get => club_closure;
        set
        {
            club_closure = value;
            _gameDataDelegate(GameDataEnum.Club_closure, value);
        }
    }

    public static float _club_closure_write_only
    {
        get => club_closure;
        set => club_closure = value;
    }

    public static float _duff_position
    {
        get => duff_position;
        set
        {
            duff_position = value;
            _gameDataDelegate(GameDataEnum.Duff_position, value);
        }
    }

    public static float _duff_position_write_only
    {
        get => duff_position;
        set => duff_position = value;
    }

    public static float _impact_angle
    {
        get => impact_angle;
        set
        {
            impact_angle = value;
            _gameDataDelegate(GameDataEnum.Impact_angle, value);
        }
    }

    public static float _impact_angle_write_only
    {
        get => impact_angle;
        set => impact_angle = value;
    }

    public static float _lowest_position
    {
        get => lowest_position;
        set
        {
            lowest_position = value;
            _gameDataDelegate(GameDataEnum.Lowest_position, value);
        }
    }

    public static float _lowest_position_write_only
    {
        get => lowest_position;
        set => lowest_position = value;
    }

    public static float _impact_horizontal
    {
        get => impact_horizontal;
        set
        {
            impact_horizontal = value;
            _gameDataDelegate(GameDataEnum.Impact_horizontal, value);
        }
    }

    public static float _impact_horizontal_write_only
    {
        get => impact_horizontal;
        set => impact_horizontal = value;
    }

    public static float _impact_vertical
    {
        get => impact_vertical;
        set
        {
            impact_vertical = value;
            _gameDataDelegate(GameDataEnum.Impact_vertical, value);
        }
    }

    public static float _impact_vertical_write_only
    {
        get => impact_vertical;
        set => impact_vertical = value;
    }

    public static float _holecup_height
    {
        get => holecup_height;
        set
        {
            holecup_height = value;
            _gameDataDelegate(GameDataEnum.Holecup_height, value);
        }
    }
    
    /// <summary>
    /// Reported as HoleCupMaker; it has no silent setter.
    /// </summary>
    public static float _holecup_marker
    {
        get => holecup_marker;
        set
        {
            holecup_marker = value;
            _gameDataDelegate(GameDataEnum.HoleCupMaker, value);
        }
    }

    public static float _holecup_height_write_only
    {
        get => holecup_height;
        set => holecup_height = value;
    }

    /// <summary>
    /// Stored as a float like the other figures, so handlers for HasCredit receive a boxed float.
    /// </summary>
    public static float _has_credit
    {
        get => has_credit;
        set
        {
            has_credit = value;
            _gameDataDelegate(GameDataEnum.HasCredit, value);
            
        }
    }

    public static float _has_credit_write_only
    {
        get => has_credit;
        set => has_credit = value;
    }

    /// <summary>
    /// A caller cannot assign one member through this property, such as _shotdata.speed, because
    /// the getter returns a copy. The whole struct must be assigned, and that assignment is what
    /// raises Shot.
    /// </summary>
    public static ShotData _shotdata
    {
        get => shotdata;
        set
        {
            shotdata = value;
            _gameDataDelegate(GameDataEnum.Shot, value);
        }
    }

    /// <summary>
    /// Starts with seven keys, so the default swap handler replaces in place and keeps the count at
    /// seven whenever the old key is present.
    /// </summary>
    public static List<GameDataEnum> _selectGameDataList = new List<GameDataEnum>() { GameDataEnum.Ball_speed, GameDataEnum.Launch_angle, GameDataEnum.Launch_direction, GameDataEnum.Distance, GameDataEnum.Club_path, GameDataEnum.Duff_position, GameDataEnum.Spin_axis };

    /// <summary>
    /// Default target of _gameDataDelegate that ignores every key, so setters never invoke a null
    /// delegate before a handler is attached.
    /// </summary>
    private static void UpdateGameDataDelegateSetup(GameDataEnum key, object value)
    {
    }

    /// <summary>
    /// Values arrive boxed: a handler must unbox a float figure as float, since unboxing it
    /// straight to double throws InvalidCastException.
    /// </summary>
    public delegate void GameDataDelegate(GameDataEnum key, object value);

    /// <summary>
    /// A public field: assigning replaces the no-op and every other handler, while += adds a
    /// handler beside them. It must not be set to null, because the setters invoke it without a
    /// check.
    /// </summary>
    public static GameDataDelegate _gameDataDelegate = UpdateGameDataDelegateSetup;

    /// <summary>
    /// preKey is the key leaving _selectGameDataList and laterKey the one taking its place.
    /// </summary>
    public delegate void ChangeSelectDataDelegate(GameDataEnum preKey, GameDataEnum laterKey);

    /// <summary>
    /// Replaceable like _gameDataDelegate; the default edits _selectGameDataList as shown below.
    /// </summary>
    public static ChangeSelectDataDelegate _changeSelectDataDelegate = ChangeSelectDataDelegateSetup;

    /// <summary>
    /// Default handler for swaps of the displayed figures: the new key takes the old key's slot,
    /// so the display order is kept.
    /// </summary>
    private static void ChangeSelectDataDelegateSetup(GameDataEnum preKey, GameDataEnum laterKey)
    {
        // IndexOf finds only the first match. If the key is absent, the new key is appended.
        int index = _selectGameDataList.IndexOf(preKey);
        // Example: swapping Club_path for Carry finds index 4 and the list becomes Ball_speed,
        // Launch_angle, Launch_direction, Distance, Carry, Duff_position, Spin_axis. No check is
        // made whether laterKey is already listed, so a key can end up in the list twice.
        if (index >= 0) _selectGameDataList[index] = laterKey;
        else _selectGameDataList.Add(laterKey);
    }
}
