/*
 * Keeps a static table of clubs with their target carry distances and two selector codes, and
 * tracks the currently chosen club. Assigning currentClub invokes _clubDataDelegate, which by
 * default looks the club up in the table and sends its selector and number pair as Mqtt_Club game
 * data. UpdateAutoChangeClub maps a yardage onto that table and assigns currentClub, so it also
 * sends the message. GetClub_Sel_Num picks the real or virtual selector from the current club or
 * putt mode read through IVUtil.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class IVClubData
{
    public enum ClubType
    {
        iron4 = 0,
        iron5 = 1,
        iron6 = 2,
        iron7 = 3,
        iron8 = 4,
        iron9 = 5,
        P_Wedge = 6,
        A_Wedge = 7,
        S_Wedge = 8,
        wood3 = 9,
        wood5 = 10,
        wood7 = 11,
        driver = 12,
        putter = 13,
        aiming__stick = 14,
        util = 15,
    }

    public struct ClubInfo
    {
        public ClubType clubType;
        public float targetDistance;
        private int realSel;
        private int virtualSel;
        private int num;
        
        public ClubInfo(ClubType clubType, float targetDistance, int realSel, int virtualSel, int num)
        {
            this.clubType = clubType;
            this.targetDistance = targetDistance;
            this.realSel = realSel;
            this.virtualSel = virtualSel;
            this.num = num;
        }

        public String ToString()
        {
            return clubType.ToString();
        }

        public bool Exists(ClubType clubType)
        {
            return this.clubType == clubType;
        }

        /// <summary>
        /// Matches when the first item equals either selector and the second item equals num. For
        /// example, (6, 7) and (0, 7) both match iron7.
        /// </summary>
        public bool Exists((int, int) sel_num)
        {
            return (realSel == sel_num.Item1 || virtualSel == sel_num.Item1) && num == sel_num.Item2;
        }

        /// <summary>
        /// The putter follows puttMode and every other club follows clubMode: 0 selects virtualSel
        /// and 1 selects realSel. Any other mode value returns (0, 0). For example, a driver in
        /// club mode 1 gives (4, 2).
        /// </summary>
        public (int, int) GetClub_Sel_Num()
        {
            int clubMode = IVUtil.GetClubMode();
            int puttMode = IVUtil.GetPuttMode();
            (int, int) sel_num = default((int, int));
            if (clubType == ClubType.putter)
            {
                if (puttMode == 0)
                {
                    sel_num = (virtualSel, num);
                }
                if (puttMode == 1)
                {
                    sel_num = (realSel, num);
                }
            }
            else
            {
                if (clubMode == 0)
                {
                    sel_num = (virtualSel, num);
                }
                if (clubMode == 1)
                {
                    sel_num = (realSel, num);
                }
            }
            return sel_num;
        }

        public ClubType GetClubType()
        {
            return clubType;
        }

        public bool TargetClub(float distance)
        {
            // The table is ordered from the longest distance down, so the first entry that passes
            // this test is the longest club whose target does not exceed the distance.
            return distance >= targetDistance;
        }
    }

    public delegate void ClubDataDelegate(ClubType key);

    private static ClubType _currentClub;
    public static ClubType currentClub
    {
        get { return _currentClub; }
        set
        {
            _currentClub = value;
            _clubDataDelegate(value);
        }
    }

    /// <summary>
    /// Indices 0, 1 and 12 are read directly by UpdateAutoChangeClub, as the driver, wood3 and
    /// S_Wedge entries, so reordering the list changes the clamping.
    /// </summary>
    public static List<ClubInfo> _clubInfoList = new List<ClubInfo>
    {
        new ClubInfo(ClubType.driver, 200f, 4, 2, 2),
        new ClubInfo(ClubType.wood3, 190f, 5, 1, 3),
        new ClubInfo(ClubType.wood5, 180f, 5, 1, 5),
        new ClubInfo(ClubType.wood7, 170f, 5, 1, 7),
        new ClubInfo(ClubType.iron4, 160f, 6, 0, 4),
        new ClubInfo(ClubType.iron5, 150f, 6, 0, 5),
        new ClubInfo(ClubType.iron6, 140f, 6, 0, 6),
        new ClubInfo(ClubType.iron7, 130f, 6, 0, 7),
        new ClubInfo(ClubType.iron8, 120f, 6, 0, 8),
        new ClubInfo(ClubType.iron9, 110f, 6, 0, 9),
        new ClubInfo(ClubType.P_Wedge, 100f, 6, 0, 10),
        new ClubInfo(ClubType.A_Wedge, 90f, 6, 0, 11),
        new ClubInfo(ClubType.S_Wedge, 80f, 6, 0, 12),
        new ClubInfo(ClubType.putter, 20f, 7, 3, 1),
    };

    public static ClubDataDelegate _clubDataDelegate = UpdateClubEvent;

    public static void UpdateClubEvent(ClubType key)
    {
        // For club types not in the list, such as util, Find returns a default ClubInfo whose
        // selector fields are all zero.
        var (sel, num) = _clubInfoList.Find(x => x.Exists(key)).GetClub_Sel_Num();
        IVGameData._gameDataDelegate(IVGameData.GameDataEnum.Mqtt_Club, (sel, num));
    }

    public static ClubType UpdateAutoChangeClub(float yardage, List<ClubInfo> clubInfos = null)
    {
        if (clubInfos == null)
            clubInfos = _clubInfoList;

        // A yardage above the driver's 200 is replaced by wood3's 190, and one below S_Wedge's 80
        // is raised to 80. Values in between have 5 added; in float arithmetic, multiplying by 10
        // undoes dividing by 10, so 147 becomes 152.
        if (yardage > clubInfos[0].targetDistance)
        {
            yardage = clubInfos[1].targetDistance;
        }
        else if (yardage < clubInfos[12].targetDistance)
        {
            yardage = clubInfos[12].targetDistance;
        }
        else
        {
            yardage = ((yardage + 5) / 10) * 10;
        }

        ClubInfo club;
        // Continuing the example, 152 skips every club from the driver down to iron4 at 160 and
        // selects iron5 at 150. With the default list the clamped value is at least 80, so S_Wedge
        // always matches.
        if (clubInfos.Exists(x => x.TargetClub(yardage)))
        {
            club = clubInfos.Find(x => x.TargetClub(yardage));
        }
        else
        {
            club = clubInfos.Find(x => x.Exists(ClubType.S_Wedge));
        }
        currentClub = club.GetClubType();
        return club.GetClubType();
    }
}
