/*
 * Holds one player's options, score counters, ball state and club table as an asset. Setters for
 * name, color, yardage, shot, score, mulligan, putt hint, totals and points store the value and
 * then send it to IVGameUI._gameUIDelegate, tagged with the player id; level, tee, hander, mat and
 * profile only store. Awake calls Reset, which clears counters and positions, reloads this
 * player's options from the game settings in play mode, and builds a default club table when none
 * exists; for id 0 it also takes the first 13 club distances from settings. Copy pulls another
 * player's state into this one, and GetClubDistance reads a distance from the club table.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Player", menuName = "ScriptableObject/PlayerInfo", order = 1)]
public class IVPlayerInfoSO : ScriptableObject
{
    /// <summary>
    /// Level, Tee and Hander are held as enums but exposed as int through the level, tee and hander
    /// properties, whose setters cast with no range check, so storing 5 gives an undefined Level.
    /// </summary>
    public enum Level
    {
        Rookie,
        Amature,
        Pro
    }

    public enum Tee
    {
        Lady,
        Front,
        Back
    }

    public enum Hander
    {
        Right,
        Left
    }

    /// <summary>
    /// Doubles as the player id: Equals compares against it, every UI update is tagged with it, and
    /// Reset adds it to per-player setting keys.
    /// </summary>
    [SerializeField] public int _playerNetID = 0;
    [SerializeField] string _name = null;
    [SerializeField] Color _color;
    [SerializeField] Sprite _playerProfile = null; //텍스쳐원본이지만 게임에서 사용 할 수 있는 데이터형은 스프라이트 
    [SerializeField] Level _level = Level.Rookie;
    [SerializeField] Tee _tee = Tee.Lady;
    [SerializeField] Hander _hander = Hander.Right;
    [SerializeField] Material _mat;

    /// <summary>
    /// Backing fields for the properties below; writing them directly, as Reset does, skips the UI
    /// update that the property setter would send.
    /// </summary>
    int _shot = 0;
    int _score = 0;
    int _totalShot = 0;
    int _totalScore = 0;
    int _earnPoints = 0;
    /// <summary>
    /// Null after Reset; Copy reads the Length of the source player's array, so a player must have
    /// this array set before it is copied.
    /// </summary>
    public int[] scoreArray = null;
    float _yardage = 0.0f;

    // Ball Shot Status ----------------------------------------------------
    [HideInInspector] public IVShot ivShot;
    [HideInInspector] public GameObject ball;
    [HideInInspector] public IVBallController ballController;
    // 이전 볼 포지션.
    [HideInInspector] public Vector3 prev_ballPos;
    [HideInInspector] public Vector3 targetPos;
    [HideInInspector] public Vector3 stopBallPos;
    [HideInInspector] public Vector3 prev_targetPos;
    [HideInInspector] public Vector3 newballPos;
    [HideInInspector] public Vector3 newholePos;

    [HideInInspector] public bool isPlaying = false;
    [HideInInspector] public bool teeShot = true;
    [HideInInspector] public bool holeEnd = false;
    [HideInInspector] public bool isPutt = false;

    [HideInInspector] public bool nextShotLoadCubemap = true;
    [HideInInspector] public string nextShotURL = string.Empty;

    public bool useMulligan = false;
    /// <summary>
    /// Mulligan and putt-hint counts; Reset and Copy write these fields directly, so restoring them
    /// sends no UI update.
    /// </summary>
    [HideInInspector] public int _mulligan = 3;
    [HideInInspector] public int _puttHint = 3;

    /// <summary>
    /// Ordered club table: Reset fills it by index, from 0 (driver) through 12 (S_Wedge), with the
    /// putter last at 13, and GetClubDistance searches it by club type.
    /// </summary>
    [HideInInspector] public List<IVClubData.ClubInfo> clubInfoList;

    /// <summary>
    /// Unity calls Awake when the asset instance is created or loaded, so a new instance starts
    /// from the cleared state that Reset sets.
    /// </summary>
    public void Awake() => Reset();

    /// <summary>
    /// An int overload, not an override of object.Equals: it returns true when the given network id
    /// matches this player's.
    /// </summary>
    public bool Equals(int netID) { return this._playerNetID == netID; }

    #region -- Property --

    public int id => this._playerNetID;

    /// <summary>
    /// Setter pattern shared by the UI-bound properties below: store first, then notify, so a UI
    /// handler that reads the property back already sees the new value.
    /// </summary>
    public string nickName
    {
        get { return this._name; }
        set
        {
            _name = value;
            IVGameUI._gameUIDelegate(_playerNetID, IVGameUI.GameUIEnum.name, value);
        }
    }

    public Color color
    {
        get { return this._color; }
        set
        {
            _color = value;
            IVGameUI._gameUIDelegate(_playerNetID, IVGameUI.GameUIEnum.color, value);
        }
    }

    /// <summary>
    /// Unlike the neighbouring setters, a profile change sends nothing to the UI.
    /// </summary>
    public Sprite profile
    {
        get { return _playerProfile; }
        set
        {
            _playerProfile = value;
        }
    }

    public float yardage
    {
        get { return _yardage; }
        set
        {
            _yardage = value;
            IVGameUI._gameUIDelegate(_playerNetID, IVGameUI.GameUIEnum.yardage, value);
        }
    }
    public int shot
    {
        get { return _shot; }
        set
        {
            _shot = value;
            IVGameUI._gameUIDelegate(_playerNetID, IVGameUI.GameUIEnum.shot, value);
        }
    }
    public int score
    {
        get { return _score; }
        set
        {
            _score = value;
            IVGameUI._gameUIDelegate (_playerNetID, IVGameUI.GameUIEnum.score, value);
        }
    }
    public int mulligan
    {
        get { return _mulligan; }
        set
        {
            _mulligan = value;
            IVGameUI._gameUIDelegate(_playerNetID, IVGameUI.GameUIEnum.mulligan, value);
        }
    }

    public int puttHint
    {
        get { return _puttHint; }
        set
        {
            _puttHint = value;
            IVGameUI._gameUIDelegate(_playerNetID, IVGameUI.GameUIEnum.puttHint, value);
        }
    }

    public int totalShot
    {
        get { return _totalShot; }
        set
        {
            _totalShot = value;
            IVGameUI._gameUIDelegate(_playerNetID, IVGameUI.GameUIEnum.total_shot, value);
        }
    }

    public int totalScore
    {
        get { return _totalScore; }
        set
        {
            _totalScore = value;
            IVGameUI._gameUIDelegate(_playerNetID, IVGameUI.GameUIEnum.total_score, value);
        }
    }

    public int earnPoints
    {
        get { return _earnPoints; }
        set
        {
            _earnPoints = value;
            IVGameUI._gameUIDelegate(_playerNetID, IVGameUI.GameUIEnum.points, value);
        }
    }
    
    public int level
    {
        get { return (int)this._level; }
        set { this._level = (Level)value; }
    }

    public int hander
    {
        get { return (int)this._hander; }
        set { this._hander = (Hander)value; }
    }

    public Material mat
    {
        get { return _mat; }
        set { this._mat = value; }
    }

    public int tee
    {
        get { return (int)this._tee; }
        set { this._tee = (Tee)value; }
    }

    #endregion

    /// <summary>
    ///  Return ClubInfo.targetDistance
    /// </summary>
    public int GetClubDistance(IVClubData.ClubType? key = null)
    {
        // A null key means the currently selected club, IVClubData.currentClub.
        if (key == null) key = IVClubData.currentClub;

        // Find returns the first table entry whose Exists matches the key, and the int cast drops
        // any fraction, so a stored distance of 182.7 gives 182.
        return (int)clubInfoList.Find(x => x.Exists((IVClubData.ClubType)key)).targetDistance;
    }

    /// <summary>
    /// The club table must be created before the id 0 block indexes into it. Counters are written
    /// through their fields, so of everything cleared here only the nickname set for id 0 reaches
    /// the UI.
    /// </summary>
    public void Reset()
    {
        // 데이터 초기화
        this._shot = 0;
        this._score = 0;
        this._totalScore = 0;
        this._totalShot = 0;
        this._yardage = 0.0f;
        this._earnPoints = 0;

        this.scoreArray = null;

        ball = null;
        this.mat = null;

        // 볼 / 타겟 포지션 초기화
        this.targetPos = Vector3.zero;
        this.newballPos = Vector3.zero;
        this.newholePos = Vector3.zero;
        this.prev_ballPos = Vector3.zero;
        this.prev_targetPos = Vector3.zero;
        this.stopBallPos = Vector3.zero;

        // Game settings are read only in play mode; outside it, hander, tee, level and profile
        // keep their serialized values.
        if (Application.isPlaying)
        {
            // Only player 0 takes its name from settings; other players keep whatever name they
            // already have.
            if (this.id == 0) this.nickName = IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Player__p1).ToString();

            // Per-player settings are laid out consecutively from the Player_1 entry, so adding
            // the id picks this player's entry, e.g. id 2 reads Handed__p1 + 2.
            this.hander = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Handed__p1 + this.id);
            this.tee = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Tee__p1 + this.id);
            this.level = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Level__p1 + this.id);
            // The emoji setting is read as a string and turned into a Sprite by
            // IVUtil.GetProfileImage.
            this.profile = IVUtil.GetProfileImage((string)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Emoji__p1 + this.id));
        }

        // The flags return to the start of a hole: the next shot is a tee shot, not a putt, the
        // hole is not finished, and the player is not playing.
        this.teeShot = true;
        this.holeEnd = false;
        this.isPutt = false;
        this.isPlaying = false;
        this.useMulligan = false;

        this.nextShotLoadCubemap = true;
        this.nextShotURL = string.Empty;

        this._mulligan = 3;
        this._puttHint = 3;
        
        // The table is built only when absent, so an existing table is kept and not refilled with
        // these defaults.
        if (clubInfoList == null)
        {
            clubInfoList = new List<IVClubData.ClubInfo>(){
                new(IVClubData.ClubType.driver, 200.0f, 6, 2, 2),
                new(IVClubData.ClubType.wood3, 190.0f, 5, 1, 3),
                new(IVClubData.ClubType.wood5, 180.0f, 5, 1, 5),
                new(IVClubData.ClubType.wood7, 170.0f, 5, 1, 7),
                new(IVClubData.ClubType.iron4, 160.0f, 4, 0, 4),
                new(IVClubData.ClubType.iron5, 150.0f, 4, 0, 5),
                new(IVClubData.ClubType.iron6, 140.0f, 4, 0, 6),
                new(IVClubData.ClubType.iron7, 130.0f, 4, 0, 7),
                new(IVClubData.ClubType.iron8, 120.0f, 4, 0, 8),
                new(IVClubData.ClubType.iron9, 110.0f, 4, 0, 9),
                new(IVClubData.ClubType.P_Wedge, 100.0f, 4, 0, 10),
                new(IVClubData.ClubType.A_Wedge, 90.0f, 4, 0, 11),
                new(IVClubData.ClubType.S_Wedge, 80.0f, 4, 0, 12),
                new(IVClubData.ClubType.putter, 20.0f, 7, 3, 1),
            };
        }
        
        // For player 0 only, entries 0 to 12 take their target distance from the club settings,
        // while the putter at 13 keeps its default of 20. Each entry is read, changed and stored
        // back, which a List needs when its element is a value type, since the indexer returns a
        // copy.
        if (id == 0)
        {
            var clubInfo = clubInfoList[0];
            clubInfo.targetDistance = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Driver);
            clubInfoList[0] = clubInfo;

            clubInfo = clubInfoList[1];
            clubInfo.targetDistance = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Wood_3);
            clubInfoList[1] = clubInfo;

            clubInfo = clubInfoList[2];
            clubInfo.targetDistance = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.wood_4);
            clubInfoList[2] = clubInfo;

            clubInfo = clubInfoList[3];
            clubInfo.targetDistance = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Wood_5);
            clubInfoList[3] = clubInfo;

            clubInfo = clubInfoList[4];
            clubInfo.targetDistance = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Iron_4);
            clubInfoList[4] = clubInfo;

            clubInfo = clubInfoList[5];
            clubInfo.targetDistance = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Iron_5);
            clubInfoList[5] = clubInfo;

            clubInfo = clubInfoList[6];
            clubInfo.targetDistance = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Iron_6);
            clubInfoList[6] = clubInfo;

            clubInfo = clubInfoList[7];
            clubInfo.targetDistance = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Iron_7);
            clubInfoList[7] = clubInfo;

            clubInfo = clubInfoList[8];
            clubInfo.targetDistance = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Iron_8);
            clubInfoList[8] = clubInfo;

            clubInfo = clubInfoList[9];
            clubInfo.targetDistance = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Iron_9);
            clubInfoList[9] = clubInfo;

            clubInfo = clubInfoList[10];
            clubInfo.targetDistance = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Pw);
            clubInfoList[10] = clubInfo;

            clubInfo = clubInfoList[11];
            clubInfo.targetDistance = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Gw);
            clubInfoList[11] = clubInfo;

            clubInfo = clubInfoList[12];
            clubInfo.targetDistance = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Sw);
            clubInfoList[12] = clubInfo;
        }
    }

    /// <summary>
    /// Copies field by field from other, setting this player's id to other's id first; shot and
    /// yardage go through their setters, so their UI updates carry that new id, while all the other
    /// values are written without notifying the UI.
    /// </summary>
    public void Copy(IVPlayerInfoSO other)
    {
        this._playerNetID = other.id;
        this._name = other.nickName;
        this._color = other.color;
        this._playerProfile = other.profile;
        this._level = other._level;
        this._tee = other._tee;
        this._hander = other._hander;
        this._mat = other._mat;
        this._score = other.score;
        this._totalScore = other.totalScore;
        this._totalShot = other.totalShot;
        this._earnPoints = other.earnPoints;
        // This player gets its own array, so later score changes on either player don't affect the
        // other; other.scoreArray must not be null here.
        this.scoreArray = new int[other.scoreArray.Length];

        for (int i = 0; i < other.scoreArray.Length; i++)
        {
            this.scoreArray[i] = other.scoreArray[i];
        }

        this.shot = other.shot;
        this.yardage = other.yardage;

        // ivShot, ball and ballController are assigned, not duplicated, so ball then points at the
        // same GameObject as other's.
        this.ivShot = other.ivShot;
        this.ball = other.ball;
        this.ballController = other.ballController;

        this.prev_ballPos = other.prev_ballPos;
        this.prev_targetPos = other.prev_targetPos;
        this.stopBallPos = other.stopBallPos;
        this.newballPos = other.newballPos;
        this.newholePos = other.newholePos;

        this.targetPos = other.targetPos;

        this.teeShot = other.teeShot;
        this.holeEnd = other.holeEnd;
        this.isPutt = other.isPutt;
        this.useMulligan = other.useMulligan;
        this.nextShotLoadCubemap = other.nextShotLoadCubemap;
        this.nextShotURL = other.nextShotURL;
        this.isPlaying = other.isPlaying;

        this._mulligan = other.mulligan;
        this._puttHint = other.puttHint;
    }
}
