/*
 * Stores per-user game settings as rows of a SimpleSQL table and moves them into the running game.
 * DorvoRixDB is the row type, and its Default method builds a starting row. IVDatabase is a
 * singleton kept across scene loads; on wake it points the SimpleSQLManager's working file at the
 * persistent data folder and creates the table. DBDataSetup first makes sure a row exists for the
 * current user through CreateUser, then runs the caller's query and pushes each returned row into
 * IVUtil game settings and the localization language. The query helpers refetch the manager by the
 * Database tag whenever the field is null.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleSQL;

    /// <summary>
    /// One row of the settings table, keyed by user ID, with integer setting values and two string
    /// columns, the per-club distances and Emoji.
    /// </summary>
    public class DorvoRixDB
    {
        /// <summary>
        /// ID is the primary key, so each user name can own at most one row.
        /// </summary>
        [PrimaryKey, NotNull]
        public string ID { get; set; }

        [NotNull, Default(0)]
        public int Language { get; set; }

        [Default(0)]
        public int Swingstick_drir { get; set; }

        [Default(0)]
        public int Swingstick_pt { get; set; }

        [Default(1)]
        public int Graphic_quality { get; set; }

        [Default(1)]
        public int BGM { get; set; }

        [Default(0)]
        public int Sound_effect { get; set; }

        [Default(0)]
        public int Distance_unit { get; set; }

        [Default(0)]
        public int Speed_unit { get; set; }

        [Default(0)]
        public int Handed { get; set; }

        [Default(0)]
        public int Level { get; set; }

        [Default(0)]
        public int Tee { get; set; }

        [Default(0)]
        public int Dr_Position { get; set; }

        [Default(0)]
        public int Dr_BallTrajectory { get; set; }

        [Default(0)]
        public int Camera { get; set; }

        [Default(0)]
        public int GreenSpeed { get; set; }

        [Default(0)]
        public int Np_DistanceMode { get; set; }

        [Default(0)]
        public int Np_DistanceFixed { get; set; }

        [Default(0)]
        public int Np_DistanceMin { get; set; }

        [Default(0)]
        public int Np_DistanceMax { get; set; }

        [Default(0)]
        public int Pt_DistanceMode { get; set; }

        [Default(0)]
        public int Pt_DistanceFixed { get; set; }

        [Default(0)]
        public int Pt_DistanceMin { get; set; }

        [Default(0)]
        public int Pt_DistanceMax { get; set; }

        [Default(0)]
        public int Concede_Distance { get; set; }       
        
        [Default(1)]
        public int Display_Mode { get; set; }
        
        /// <summary>
        /// Distance_by_Club and Emoji carry no Default attribute, so Default is what fills them for
        /// a new row.
        /// </summary>
        public string Distance_by_Club { get; set; }

        public string Emoji { get; set; }

        [Default(0)]
        public int AspectRatio { get; set; }

        [Default(0)]
        public int BallType { get; set; }

    /// <summary>
    /// Builds the row that CreateUser inserts for a user who has none. Its values can differ from
    /// the column Default attributes: Swingstick_drir, Camera, Tee and Level are 1 here against
    /// Default(0), and Display_Mode is 0 here against Default(1). The ID it takes from GetUser is
    /// overwritten by CreateUser.
    /// </summary>
    public static DorvoRixDB Default()
    {
        List<string>  Np_FixedupDownList;
        IVUtil.GetGameSettingUpdownDataList(IVGameSetting.GameSettingEnum.Distance_Fixed__np, out Np_FixedupDownList);
        List<string> Np_MinupDownList;
        IVUtil.GetGameSettingUpdownDataList(IVGameSetting.GameSettingEnum.Distance_Min__np, out Np_MinupDownList);
        List<string> Np_MaxupDownList;
        IVUtil.GetGameSettingUpdownDataList(IVGameSetting.GameSettingEnum.Distance_Max__np, out Np_MaxupDownList);

        List<string> Pt_FixedupDownList;
        IVUtil.GetGameSettingUpdownDataList(IVGameSetting.GameSettingEnum.Distance_Fixed__pt, out Pt_FixedupDownList);
        List<string> Pt_MinupDownList;
        IVUtil.GetGameSettingUpdownDataList(IVGameSetting.GameSettingEnum.Distance_Min__pt, out Pt_MinupDownList);
        List<string> Pt_MaxupDownList;
        IVUtil.GetGameSettingUpdownDataList(IVGameSetting.GameSettingEnum.Distance_Max__pt, out Pt_MaxupDownList);

        // Distance_by_Club holds 13 club distances, from 200 down to 80 in steps of 10, joined by
        // underscores; DBDataSetup passes this string to IVUtil.SetGameSetting unchanged.
        var default_db = new DorvoRixDB
        {
            ID = SingletonMonoBehaviour<IVDatabase>.Instance.GetUser(),
            Language = 0, //Language
            Swingstick_drir = 1,
            Swingstick_pt = 1,
            Graphic_quality = 1,
            BGM = 1,
            Sound_effect = 0,
            Distance_unit = 0,
            Speed_unit = 0,            
            Camera = 1,            
            GreenSpeed = 0,
            Dr_Position = 0,
            Dr_BallTrajectory = 0,

            Np_DistanceMode = 0,
            Np_DistanceFixed = 0,
            Np_DistanceMin = 0,
            Np_DistanceMax = 1,            

            Pt_DistanceMode = 0,
            Pt_DistanceFixed = 0,
            Pt_DistanceMin = 0,
            Pt_DistanceMax = 1,
            Concede_Distance = 0,

            Display_Mode = 0,
            Tee = 1,
            Level = 1,
            Handed = 0,    

            Distance_by_Club = "200_190_180_170_160_150_140_130_120_110_100_90_80",
            Emoji = "Guest",
            AspectRatio = 0,
            BallType = 0,
        };

        return default_db;
    }
}

/// <summary>
/// Owns the SimpleSQLManager for the settings table; every helper reuses the _SQLManager field and
/// looks it up again under the object tagged Database when it is null.
/// </summary>
public class IVDatabase : SingletonMonoBehaviour<IVDatabase>
{
    public SimpleSQLManager _SQLManager;

    byte[] m_Bytes;
    
    const string _tag = "Database";

    // name of the settings table (the DorvoRixDB rows)
    public const string TN = "DorvoRixDB";

    protected override void OnAwake()
    {        
        DontDestroyOnLoad(gameObject);
        IVUtil.GetDBFilePath();

        _SQLManager = GetComponentInChildren<SimpleSQLManager>();
        if (_SQLManager != null)
        {
            // These working-copy settings must be set before CreateTable runs, so that the table
            // is created in DorvoRixDB.bytes under Application.persistentDataPath.
            _SQLManager.overrideBasePath = Application.persistentDataPath;
            _SQLManager.changeWorkingName = true;
            _SQLManager.workingName = "DorvoRixDB.bytes";
        }
        SingletonMonoBehaviour<IVDatabase>.Instance._SQLManager.CreateTable<DorvoRixDB>();
    }

    /// <summary>
    /// Runs sql for its side effects through the typed Query call and discards any rows it returns.
    /// </summary>
    public void DBCommand(string sql)
    {        
        if (_SQLManager == null)
        {
            _SQLManager = GameObject.FindGameObjectWithTag(_tag).GetComponentInChildren<SimpleSQLManager>();
        }

        _SQLManager.Query<DorvoRixDB>(sql);
    }

    /// <summary>
    /// Decides from the first returned row only. It returns true unless that row's ID equals the
    /// empty string, and false when the query returns no rows. For example, a SELECT on a user that
    /// CreateUser has already inserted returns true.
    /// </summary>
    public bool DBCheckKey(string sql)
    {
        if (_SQLManager == null)
        {
            _SQLManager = GameObject.FindGameObjectWithTag(_tag).GetComponentInChildren<SimpleSQLManager>();
        }

        var key = _SQLManager.Query<DorvoRixDB>(sql);

        foreach(var aa in key)
        {
            if (aa.ID == string.Empty)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the first column of the first row as text, and the string "0" when the result has no
    /// rows or no columns, so a missing value reads as 0.
    /// </summary>
    public string DBReturnVar(string sql)
    {
        if (_SQLManager == null)
        {
            _SQLManager = GameObject.FindGameObjectWithTag(_tag).GetComponentInChildren<SimpleSQLManager>();
        }

        var table = _SQLManager.QueryGeneric(sql);

        if (table.rows.Count>0)
        {           
            if (table.columns.Count > 0)
            {
               return table.rows[0][0].ToString();
            }
            else
            {
                return "0";
            }            
        }
        else
        {
            return "0";
        }   
    }
    

    /// <summary>
    /// Falls back to Guest when the logged-in name is null or empty. The bare braces after the if
    /// form an ordinary block, reached only when the if did not return.
    /// </summary>
    public string GetUser()
    {        
        if (!string.IsNullOrEmpty(VELSALIO.Model.Me.Instance.UserName))
        {
           return VELSALIO.Model.Me.Instance.UserName;                                            
        }
        {            
            return "Guest";
        }
    }

    /// <summary>
    /// Order matters: CreateUser runs before the query, so a SELECT for the current user finds a
    /// row even on first launch. Each returned row overwrites the same settings, so with several
    /// rows the last one wins; with none, the settings keep their previous values.
    /// </summary>
    public void DBDataSetup(string sql)
    {        
        if (_SQLManager == null)
        {
            _SQLManager = GameObject.FindGameObjectWithTag(_tag).GetComponentInChildren<SimpleSQLManager>();
        }

        SingletonMonoBehaviour<IVDatabase>.Instance.CreateUser(GetUser());

        var dbSetup = _SQLManager.Query<DorvoRixDB>(sql);                    

        // BGM feeds Background_sound and Dr_Position feeds Floor; Level, Tee, Handed and Emoji are
        // not copied by this loop.
        foreach (var setup in dbSetup)
        {            
            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Language, setup.Language);
            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Swingstick_drir, setup.Swingstick_drir);
            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Swingstick_pt, setup.Swingstick_pt);
            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Graphic_quality, setup.Graphic_quality);
            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Background_sound, setup.BGM);
            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Sound_effect, setup.Sound_effect);
            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Distance_unit, setup.Distance_unit);
            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Speed_unit, setup.Speed_unit);            
            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Camera, setup.Camera);            
            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Green_speed, setup.GreenSpeed);
            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Floor, setup.Dr_Position);
            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Ball_trajectory, setup.Dr_BallTrajectory);           

            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Distance_Mode__np, setup.Np_DistanceMode);
            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Distance_Fixed__np, setup.Np_DistanceFixed);
            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Distance_Min__np, setup.Np_DistanceMin);
            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Distance_Max__np, setup.Np_DistanceMax);            

            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Distance_Mode__pt, setup.Pt_DistanceMode);
            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Distance_Fixed__pt, setup.Pt_DistanceFixed);
            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Distance_Min__pt, setup.Pt_DistanceMin);
            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Distance_Max__pt, setup.Pt_DistanceMax);            
            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Concede_Distance__pt, setup.Concede_Distance);
            
            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Display_Mode, setup.Display_Mode);
            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Distance_by_Club, setup.Distance_by_Club);
            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.AspectRatio, setup.AspectRatio);
            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.BallType, setup.BallType);            
        }

        // The language is read back from the settings rather than from a row, so it is applied
        // even when the query returned nothing.
        SingletonMonoBehaviour<IVLocalizationManager>.Instance.ChangeLanguage((IVLocalizationManager.Language)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Language));
    }

    // Database initial value
    public void CreateUser(string id)
    {
       
        // Row existence is checked for the given id, and the inserted row uses that same id.
        SingletonMonoBehaviour<IVDatabase>.Instance._SQLManager.QueryFirstRecord<DorvoRixDB>(out var exists, "SELECT * FROM DorvoRixDB WHERE ID = ?", id);

        // Inserting only when no row matched keeps one row per id and avoids a primary-key clash
        // on repeated calls.
        if (!exists)
        {
            // Overwriting the ID that Default took from GetUser lets CreateTableWithGuest make a
            // Guest row even while another user is logged in.
            var row = DorvoRixDB.Default();
            row.ID = id;
            SingletonMonoBehaviour<IVDatabase>.Instance._SQLManager.Insert(row);
        }
    }

    /// <summary>
    /// Seeds the Guest row, the same id that GetUser falls back to when nobody is logged in.
    /// </summary>
    public void CreateTableWithGuest()
    {
        CreateUser("Guest");
    }        
}
