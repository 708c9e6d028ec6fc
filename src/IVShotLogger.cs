/*
 * Records golf shot data as it arrives from game data events and exports the session as a CSV
 * report through a save dialog. Awake subscribes to the game data and setting delegates. Start
 * fixes the mode (driving range, near pin or putting) and the unit settings. Each After_Shot event
 * stores the hole distance, and the following Shot_Done event snapshots every sensor value into a
 * SHOTLOG appended to _logs. SaveSession hands the list to sort_and_report, which groups shots by
 * club or target distance, writes one row per shot plus an average row per group into the shared
 * StringBuilder, appends any previously loaded session text, and writes the file. LoadSession
 * reads a CSV whose first line names the current mode's place so it can be appended on the next
 * save.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using System.IO;
using SFB;

/// <summary>
/// Unity component; it must live in a scene whose landing page is set before Start runs, because
/// the mode is read once there.
/// </summary>
public class IVShotLogger : MonoBehaviour
{
    /// <summary>
    /// Shared output buffer: sort_and_report clears it, every print_log call appends to it, and its
    /// full text becomes the file contents.
    /// </summary>
    private StringBuilder _sb;
    /// <summary>
    /// Folder offered first by the save and open dialogs; set in Start and again on each load.
    /// </summary>
    private string _path;
    private string _fileName;
    /// <summary>
    /// 0 = driving range, 1 = near pin, 2 = putting; it picks the grouping in sort_and_report and
    /// the place name FileValidation requires.
    /// </summary>
    private int _mode;
    /// <summary>
    /// Hole distance in metres, written on After_Shot and read on the following Shot_Done; it holds
    /// the last shot's value until a new After_Shot arrives.
    /// </summary>
    private float _targetDistance;
    /// <summary>
    /// When true, sort_and_report appends _loadedData after the new report; a successful
    /// LoadSession sets it, and no code here clears it after a save, so every later save appends
    /// the same text again.
    /// </summary>
    private bool _isLoaded;
    private string _loadedData;


    // Setting
    private int _distunit;
    /// <summary>
    /// Distance and speed units are read only in Start; GameSettingEvent refreshes green speed
    /// alone, so unit changes made later in the session are not picked up here.
    /// </summary>
    private int _speedunit;
    /// <summary>
    /// Green speed value parsed from the setting's display list; each new shot log copies it.
    /// </summary>
    private float _greenSpeed;

    /// <summary>
    /// Every shot of the session in arrival order; each shot's index equals its position in the
    /// list.
    /// </summary>
    private List<SHOTLOG> _logs = new List<SHOTLOG>();


    /// <summary>
    /// Subscribes to the static delegates; OnDestroy removes the same handlers so a destroyed
    /// component is not called by later events.
    /// </summary>
    void Awake()
    {
        IVGameData._gameDataDelegate += GameDataEvent;
        IVGameSetting._gameSettingDelegate += GameSettingEvent;
        _sb = new StringBuilder();
    }

    void OnDestroy() 
    {
        IVGameData._gameDataDelegate -= GameDataEvent;
        IVGameSetting._gameSettingDelegate -= GameSettingEvent;
    }


    //--------------------------------------------------------------------
    // At Start
    //--------------------------------------------------------------------
    void Start()
    {
        // Landing pages outside the three groups below keep mode 0 (driving range).
        _mode = 0;
        if(IVConfig._landingPage == IVConfig.LANDINGPAGE.DRIVINGRANGES_SCENE || IVConfig._landingPage == IVConfig.LANDINGPAGE.DRIVINGRANGES_DATAMODE_SCENE)
        {
            _mode = 0;
        }
        else if(IVConfig._landingPage == IVConfig.LANDINGPAGE.NEARPIN_SCENE || IVConfig._landingPage == IVConfig.LANDINGPAGE.NEARPIN_DATAMODE_SCENE)
        {
            _mode = 1;
        }
        else if(IVConfig._landingPage == IVConfig.LANDINGPAGE.PUTTINGPRACTICE_SCENE || IVConfig._landingPage == IVConfig.LANDINGPAGE.PUTTINGPRACTICE_DATAMODE_SCENE)
        {
            _mode = 2;
        }

        // Settings
        _distunit = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_unit);
        _speedunit = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Speed_unit);
        List<string> greenSpeedDataList;
        IVUtil.GetGameSettingUpdownDataList(IVGameSetting.GameSettingEnum.Green_speed, out greenSpeedDataList);
        // The setting value is an index into the list of green speed strings, e.g. index 2 selects
        // the third entry, which Single.Parse turns into a float; a non-numeric entry makes Parse
        // throw.
        _greenSpeed = Single.Parse(greenSpeedDataList[(int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Green_speed)]);
        // Resolves the export folder, creating it if needed, before any save dialog can open.
        _path = GetWindowDirectory();
    }

    //--------------------------------------------------------------------
    // GameDataEvent
    //--------------------------------------------------------------------
    private void GameDataEvent(IVGameData.GameDataEnum key, System.Object value)
    {
        switch(key)
        {
            // data update step done
            case IVGameData.GameDataEnum.After_Shot:
                // Putting scenes use the putting-only hole distance; all other scenes use the
                // general one.
                if(IVConfig._landingPage == IVConfig.LANDINGPAGE.PUTTINGPRACTICE_SCENE || IVConfig._landingPage == IVConfig.LANDINGPAGE.PUTTINGPRACTICE_DATAMODE_SCENE)
                    _targetDistance = IVUtil.GetGameData(IVGameData.GameDataEnum.Distance_To_Hole_PtOnly);
                else
                    _targetDistance = IVUtil.GetGameData(IVGameData.GameDataEnum.Distance_To_Hole);
            break;
            // Last step of data update
            case IVGameData.GameDataEnum.Shot_Done:
                // Converts the stored metres to the current distance unit and floors it, e.g. 12.7
                // becomes 12. The sort grids then match this whole number exactly. _logs.Count
                // before the Add gives the new shot's index.
                _logs.Add(add_shot_log((int)IVClubData.currentClub, _logs.Count, 0, Mathf.FloorToInt(IVUtil.ConvertMeterToCurrentUnitSetting(_targetDistance, false)) ));
            break;
        }
    }

    private void GameSettingEvent(IVGameSetting.GameSettingEnum key, System.Object value)
    {
        switch(key)
        {
            // setting Green Speed
            case IVGameSetting.GameSettingEnum.Green_speed:
                // Same lookup as in Start, so shots logged after a change carry the new green
                // speed.
                List<string> greenSpeedDataList;
                IVUtil.GetGameSettingUpdownDataList(IVGameSetting.GameSettingEnum.Green_speed, out greenSpeedDataList);
                _greenSpeed = Single.Parse(greenSpeedDataList[(int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Green_speed)]);
            break;
        }
    }



    //--------------------------------------------------------------------
    // DG funcs
    //--------------------------------------------------------------------

    /// <summary>
    /// 로그데이터 구조체 1차
    /// 데이터 단위 : 거리(m), 회전(rpm), 기타(도/각)
    /// </summary>
    public struct SHOTLOG
    {
        public int index;               //row
        public int club;                // club index
        public float tdst;              // 타겟or 그린에지거리
        public float gspd;              // 그린스피드
        public SHOTDATA sd;             // 센서 데이터
    }
    public struct SHOTDATA {
        public float bs;                // Ball Speed (m/s)
        public float la;                // Launch Angle (도,°)
        public float ld;                // Launch Direction (-,L+,R)
        public float sr;                // Spin Rate (rpm)
        public float sa;                // Spin Axis (-,L+,R)
        public float sb;                // Back Spin (rpm)
        public float ss;                // Side Spin (rpm)
        public float cr;                // Carry (m)
        public float td;                // Total (m)
        public float cp;                // Club Path (-,L+,R)
        public float fa;                // Face Angle (-,L+,R)
        public float aa;                // Angle of Attack (도,°)
        public float dl;                // Dynamic Loft (도,°)
        public float ol;                // Offline (m,-L+R)
        public float dh;                // Dist to Hole (m)
    }

    /// <summary>
    /// avg를 계산하기 위해 데이터 더해주는 구조체
    /// </summary>
    public struct SHOTADD {
        public int index;
        public int club;
        public float tdst;
        public float gspd;
        public SHOTDATA sd;
        public SHOTCNT sc;                 // 산술처리를 위한 count구조체
    }
    /// <summary>
    /// Each count is how many shots had their value added to the matching SHOTDATA sum; avg_dg
    /// divides by it.
    /// </summary>
    public struct SHOTCNT {
        public int bs;
        public int la;
        public int ld;
        public int sr;
        public int sa;
        public int sb;
        public int ss;
        public int cr;
        public int td;
        public int cp;
        public int fa;
        public int aa;
        public int dl;
        public int ol;
        public int dh;
    }

    /// <summary>
    /// SHOTADD구조체의 비어있는 놈을 초기화해준다.
    /// </summary>
    public SHOTADD reset_dg() {
        // A new SHOTADD is already zero-initialised, so every sum and count, including dl, starts
        // at zero; the explicit assignments just spell that out. Call it before a group starts so
        // averages do not carry over.
        SHOTADD skot = new SHOTADD();

        skot.index = 0;
        skot.club = 0;
        skot.sd.bs = 0;
        skot.sc.bs = 0;
        skot.sd.la = 0;
        skot.sc.la = 0;
        skot.sd.ld = 0;
        skot.sc.ld = 0;
        skot.sd.sr = 0;
        skot.sc.sr = 0;
        skot.sd.sa = 0;
        skot.sc.sa = 0;
        skot.sd.sb = 0;
        skot.sc.sb = 0;
        skot.sd.ss = 0;
        skot.sc.ss = 0;
        skot.sd.cr = 0;
        skot.sc.cr = 0;
        skot.sd.td = 0;
        skot.sc.td = 0;
        skot.sd.cp = 0;
        skot.sc.cp = 0;
        skot.sd.fa = 0;
        skot.sc.fa = 0;
        skot.sd.aa = 0;
        skot.sc.aa = 0;
        skot.sd.dh = 0;
        skot.sc.dh = 0;
        skot.sd.ol = 0;
        skot.sc.ol = 0;
        return skot;
    }


    /// <summary>
    /// 로그데이터 구조체로다가 카운트를 하나의 구조체에 합쳐서 주무른다.
    /// </summary>
    public SHOTADD add_dg(SHOTLOG dg, SHOTADD prv) {
        // Builds a fresh accumulator from prv plus one shot. Ball speed, launch angle, launch
        // direction, carry, total, dist to hole and offline are added only when ball speed is
        // valid, meaning neither -9990 or below nor exactly 0. The four spin fields are gated on
        // spin rate in the same way. The result's index, club, tdst and gspd are left at zero.
        SHOTADD skot = new SHOTADD();

        // bs (m/s : -9999 이면 패스)
        if(dg.sd.bs <= -9990 || dg.sd.bs == 0) {
            skot.sd.bs = prv.sd.bs;
            skot.sc.bs = prv.sc.bs;
        }
        else {
            skot.sd.bs = prv.sd.bs + dg.sd.bs;
            skot.sc.bs = prv.sc.bs + 1;
        }       
        
        // la (도,°: -9999 이면 패스)
        if(dg.sd.bs <= -9990 || dg.sd.bs == 0) {
            skot.sd.la = prv.sd.la;
            skot.sc.la = prv.sc.la;
        }
        else {
            skot.sd.la = prv.sd.la + dg.sd.la;
            skot.sc.la = prv.sc.la + 1;
        }

        // ld (-,L+,R : -9999 이면 패스
        if(dg.sd.bs <= -9990 || dg.sd.bs == 0) {
            skot.sd.ld = prv.sd.ld;
            skot.sc.ld = prv.sc.ld;
        }
        else {
            skot.sd.ld = prv.sd.ld + dg.sd.ld;
            skot.sc.ld = prv.sc.ld + 1;
        }

        // sr (rpm:-9999 이면 패스
        if(dg.sd.sr <= -9990 || dg.sd.sr == 0) {
            skot.sd.sr = prv.sd.sr;
            skot.sc.sr = prv.sc.sr;
        }
        else {
            skot.sd.sr = prv.sd.sr + dg.sd.sr;
            skot.sc.sr = prv.sc.sr + 1;
        }

        // sa  (-,L+,R : -9999 이면 패스)
        if(dg.sd.sr <= -9990 || dg.sd.sr == 0) {
            skot.sd.sa = prv.sd.sa;
            skot.sc.sa = prv.sc.sa;
        }
        else {
            skot.sd.sa = prv.sd.sa + dg.sd.sa;
            skot.sc.sa = prv.sc.sa + 1;
        }

        // sb (rpm : -9999 이면 패스)
        if(dg.sd.sr <= -9990 || dg.sd.sr == 0) {
            skot.sd.sb = prv.sd.sb;
            skot.sc.sb = prv.sc.sb;
        }
        else {
            skot.sd.sb = prv.sd.sb + dg.sd.sb;
            skot.sc.sb = prv.sc.sb + 1;
        }

        // ss (rpm : -9999 이면 패스)
        if(dg.sd.sr <= -9990 || dg.sd.sr == 0) {
            skot.sd.ss = prv.sd.ss;
            skot.sc.ss = prv.sc.ss;
        }
        else {
            skot.sd.ss = prv.sd.ss + dg.sd.ss;
            skot.sc.ss = prv.sc.ss + 1;
        }

        // cr (m : -9999 이면 패스)
        if(dg.sd.bs <= -9990 || dg.sd.bs == 0) {
            skot.sd.cr = prv.sd.cr;
            skot.sc.cr = prv.sc.cr;
        }
        else {
            skot.sd.cr = prv.sd.cr + dg.sd.cr;
            skot.sc.cr = prv.sc.cr + 1;
        }

        // td ( m : -9999 이면 패스)
        if(dg.sd.bs <= -9990 || dg.sd.bs == 0) {
            skot.sd.td = prv.sd.td;
            skot.sc.td = prv.sc.td;
        }
        else {
            skot.sd.td = prv.sd.td + dg.sd.td;
            skot.sc.td = prv.sc.td + 1;
        }

        // cp (-,L+,R :-9999 이면 패스)
        if(dg.sd.cp <= -9990) {
            // Club path, face angle, attack angle and dynamic loft are gated on their own value,
            // and only on the -9990 cut-off, so a legitimate 0 here is still counted.
            skot.sd.cp = prv.sd.cp;
            skot.sc.cp = prv.sc.cp;
        }
        else {
            skot.sd.cp = prv.sd.cp + dg.sd.cp;
            skot.sc.cp = prv.sc.cp + 1;
        }

        // fa (-,L+,R : -9999 이면 패스)
        if(dg.sd.fa <= -9990) {
            skot.sd.fa = prv.sd.fa;
            skot.sc.fa = prv.sc.fa;
        }
        else {
            skot.sd.fa = prv.sd.fa + dg.sd.fa;
            skot.sc.fa = prv.sc.fa + 1;
        }

        // aa (도,° : -9999 이면 패스)
        if(dg.sd.aa <= -9990) {
            skot.sd.aa = prv.sd.aa;
            skot.sc.aa = prv.sc.aa;
        }
        else {
            skot.sd.aa = prv.sd.aa + dg.sd.aa;
            skot.sc.aa = prv.sc.aa + 1;
        }

        // dl (도,° : -9999 이면 패스)
        if(dg.sd.dl <= -9990) {
            skot.sd.dl = prv.sd.dl;
            skot.sc.dl = prv.sc.dl;
        }
        else {
            skot.sd.dl = prv.sd.dl + dg.sd.dl;
            skot.sc.dl = prv.sc.dl + 1;
        }

        // dh (m : -9999면 패스)
        if(dg.sd.bs <= -9990 || dg.sd.bs == 0) {
            skot.sd.dh = prv.sd.dh;
            skot.sc.dh = prv.sc.dh;
        }
        else {
            skot.sd.dh = prv.sd.dh + dg.sd.dh;
            skot.sc.dh = prv.sc.dh + 1;
        }

        // ol (m : -9999면 패스)
        if(dg.sd.bs <= -9990 || dg.sd.bs == 0) {
            skot.sd.ol = prv.sd.ol;
            skot.sc.ol = prv.sc.ol;
        }
        else {
            skot.sd.ol = prv.sd.ol + dg.sd.ol;
            skot.sc.ol = prv.sc.ol + 1;
        }
        return skot;
    }

    /// <summary>
    /// SHOTADD는 데이터와 카운트의 모음이다.
    /// 여기서 산술평균을 낸다.
    /// </summary>
    public SHOTLOG avg_dg(int distunit, int speedunit, int cnt, SHOTADD add) {
        // Per-field mean: for example a ball speed sum of 180 over a count of 3 gives 60. A field
        // with count 0 gets -9999, which print_log prints as "-". Only sd is filled; club, tdst
        // and gspd stay zero.
        SHOTLOG skot = new SHOTLOG();
              
        // 평균을 구하기 위해 나눗셈
        if(add.sc.bs != 0) skot.sd.bs = add.sd.bs / (float)add.sc.bs;
        else skot.sd.bs = -9999f;
        if(add.sc.la != 0) skot.sd.la = add.sd.la / (float)add.sc.la;
        else skot.sd.la = -9999f;
        if(add.sc.ld != 0) skot.sd.ld = add.sd.ld / (float)add.sc.ld;
        else skot.sd.ld = -9999f;
        if(add.sc.sr != 0) skot.sd.sr = add.sd.sr / (float)add.sc.sr;
        else skot.sd.sr = -9999f;
        if(add.sc.sa != 0) skot.sd.sa = add.sd.sa / (float)add.sc.sa;
        else skot.sd.sa = -9999f;
        if(add.sc.sb != 0) skot.sd.sb = add.sd.sb / (float)add.sc.sb;
        else skot.sd.sb = -9999f;
        if(add.sc.ss != 0) skot.sd.ss = add.sd.ss / (float)add.sc.ss;
        else skot.sd.ss = -9999f;
        if(add.sc.cr != 0) skot.sd.cr = add.sd.cr / (float)add.sc.cr;
        else skot.sd.cr = -9999f;
        if(add.sc.td != 0) skot.sd.td = add.sd.td / (float)add.sc.td;
        else skot.sd.td = -9999f;
        if(add.sc.cp != 0) skot.sd.cp = add.sd.cp / (float)add.sc.cp;
        else skot.sd.cp = -9999f;
        if(add.sc.fa != 0) skot.sd.fa = add.sd.fa / (float)add.sc.fa;
        else skot.sd.fa = -9999f;
        if(add.sc.aa != 0) skot.sd.aa = add.sd.aa / (float)add.sc.aa;
        else skot.sd.aa = -9999f;
        if(add.sc.dl != 0) skot.sd.dl = add.sd.dl / (float)add.sc.dl;
        else skot.sd.dl = -9999f;
        if(add.sc.dh != 0) skot.sd.dh = add.sd.dh / (float)add.sc.dh;
        else skot.sd.dh = -9999f;
        if(add.sc.ol != 0) skot.sd.ol = add.sd.ol / (float)add.sc.ol;
        else skot.sd.ol = -9999f;
        return skot;
    }

    
    /// <summary>
    /// 미터값을 원하는 단위로 변경
    /// mode==2 일때와 distunit == 1일때의 차이때매 여기서 합
    /// 입력 단위 : 거리(m), 회전(rpm), 기타(도/각)
    /// </summary>
    public SHOTDATA convert_dg(SHOTDATA dg, int mode, int distunit) {
        // Ball speed and carry are always converted to mph and yards, whatever distunit is. Only
        // total, dist-to-hole and offline depend on it. Putting with distunit 1 uses feet for all
        // three, and other modes use yards for all three.
        SHOTDATA res = dg;

        // bs
        res.bs = IVUtil.ConvertMsToMph(dg.bs, IVGameSetting.GameSettingEnum.Mph);
        // cr
        res.cr = IVUtil.ConvertMeterToYardOrFeet(dg.cr, IVGameSetting.GameSettingEnum.yd);
        if(distunit == 1) {
            // td
            // dh
            // ol
            if(mode == 2) {
                res.td = IVUtil.ConvertMeterToYardOrFeet(dg.td, IVGameSetting.GameSettingEnum.ft);
                res.dh = IVUtil.ConvertMeterToYardOrFeet(dg.dh, IVGameSetting.GameSettingEnum.ft);
                res.ol = IVUtil.ConvertMeterToYardOrFeet(dg.ol, IVGameSetting.GameSettingEnum.ft);
            }
            else {
                res.td = IVUtil.ConvertMeterToYardOrFeet(dg.td, IVGameSetting.GameSettingEnum.yd);
                res.dh = IVUtil.ConvertMeterToYardOrFeet(dg.dh, IVGameSetting.GameSettingEnum.yd);
                res.ol = IVUtil.ConvertMeterToYardOrFeet(dg.ol, IVGameSetting.GameSettingEnum.yd);
            }
        }
        // distunit == 0 or 2
        else {
            // td
            // dh
            // ol            
            res.td = IVUtil.ConvertMeterToYardOrFeet(dg.td, IVGameSetting.GameSettingEnum.yd);
            res.dh = IVUtil.ConvertMeterToYardOrFeet(dg.dh, IVGameSetting.GameSettingEnum.yd);
            res.ol = IVUtil.ConvertMeterToYardOrFeet(dg.ol, IVGameSetting.GameSettingEnum.yd);
        }
        // Launch angle, spin, direction and club fields pass through unchanged from the copy.
        return res;
    }


    /// <summary>
    /// ptype selects the output: 0 writes the date/place line and the column titles, 1 writes one
    /// shot row, and 2 writes a group's average row. Every field ends with a comma, and each row
    /// ends with a newline appended to _sb.
    /// </summary>
    public void print_log(string fdate, int mode, int distunit, int speedunit, int ptype, int cnt, SHOTLOG dg) {

        // 단위로 변환
        float bsms = dg.sd.bs;
        // The original m/s ball speed is kept aside first, so the speed unit depends only on
        // speedunit, even though convert_dg always converts ball speed. With distunit 0 no
        // distance is converted and metres are written.
        if(distunit != 0) {
            dg.sd = convert_dg(dg.sd, mode, distunit);
        }
        dg.sd.bs = speedunit == 0 ? bsms : IVUtil.ConvertMsToMph(bsms, IVGameSetting.GameSettingEnum.Mph);

        // dist to hole or offline : 별도 컬럼에 넣지않고 여기서 한방에
        float wfi = mode==0 ? dg.sd.ol : dg.sd.dh;
        // Driving rows show offline in this column and the other modes show dist to hole, so wfi
        // and wname must be chosen together.
        string wname = mode==0 ? "Offline" : "Dist to Hole";


        // 클럽명 (type 1 만)
        string cname = dg.club == 0 ? "i4" : dg.club == 1 ? "i5" : dg.club == 2 ? "i6" : dg.club == 3 ? "i7" : dg.club == 4 ? "i8" :
                       dg.club == 5 ? "i9" : dg.club == 6 ? "pw" : dg.club == 7 ? "aw" : dg.club == 8 ? "sw" : dg.club == 9 ? "w3" : 
                       dg.club == 10 ? "w5" : dg.club == 11 ? "w7" : dg.club == 12 ? "dr" : dg.club == 13 ? "pt" : "as" ;

        // Dist to Hole or Target Dist
        string tunit = string.Empty;
        // Matches the units convert_dg produces: metres for 0, feet only for putting under
        // distunit 1, and yards otherwise.
        if(distunit == 0)
            tunit = "(m),";
        else if(distunit == 1) {
            if(mode == 2)
                tunit = "(ft),";
            else
                tunit = "(yd),";
        }
        else if(distunit == 2)
            tunit = "(yd),";

        // Speed : Ball speed, Green speed
        // Dist : Carry, total, Target, Offline, Club Path
        // 기본 : 날짜/시간/장소/타이틀
        if(ptype == 0) 
        {
            // Date
            _sb.Append("Dates," + fdate + ",");
            // PlaceName
            if(mode == 0) _sb.Append("Place,Driving Range\n\n");
            else if(mode == 1) _sb.Append("Place,Near Pin\n\n");
            else _sb.Append("Place,Putting\n\n"); 

            // Club or target 
            if(mode == 0) {
                // The first column is the club for driving and the target distance for the other
                // modes; the data rows below fill it the same way.
                _sb.Append("Club,"); 
            }
            else {
                _sb.Append("Target Distance" + tunit);
            }

            // driving, nearpin
            if(mode <= 1) {
                // Column order here must match the append order in the ptype 1/2 branch below, or
                // values would sit under the wrong titles.
                _sb.Append("Index,");
                _sb.Append("Ball Speed");
                if(speedunit == 0) _sb.Append("(m/s),");
                else _sb.Append("(mph),");
                _sb.Append("Launch Angle,");
                _sb.Append("Launch Dir,");
                _sb.Append("Spin Rate,");
                _sb.Append("Spin Axis,");
                _sb.Append("Back Spin,");
                _sb.Append("Side Spin,");
                _sb.Append("Carry" + tunit);
                _sb.Append("Total" + tunit);
                _sb.Append(wname + tunit);
                _sb.Append("Club Path,");
                _sb.Append("Face Angle,");
                _sb.Append("Attack Angle,");
                _sb.Append("Dynamic Loft,");
            }
            // putting
            else {
                // Putting rows have only six columns: target, index, green speed, ball speed,
                // launch direction, total and dist to hole after the first.
                _sb.Append("Index,");
                _sb.Append("Green Speed,");
                _sb.Append("Ball speed");                
                if(speedunit == 0) _sb.Append("(m/s),");
                else _sb.Append("(mph),");
                _sb.Append("Launch Dir,");
                _sb.Append("Total" + tunit);
                _sb.Append("Dist to Hole" + tunit);
            }
            _sb.Append("\n");
            // A header call writes no data row; sort_and_report passes an empty SHOTLOG for it.
            return;
        }

        // mode 0 : driving
        if(mode == 0) {
            // cname maps club indices 0..13 to short codes, e.g. club 3 gives "i7" and 12 gives
            // "dr"; any other index gives "as". Average rows leave this column blank.
            if(ptype == 1)
                _sb.Append(cname + ",");        // driving
            else 
                _sb.Append(",");                 // average
        }
        // mode 1,2 : nearpin, putting
        else {
            // The target distance is truncated to a whole number for display.
            if(ptype == 1)
                _sb.Append((int)dg.tdst + ",");
            else
                _sb.Append(",");
        }

        // index      
        if(ptype == 2)
            _sb.Append("Average,");        
        else 
            _sb.Append(cnt + ",");        

        // mode 0 : driving, 1: nearpin
        if(mode <= 1) {            
            // Any value at or below -9990 is treated as missing and written as "-".
            if(dg.sd.bs <= -9990) _sb.Append("-,");
            else _sb.Append(dg.sd.bs.ToString("N1") + ",");
            if(dg.sd.la <= -9990) _sb.Append("-,");
            else _sb.Append(dg.sd.la.ToString("N1") + ",");
            // Launch direction, club path and face angle print their magnitude with L when
            // negative and R otherwise, e.g. -1.234 becomes "1.23L".
            if(dg.sd.ld <= -9990) _sb.Append("-,");
            else _sb.Append(Mathf.Abs(dg.sd.ld).ToString("N2") + (dg.sd.ld < 0 ? 'L' : 'R') + ",");
            if(dg.sd.sr <= -9990) _sb.Append("-,");
            else _sb.Append((int)dg.sd.sr + ",");
            // Spin axis and side spin use the opposite letters: a negative value is written with
            // R.
            if(dg.sd.sa <= -9990) _sb.Append("-,");
            else _sb.Append(Mathf.Abs(dg.sd.sa).ToString("N1") + (dg.sd.sa < 0 ? 'R' : 'L') + ",");
            if(dg.sd.sb <= -9990) _sb.Append("-,");
            else _sb.Append((int)dg.sd.sb + ",");
            if(dg.sd.ss <= -9990) _sb.Append("-,");
            else _sb.Append(((int)Mathf.Abs(dg.sd.ss)).ToString() + (dg.sd.ss < 0 ? 'R' : 'L') + ",");
            if(dg.sd.cr <= -9990) _sb.Append("-,"); 
            else _sb.Append(dg.sd.cr.ToString("N1") + ",");
            if(dg.sd.td <= -9990) _sb.Append("-,");
            else _sb.Append(dg.sd.td.ToString("N1") + ",");
            // Only driving rows add an L/R side letter to offline; dist to hole is written as a
            // plain magnitude.
            if(wfi <= -9990) _sb.Append("-,");
            else _sb.Append(Mathf.Abs(wfi).ToString("N1") + (mode == 0 ? (wfi < 0 ? "L" : "R") : "") + ",");
            if(dg.sd.cp <= -9990) _sb.Append("-,");
            else _sb.Append(Mathf.Abs(dg.sd.cp).ToString("N1") + (dg.sd.cp < 0 ? 'L' : 'R') + ",");
            if(dg.sd.fa <= -9990) _sb.Append("-,");
            else _sb.Append(Mathf.Abs(dg.sd.fa).ToString("N1") + (dg.sd.fa < 0 ? 'L' : 'R') + ",");
            if(dg.sd.aa <= -9990) _sb.Append("-,");
            else _sb.Append(dg.sd.aa.ToString("N1") + ",");
            if(dg.sd.dl <= -9990) _sb.Append("-,");
            else _sb.Append(dg.sd.dl.ToString("N1") + ",");
        }
        // mode 2 : putting
        else {
            // Green speed is written from the row itself with no missing-value check.
            _sb.Append(dg.gspd.ToString("N1") + ",");            
            if(dg.sd.bs <= -9990) _sb.Append("-,");
            else _sb.Append(dg.sd.bs.ToString("N1") + ",");
            if(dg.sd.ld <= -9990) _sb.Append("-,");
            else _sb.Append(Mathf.Abs(dg.sd.ld).ToString("N2") + (dg.sd.ld < 0 ? 'L' : 'R') + ",");
            if(dg.sd.td <= -9990) _sb.Append("-,");
            else _sb.Append(dg.sd.td.ToString("N1") + ",");
            if(wfi <= -9990) _sb.Append("-,");
            else _sb.Append(Mathf.Abs(wfi).ToString("N1") + ",");
        }
            
        _sb.Append("\n");        
    }


    /// <summary>
    /// 들어온 SHOTLOGdp 대해 정렬하고 모드에 맞게 리포트한다
    /// </summary>
    public int sort_and_report(string fname, string fdate, int mode, int distunit, int speedunit, int num, SHOTLOG[] dg, Action<string> callback = null) {
        
        // Orders the shot indices into groups, writes the header, then writes each shot row.
        // Whenever the next sorted shot has a different group key, or the list ends, it writes
        // that group's average row and starts a new accumulator. The whole _sb text goes to fname,
        // followed by the loaded session if any. Returns 1 once the file is written.
        int i,j,k,l ;
        // Sized to the shot count, since each shot is placed at most once while sorting.
        int[] sortIdx = new int[num];
        SHOTADD skot;
        // Left empty: it is only the dummy row for the header call until the first average
        // replaces it.
        SHOTLOG aver = new SHOTLOG();

        // string
        _sb.Clear();

        // void init
        skot = reset_dg();

        // 평균치 카운트
        l = 0;
        
        // Driving (mode->0)
        if(mode == 0) {
            

            // Club순 정렬 index
            k = 0;            
            // Bucket pass over club indices 0..21 in ascending order, taking shots in their
            // original order within a club, e.g. clubs [3,0,3] give sortIdx [1,0,2].
            for(i=0;i<22;++i) {  // club * range count              
                for(j=0;j<num;++j) {
                    // cub index가 있으면
                    if(dg[j].club == i) {
                        sortIdx[k] = j;
                        k += 1;                        
                    }
                }
            }

            // Output Log
            // 파일명, 날짜, 모드(장소)

            // CSV Unit : log.sd.kind는 metter
            // Carry는 cvmtu - Yard, Feet
            // Total은 cvmtu - Yard, Feet
            // Older 오틀 cvmtu - Yrad, Feed

            // Output Descrition Info
            print_log(fdate, mode, distunit,speedunit, 0, 0, aver);

            // Output Log
            for(i=0;i<num;++i) {
                // Data out
                print_log(fdate, mode, distunit,speedunit, 1, l, dg[sortIdx[i]]);

                // count for avr
                skot = add_dg(dg[sortIdx[i]], skot);
                // l counts shots in the current group; it is also the index printed on the next
                // row, so each group is numbered from 0.
                l += 1;

                // mode의 변경 시점 체크
                if((i == num-1) || (i != num-1  &&  dg[sortIdx[i]].club != dg[sortIdx[i+1]].club )) {
                    // A group ends when the next sorted shot has another club; with [1,0,2] above
                    // this fires after position 0 and after position 2, giving one average row per
                    // club.
                    aver = avg_dg(distunit, speedunit, l, skot);                                           
                    
                    

                    print_log(fdate, mode, distunit,speedunit, 2, 0, aver);

                    // Clearing both the sums and the count here keeps one group's shots out of the
                    // next group's average.
                    skot = reset_dg();
                    l = 0;
                }
            }
        }
        // Nearpin (mode->1)
        else if(mode == 1) {
            // target dist sordted by idx
            k = 0;
            // Near-pin targets are grouped only at 10, 15, ..., 200. tdst is stored as a whole
            // number, so a target such as 37 matches no step and is appended after the grid
            // targets, grouped by its value.
            for(i=10;i<=200;i += 5) {  // club * range count
                for(j=0;j<num;++j) {
                    // cub index가 있으면
                    if(dg[j].tdst == i) {
                        sortIdx[k] = j;
                        k += 1;
                    }
                }  
            }

            // Shots whose target matched no grid step are appended in ascending target order, so
            // every shot ends up in sortIdx.
            k = append_rest(dg, sortIdx, k, num);

            // Output Descrition Info
            print_log(fdate, mode,distunit,speedunit, 0, 0, aver);

            // Output Log
            for(i=0;i<num;++i) {
                // Data out
                print_log(fdate, mode, distunit,speedunit, 1, l, dg[sortIdx[i]]);

                // count for avr
                skot = add_dg(dg[sortIdx[i]], skot);
                l += 1;
                
                // mode의 변경 시점 체크
                if((i == num-1) || (i != num-1 && dg[sortIdx[i]].tdst != dg[sortIdx[i+1]].tdst)) {
                    // Groups break on each change of target distance, so each target value gets
                    // its own average row.
                    aver = avg_dg(distunit, speedunit, l, skot);                                           
                    print_log(fdate, mode, distunit,speedunit, 2, 0, aver);

                    //init
                    skot = reset_dg();       
                    l = 0;
                }
            }
        }
        // Putting (mode->2)
        else {
            // target dist sordted by idx
            k = 0;


            // distunit -> 0 ( m)인경우 2~15
            if(distunit == 0) {
                // Putting targets in metres are grouped at every whole value 2..15, and in other
                // units at 10, 15, ..., 50. Values outside these steps are appended afterward.
                for(i=2;i<=15;++i) {
                    // A shot is placed here only when its stored whole-number target equals a step
                    // exactly.
                    for(j=0;j<num;++j) {
                        // cub index가 있으면
                        if(dg[j].tdst == i) {
                            sortIdx[k] = j;
                            k += 1;
                        }
                    }  
                }
            }
            else {
                // Feet and yards use the coarser 10..50 grid in steps of 5.
                for(i=10;i<=50;i+=5) {
                    for(j=0;j<num;++j) {
                        // cub index가 있으면
                        if(dg[j].tdst == i) {
                            sortIdx[k] = j;
                            k += 1;
                        }
                    }  
                }

            }
            
            // For example a putt target of 12 ft matches no 5-step and lands after the grid
            // targets.
            k = append_rest(dg, sortIdx, k, num);

            // Output Descrition Info 
            print_log(fdate, mode,distunit,speedunit, 0, 0, aver);

            // Output Log
            for(i=0;i<num;++i) {
                // Data out
                print_log(fdate, mode, distunit,speedunit, 1, l, dg[sortIdx[i]]);

                // count for avr
                skot = add_dg(dg[sortIdx[i]], skot);
                l += 1;

                // mode의 변경 시점 체크
                if((i == num-1) || (i != num-1  && dg[sortIdx[i]].tdst != dg[sortIdx[i+1]].tdst)) {
                    aver = avg_dg(distunit, speedunit, l, skot);                                           
                    print_log(fdate, mode, distunit,speedunit, 2, 0, aver);

                    //init
                    skot = reset_dg();
                    l = 0;
                }
            }
        }

        // Loaded Session이 있으면 로드된 파일Session 내용 뒤에 넣기
        if(_isLoaded)
        {
            // The two newlines leave a blank gap between the new report and the earlier session
            // text.
            _sb.Append("\n\n");
            _sb.Append(_loadedData);
        }

        //output
        File.WriteAllText(fname, _sb.ToString());
        // WriteAllText replaces any existing file at fname; the callback fires only after the
        // write has returned.
        if(callback != null) callback("Saved Session.\n\n" + fname);

        return 1;
    }


    //--------------------------------------------------------------------
    private int append_rest(SHOTLOG[] dg, int[] sortIdx, int k, int num)
    {
        // Marks the shots already placed by the grid passes; the tail from position k is then
        // built as an insertion sort.
        bool[] used = new bool[num];
        for(int m = 0; m < k; ++m) used[sortIdx[m]] = true;
        int s = k;
        for(int j = 0; j < num; ++j) {
            if(used[j]) continue;
            int p = k;
            // Shifts larger targets right until the slot fits; the strict > keeps equal targets in
            // original order. For example, with two placed shots and unplaced targets 37 then 12,
            // the tail becomes [12, 37].
            while(p > s && dg[sortIdx[p-1]].tdst > dg[j].tdst) { sortIdx[p] = sortIdx[p-1]; --p; }
            sortIdx[p] = j;
            k += 1;
        }
        // Each unplaced shot adds one slot, so a grid pass that placed every matching shot once
        // leaves k equal to num.
        return k;
    }

    private SHOTDATA gen_shot_data()
    {
        SHOTDATA data;

        // Snapshots the current game data values into one record; reading it at Shot_Done, the
        // last update step, gives the finished shot's values.
        data.bs = IVUtil.GetGameData(IVGameData.GameDataEnum.Ball_speed);
        data.la = IVUtil.GetGameData(IVGameData.GameDataEnum.Launch_angle);
        data.ld = IVUtil.GetGameData(IVGameData.GameDataEnum.Launch_direction);
        data.sr = IVUtil.GetGameData(IVGameData.GameDataEnum.Spin_rate);
        data.sa = IVUtil.GetGameData(IVGameData.GameDataEnum.Spin_axis);
        data.sb = IVUtil.GetGameData(IVGameData.GameDataEnum.Back_spin);
        data.ss = IVUtil.GetGameData(IVGameData.GameDataEnum.Side_spin);
        data.cr = IVUtil.GetGameData(IVGameData.GameDataEnum.Carry);
        data.td = IVUtil.GetGameData(IVGameData.GameDataEnum.Distance);
        data.cp = IVUtil.GetGameData(IVGameData.GameDataEnum.Club_path);
        data.fa = IVUtil.GetGameData(IVGameData.GameDataEnum.Face_angle);
        data.aa = IVUtil.GetGameData(IVGameData.GameDataEnum.Attack_angle);
        data.dl = IVUtil.GetGameData(IVGameData.GameDataEnum.Dynamic_loft);
        // Offline comes from the side error value.
        data.ol = IVUtil.GetGameData(IVGameData.GameDataEnum.SideError);
        // Dist to hole is always read from the general value, even in putting, while the target
        // distance for putting uses the putting-only one.
        data.dh = IVUtil.GetGameData(IVGameData.GameDataEnum.Distance_To_Hole);

        return data;
    }

    public SHOTLOG gen_shot_log(int club, int index, int mode) {
        SHOTLOG data;

        data.index = index;
        data.club = club;
        // Unlike add_shot_log, this uses a fixed green speed and a random target.
        data.gspd = 2.7f;
        data.sd = gen_shot_data();
        if(mode == 2) {
            // Unity's integer Random.Range excludes the maximum, giving targets 2..12 for putting
            // and 30..129 otherwise.
            data.tdst = UnityEngine.Random.Range(2,13);
        }
        else {
            data.tdst = UnityEngine.Random.Range(30,130);
        }

        return data;
    }

    public SHOTLOG add_shot_log(int club, int index, int mode, int tdst) {
        SHOTLOG data;

        data.index = index;
        data.club = club;
        // Takes the green speed current at logging time, so shots in one session may differ after
        // a settings change.
        data.gspd = _greenSpeed;
        data.sd = gen_shot_data();
        // The caller supplies an already converted whole-number target.
        data.tdst = tdst;  

        return data;
    }

    
    //--------------------------------------------------------------------
    // SaveSession
    // 1. 파일명 : 그대로 -4로(확장자때문에) 처리한다
    // 2. sort_and_report(fname, mode, nrshotcnt, resultdata, null)
    //--------------------------------------------------------------------
    public void SaveSession(string fileName, Action<string> callback = null)
    {
        // With no shots logged, no dialog opens and nothing is written.
        int cnt = _logs.Count;

        if(cnt == 0)
        {
            return;
        } 

        // 파일명
        _fileName = fileName;
        // Drops the last four characters, such as a ".csv" ending, so the dialog adds its own
        // extension; Substring throws if the name is shorter than four characters.
        _fileName = fileName.Substring(0, _fileName.Length - 4);

        // 윈도처럼 저장창을 띄운다
        string path = StandaloneFileBrowser.SaveFilePanel("Save File", _path, _fileName, "csv");

        // Get current date, export filter에 입력됨.
        string exdate;
        // This date string fills the Dates field of the report header.
        exdate = System.DateTime.Now.ToString("yyyyMMdd");

        // 공란
        if (path != null && path != String.Empty)
        {
            // 정렬된 결과가 들어온다.
            sort_and_report(path, exdate, _mode, _distunit, _speedunit, cnt, _logs.ToArray(), callback);
        }
    }

    //--------------------------------------------------------------------
    // LoadSession
    //--------------------------------------------------------------------
    public void LoadSession(string mode, Action<string> callback = null)
    {
        // Step 0. 디렉터리는 저장된 곳, 파일명 csv
        _path = GetWindowDirectory();

        // 윈도처럼 열기창을 띄운다
        var paths = StandaloneFileBrowser.OpenFilePanel("Open File", _path, "csv", false);
        if (paths.Length == 0 || !File.Exists(paths[0])) 
            return;

        // 파일읽음 : 벨리데이션 체크
        _loadedData = File.ReadAllText(paths[0]);
        // Validation reads only the first line. A file saved by sort_and_report in the same mode
        // passes, since its first line holds "Place," plus the place name.
        if(FileValidation() == false || _loadedData.Length == 0) {
            if(callback != null) callback("Fail to Loaded Session.\nThe File is Invalid.\n" + paths[0]);
            _isLoaded = false;
            return;           
        }

        // The loaded text is kept whole and appended verbatim on every later save.
        if(callback != null) callback("Loaded Session.\n\n" + paths[0]);
        // _loadedData has already been replaced even when validation fails, but it is only
        // appended once this flag is set. A failed load clears the flag, so the failed file's
        // text is not appended.
        _isLoaded = true;
    }

    //---------------
    // Path
    //---------------
    private string GetWindowDirectory()
    {
        DirectoryInfo dicpath;

        // On Windows, Unity's persistent data path sits four folders below the user's home folder
        // (AppData, LocalLow, company, product), so four Parent steps reach that home folder.
        dicpath = new DirectoryInfo(Application.persistentDataPath);
        // Pass LocalLow
        for(int i = 0; i < 4; i ++)
            dicpath = dicpath.Parent;
        // Add Downloads\\DorvoRix 
        string spath = Path.Combine(dicpath.FullName, "Downloads\\DorvoRix");
        // The Downloads subfolder is created if missing, so the dialogs can open in it.
        dicpath = new DirectoryInfo(spath);
        // Folder Create
        if(dicpath.Exists == false) dicpath.Create();

        return spath;
    }
    /// <summary>
    /// Returns true only when the first line of _loadedData is non-empty and contains the place
    /// name written for the current _mode.
    /// </summary>
    private bool FileValidation()
    {
        // 로드된 데이터의 1행만 투입
        string dummy = _loadedData.Split('\n')[0]; 

        // 공백이면 에러
        if(dummy == string.Empty) return false;

        // 장소체크
        if(_mode == 0) {
            // Contains is case-sensitive and can match anywhere on the line, not just in the Place
            // field.
            if(dummy.Contains("Driving Range")) return true;
            else return false;
        }
        else if(_mode == 1) {
            if(dummy.Contains("Near Pin")) return true;
            else return false;
        }
        else /* mode == 2*/ {
            if(dummy.Contains("Putting")) return true;
            else return false;
        }
    }
}
