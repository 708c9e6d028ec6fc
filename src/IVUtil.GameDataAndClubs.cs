/*
 * Static lookups that turn setting keys, shot-data keys and club types into option labels, stored
 * values, unit suffixes and names. The two list builders leave the list null and return false for
 * keys they do not handle, so a caller can test the result before filling a picker. Shot values
 * arrive as boxed floats and are routed by key into IVGameData static fields, with a parallel
 * write-only field set and a delegate fallback; GetGameData reads back only the first set. The
 * club helpers map an enum value to a distance figure, a slot index or a display name, and the
 * short name is parsed from the full name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BestHTTP;
using LightBuzz.Jpeg;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public sealed partial class IVUtil
{
	/// <summary>
	/// Builds a new list of option labels for a fixed-choice setting. Most labels go through
	/// Localize; Surface_Type, Pin_location, Wind_power, Language and Concede_Distance__pt use
	/// literal text. Keys without a case leave list null and the method returns false.
	/// </summary>
	public static bool GetGameSettingStringDataList(IVGameSetting.GameSettingEnum key, out List<string> list)
	{
		// Starting from null is what lets the final return report whether any case matched.
		list = null;
		switch (key)
		{
			case IVGameSetting.GameSettingEnum.Club_mode__dr:
				list = new List<string>
				{
					Localize("GameSetting.Club.mode.Swing_stick"),
					Localize("GameSetting.Club.mode.Real.club")
				};
				break;
			case IVGameSetting.GameSettingEnum.Club_mode__pt:
				list = new List<string>
				{
					Localize("GameSetting.Club.mode.Swing_stick"),
					Localize("GameSetting.Club.mode.Real.putter")
				};
				break;
			case IVGameSetting.GameSettingEnum.Club_mode__np:
				list = new List<string>
				{
					Localize("GameSetting.Club.mode.Swing_stick"),
					Localize("GameSetting.Club.mode.Real.club")
				};
				break;
			// Both keys share one three-entry list, and each entry joins two localized labels with
			// a comma and a space.
			case IVGameSetting.GameSettingEnum.Club_mode__gm:
			case IVGameSetting.GameSettingEnum.Club_mode__mt:
				list = new List<string>
				{
					Localize("GameSetting.Club.mode.Swing.stick")
					+ ", "
					+ Localize("GameSetting.Club.mode.Real.putter"),
					Localize("GameSetting.Club.mode.Swing.stick")
					+ ", "
					+ Localize("GameSetting.Club.mode.Swing.stick"),
					Localize("GameSetting.Club.mode.Real.club")
					+ ", "
					+ Localize("GameSetting.Club.mode.Real.putter")
				};
				break;
			case IVGameSetting.GameSettingEnum.Surface_Type:
				list = new List<string> { "Soft", "Medium", "Hard" };
				break;
			case IVGameSetting.GameSettingEnum.Ball_trajectory:
				list = new List<string>
				{
					Localize("GameSetting.Ball_tracjectory.On"),
					Localize("GameSetting.Ball_tracjectory.Off")
				};
				break;
			case IVGameSetting.GameSettingEnum.Camera:
				list = new List<string>
				{
					Localize("GameSetting.Camera.Fixed"),
					Localize("GameSetting.Camera.Tracking")
				};
				break;
			case IVGameSetting.GameSettingEnum.Distance_Mode__np:
				list = new List<string>
				{
					Localize("GameSetting.Distance_Mode.Fixed"),
					Localize("GameSetting.Distance_Mode.Increase"),
					Localize("GameSetting.Distance_Mode.Random")
				};
				break;
			case IVGameSetting.GameSettingEnum.Distance_Mode__pt:
				list = new List<string>
				{
					Localize("GameSetting.Distance_Mode.Fixed"),
					Localize("GameSetting.Distance_Mode.Increase"),
					Localize("GameSetting.Distance_Mode.Random")
				};
				break;
			case IVGameSetting.GameSettingEnum.Pin_location:
				list = new List<string> { "Front", "Center", "Back", "Random" };
				break;
			case IVGameSetting.GameSettingEnum.Wind_power:
				list = new List<string> { "Light", "Weak", "Normal", "Strong" };
				break;
			// All four per-player level keys share one list. The tee and handed groups below work
			// the same way, and the key without a player suffix shares its group's list.
			case IVGameSetting.GameSettingEnum.Level__p1:
			case IVGameSetting.GameSettingEnum.Level__p2:
			case IVGameSetting.GameSettingEnum.Level__p3:
			case IVGameSetting.GameSettingEnum.Level__p4:
				list = new List<string>
				{
					Localize("GameSetting.Level.Rookie"),
					Localize("GameSetting.Level.Amateur"),
					Localize("GameSetting.Level.Pro")
				};
				break;
			case IVGameSetting.GameSettingEnum.Tee:
			case IVGameSetting.GameSettingEnum.Tee__p1:
			case IVGameSetting.GameSettingEnum.Tee__p2:
			case IVGameSetting.GameSettingEnum.Tee__p3:
			case IVGameSetting.GameSettingEnum.Tee__p4:
				list = new List<string>
				{
					Localize("GameSetting.Tee.Lady"),
					Localize("GameSetting.Tee.Front"),
					Localize("GameSetting.Tee.Back")
				};
				break;
			case IVGameSetting.GameSettingEnum.Handed:
			case IVGameSetting.GameSettingEnum.Handed__p1:
			case IVGameSetting.GameSettingEnum.Handed__p2:
			case IVGameSetting.GameSettingEnum.Handed__p3:
			case IVGameSetting.GameSettingEnum.Handed__p4:
				list = new List<string>
				{
					Localize("GameSetting.Handed.Right"),
					Localize("GameSetting.Handed.Left")
				};
				break;
			// Each label is the hole count followed directly by the localized unit text, with no
			// space added between them.
			case IVGameSetting.GameSettingEnum.Number_of_holes:
				list = new List<string>
				{
					"3" + Localize("GameSetting.Number.of.holes.unit"),
					"9" + Localize("GameSetting.Number.of.holes.unit"),
					"18" + Localize("GameSetting.Number.of.holes.unit")
				};
				break;
			case IVGameSetting.GameSettingEnum.Floor:
				list = new List<string> { "1 " + Localize("GameSetting.Floor"), "2 " + Localize("GameSetting.Floor") };
				break;
			case IVGameSetting.GameSettingEnum.Distance_unit:
				list = new List<string>
				{
					Localize("PlayerSetting.Distance.Data0"),
					Localize("PlayerSetting.Distance.Data3"),
					Localize("PlayerSetting.Distance.Data2")
				};
				break;
			case IVGameSetting.GameSettingEnum.Speed_unit:
				// Only the first two entries of IVConfig.IV_SPEEDUNIT are used, so that array must
				// hold at least two or the indexing throws.
				list = new List<string> { IVConfig.IV_SPEEDUNIT[0], IVConfig.IV_SPEEDUNIT[1] };
				break;
			case IVGameSetting.GameSettingEnum.Sound_effect:
				list = new List<string> { Localize("GameSetting.On"), Localize("GameSetting.Off") };
				break;
			case IVGameSetting.GameSettingEnum.Background_sound:
				list = new List<string> { Localize("GameSetting.On"), Localize("GameSetting.Off") };
				break;
			case IVGameSetting.GameSettingEnum.Swingstick_drir:
				list = new List<string> { Localize("GameSetting.On"), Localize("GameSetting.Off") };
				break;
			case IVGameSetting.GameSettingEnum.Swingstick_pt:
				list = new List<string> { Localize("GameSetting.On"), Localize("GameSetting.Off") };
				break;
			case IVGameSetting.GameSettingEnum.Language:
				list = new List<string> { "English", "Korean", "Japanese", "Vietnamese" };
				break;
			case IVGameSetting.GameSettingEnum.Graphic_quality:
				list = new List<string> { Localize("GameSetting.Low"), Localize("GameSetting.High") };
				break;
			case IVGameSetting.GameSettingEnum.Concede_Distance__pt:
				list = new List<string> { "0ft (0.0m)", "2ft (0.6m)", "3ft (0.9m)", "4ft (1.2m)" };
				break;
			case IVGameSetting.GameSettingEnum.Display_Mode:
				list = new List<string>
				{
					Localize("GameSetting.Data.Title"),
					Localize("GameSetting.Ball.trajectory")
				};
				break;
			case IVGameSetting.GameSettingEnum.AspectRatio:
				// The lists are built once and cached in static fields. The check covers both
				// lists, so a half-built cache is rebuilt. The screen size is read only on that
				// first build, so later window size changes do not alter the labels.
				if (IVUtil.aspectRatioTexts == null || IVUtil.ratioX == null)
				{
					IVUtil.ratioX = new List<float>();
					IVUtil.aspectRatioTexts = new List<string>();
					// The screen ratio is capped at 1.7777778, so a wider screen still starts its
					// list from that value.
					float num = 1.7777778f;
					// Both sides are cast to float first; integer division would turn 1920 / 1080
					// into 1.
					float num2 = (float)Screen.width / (float)Screen.height;
					if (num2 > num)
					{
						num2 = num;
					}
					IVUtil.ratioX.Add(num2);
					// Seven more entries move from the starting ratio toward 1 in eighths. On a
					// 1920x1080 screen, i = 4 gives Lerp(1.7778, 1, 0.5) = 1.3889.
					for (int i = 1; i < 8; i++)
					{
						IVUtil.ratioX.Add(Mathf.Lerp(num2, 1f, (float)i / 8f));
					}
					for (int j = 0; j < 8; j++)
					{
						// N2 gives two decimals using the current culture's separators, so 1.3889
						// shows as "1.39 : 1".
						IVUtil.aspectRatioTexts.Add(IVUtil.ratioX[j].ToString("N2") + " : 1");
					}
					// At i = 7 the lerp gives about 1.0972 for a 1.7778 start, not 1. Only the
					// label is set to read 1 : 1; ratioX[7] keeps the lerped value.
					IVUtil.aspectRatioTexts[7] = "1 : 1";
				}
				// The cached list itself is returned, not a copy, so a caller that edits it
				// changes what every later call returns.
				list = IVUtil.aspectRatioTexts;
				break;
			case IVGameSetting.GameSettingEnum.BallType:
				list = new List<string>
				{
					Localize("GameSetting.BallType.Normal"),
					Localize("GameSetting.BallType.Distance"),
					Localize("GameSetting.BallType.Range")
				};
				break;
		}
		return list != null;
	}

	/// <summary>
	/// Builds the value list for a setting stepped with up/down controls. Green_speed and the
	/// putting distance lists depend on the current Distance_unit setting, so the result can differ
	/// between calls. Keys without a case return false with a null list.
	/// </summary>
	public static bool GetGameSettingUpdownDataList(IVGameSetting.GameSettingEnum key, out List<string> list)
	{
		list = null;
		switch (key)
		{
			case IVGameSetting.GameSettingEnum.Green_speed:
				// Unit index 0 selects the decimal set and any other unit selects whole numbers.
				// Both sets have six entries, so a stored position stays in range when the unit
				// switches.
				if ((int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_unit) == 0)
				{
					list = new List<string> { "2.4", "2.7", "3.0", "3.3", "3.6", "3.9" };
				}
				else
				{
					list = new List<string> { "8", "9", "10", "11", "12", "13" };
				}
				break;
			case IVGameSetting.GameSettingEnum.Club_mode__pt:
				list = new List<string>
				{
					Localize("GameSetting.Club.mode.Swing.stick"),
					Localize("GameSetting.Club.mode.Real.putter")
				};
				break;
			case IVGameSetting.GameSettingEnum.Distance_Min__pt:
			case IVGameSetting.GameSettingEnum.Distance_Max__pt:
			case IVGameSetting.GameSettingEnum.Distance_Fixed__pt:
				// This branch tests for unit index 1, not 0 as for green speed. Both lists have 14
				// entries; in the unit-1 list "50" repeats five times after "45", so positions 9
				// to 13 all read 50 in that unit.
				if ((int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_unit) == 1)
				{
					list = new List<string>
					{
						"5", "10", "15", "20", "25", "30", "35", "40", "45",
						"50", "50", "50", "50", "50"
					};
				}
				else
				{
					list = new List<string>
					{
						"2", "3", "4", "5", "6", "7", "8", "9", "10",
						"11", "12", "13", "14", "15"
					};
				}
				break;
			case IVGameSetting.GameSettingEnum.Distance_Min__np:
			case IVGameSetting.GameSettingEnum.Distance_Max__np:
			case IVGameSetting.GameSettingEnum.Distance_Fixed__np:
				// The same 20 entries, 10 to 200 in steps of 10, are used whatever the distance
				// unit.
				list = new List<string>
				{
					"10", "20", "30", "40", "50", "60", "70", "80", "90",
					"100", "110", "120", "130", "140", "150", "160", "170",
					"180", "190", "200"
				};
				break;
			// With a range top of 4 the list runs "0" to "4", five entries. A top below -1 gives
			// Enumerable.Range a negative count, which throws.
			case IVGameSetting.GameSettingEnum.Number_of_players__mt:
				// The setting holds the count itself, so entry i reads i, up to the top of its range.
				list = Enumerable.Range(0, IVUtil.GetGameSettingRange(key).Item2 + 1).Select(n => n.ToString()).ToList();
				break;
		}
		return list != null;
	}

	/// <summary>
	/// Stores one shot value in its IVGameData static field. The (float) cast unboxes the value, so
	/// it must be a boxed float; a boxed int or double throws InvalidCastException.
	/// </summary>
	public static void SetGameData(IVGameData.GameDataEnum key, object value)
	{
		switch (key)
		{
			case IVGameData.GameDataEnum.Ball_speed:
				IVGameData._ball_speed = (float)value;
				break;
			case IVGameData.GameDataEnum.Launch_angle:
				IVGameData._launch_angle = (float)value;
				break;
			case IVGameData.GameDataEnum.Launch_spin:
				IVGameData._launch_spin = (float)value;
				break;
			case IVGameData.GameDataEnum.Launch_direction:
				IVGameData._launch_direction = (float)value;
				break;
			case IVGameData.GameDataEnum.Skid:
				IVGameData._skid = (float)value;
				break;
			case IVGameData.GameDataEnum.Back_spin:
				IVGameData._back_spin = (float)value;
				break;
			case IVGameData.GameDataEnum.Side_spin:
				IVGameData._side_spin = (float)value;
				break;
			case IVGameData.GameDataEnum.Spin_rate:
				IVGameData._spin_rate = (float)value;
				break;
			case IVGameData.GameDataEnum.Spin_axis:
				IVGameData._spin_AXIS = (float)value;
				break;
			case IVGameData.GameDataEnum.Carry:
				IVGameData._carry = (float)value;
				break;
			case IVGameData.GameDataEnum.Run:
				IVGameData._run = (float)value;
				break;
			case IVGameData.GameDataEnum.Distance:
				IVGameData._distance = (float)value;
				break;
			case IVGameData.GameDataEnum.Distance_To_Hole:
				// Distance_To_Hole is kept in the _yardage field, and GetGameData reads it back
				// from that same field.
				IVGameData._yardage = (float)value;
				break;
			case IVGameData.GameDataEnum.Distance_To_Hole_PtOnly:
				IVGameData._yardage_pt = (float)value;
				break;
			case IVGameData.GameDataEnum.SideError:
				IVGameData._side_error = (float)value;
				break;
			case IVGameData.GameDataEnum.Club_speed:
				IVGameData._club_speed = (float)value;
				break;
			case IVGameData.GameDataEnum.Club_acceleration:
				IVGameData._club_acceleration = (float)value;
				break;
			case IVGameData.GameDataEnum.Club_path:
				IVGameData._club_path = (float)value;
				break;
			case IVGameData.GameDataEnum.Putter_paht:
				IVGameData._putter_path = (float)value;
				break;
			case IVGameData.GameDataEnum.Attack_angle:
				IVGameData._attack_angle = (float)value;
				break;
			case IVGameData.GameDataEnum.Face_angle:
				IVGameData._face_angle = (float)value;
				break;
			case IVGameData.GameDataEnum.Dynamic_loft:
				IVGameData._dynamic_loft = (float)value;
				break;
			case IVGameData.GameDataEnum.Lie_angle:
				IVGameData._lie_angle = (float)value;
				break;
			case IVGameData.GameDataEnum.Club_closure:
				IVGameData._club_closure = (float)value;
				break;
			case IVGameData.GameDataEnum.Duff_position:
				IVGameData._duff_position = (float)value;
				break;
			case IVGameData.GameDataEnum.Impact_angle:
				IVGameData._impact_angle = (float)value;
				break;
			case IVGameData.GameDataEnum.Lowest_position:
				IVGameData._lowest_position = (float)value;
				break;
			case IVGameData.GameDataEnum.Impact_horizontal:
				IVGameData._impact_horizontal = (float)value;
				break;
			case IVGameData.GameDataEnum.Impact_vertical:
				IVGameData._impact_vertical = (float)value;
				break;
			case IVGameData.GameDataEnum.Holecup_height:
				IVGameData._holecup_height = (float)value;
				break;
			case IVGameData.GameDataEnum.HoleCupMaker:
				// HoleCupMaker is stored in _holecup_marker, but GetGameData has no case for this
				// key and returns 0f for it.
				IVGameData._holecup_marker = (float)value;
				break;
			case IVGameData.GameDataEnum.HasCredit:
				IVGameData._has_credit = (float)value;
				break;
			default:
				// Keys without a case, such as Apex or Etc_vector, are passed to
				// IVGameData._gameDataDelegate with the original object, not converted to float.
				IVGameData._gameDataDelegate(key, value);
				break;
		}
	}

	/// <summary>
	/// Fills the parallel _write_only fields, which GetGameData never reads. It covers fewer keys
	/// than SetGameData: Distance_To_Hole_PtOnly, SideError, HoleCupMaker and every other unlisted
	/// key are dropped, with no delegate call. The same boxed-float rule applies.
	/// </summary>
	public static void SetGameDataWriteOnly(IVGameData.GameDataEnum key, object value)
	{
		switch (key)
		{
			case IVGameData.GameDataEnum.Ball_speed:
				IVGameData._ball_speed_write_only = (float)value;
				break;
			case IVGameData.GameDataEnum.Launch_angle:
				IVGameData._launch_angle_write_only = (float)value;
				break;
			case IVGameData.GameDataEnum.Launch_spin:
				IVGameData._launch_spin_write_only = (float)value;
				break;
			case IVGameData.GameDataEnum.Launch_direction:
				IVGameData._launch_direction_write_only = (float)value;
				break;
			case IVGameData.GameDataEnum.Skid:
				IVGameData._skid_write_only = (float)value;
				break;
			case IVGameData.GameDataEnum.Back_spin:
				IVGameData._back_spin_write_only = (float)value;
				break;
			case IVGameData.GameDataEnum.Side_spin:
				IVGameData._side_spin_write_only = (float)value;
				break;
			case IVGameData.GameDataEnum.Spin_rate:
				IVGameData._spin_rate_write_only = (float)value;
				break;
			case IVGameData.GameDataEnum.Spin_axis:
				IVGameData._spin_AXIS_write_only = (float)value;
				break;
			case IVGameData.GameDataEnum.Carry:
				IVGameData._carry_write_only = (float)value;
				break;
			case IVGameData.GameDataEnum.Run:
				IVGameData._run_write_only = (float)value;
				break;
			case IVGameData.GameDataEnum.Distance:
				IVGameData._distance_write_only = (float)value;
				break;
			case IVGameData.GameDataEnum.Distance_To_Hole:
				IVGameData._yardage_write_only = (float)value;
				break;
			case IVGameData.GameDataEnum.Club_speed:
				IVGameData._club_speed_write_only = (float)value;
				break;
			case IVGameData.GameDataEnum.Club_acceleration:
				IVGameData._club_acceleration_write_only = (float)value;
				break;
			case IVGameData.GameDataEnum.Club_path:
				IVGameData._club_path_write_only = (float)value;
				break;
			case IVGameData.GameDataEnum.Putter_paht:
				IVGameData._putter_path_write_only = (float)value;
				break;
			case IVGameData.GameDataEnum.Attack_angle:
				IVGameData._attack_angle_write_only = (float)value;
				break;
			case IVGameData.GameDataEnum.Face_angle:
				IVGameData._face_angle_write_only = (float)value;
				break;
			case IVGameData.GameDataEnum.Dynamic_loft:
				IVGameData._dynamic_loft_write_only = (float)value;
				break;
			case IVGameData.GameDataEnum.Lie_angle:
				IVGameData._lie_angle_write_only = (float)value;
				break;
			case IVGameData.GameDataEnum.Club_closure:
				IVGameData._club_closure_write_only = (float)value;
				break;
			case IVGameData.GameDataEnum.Duff_position:
				IVGameData._duff_position_write_only = (float)value;
				break;
			case IVGameData.GameDataEnum.Impact_angle:
				IVGameData._impact_angle_write_only = (float)value;
				break;
			case IVGameData.GameDataEnum.Lowest_position:
				IVGameData._lowest_position_write_only = (float)value;
				break;
			case IVGameData.GameDataEnum.Impact_horizontal:
				IVGameData._impact_horizontal_write_only = (float)value;
				break;
			case IVGameData.GameDataEnum.Impact_vertical:
				IVGameData._impact_vertical_write_only = (float)value;
				break;
			case IVGameData.GameDataEnum.Holecup_height:
				IVGameData._holecup_height_write_only = (float)value;
				break;
			case IVGameData.GameDataEnum.HasCredit:
				IVGameData._has_credit_write_only = (float)value;
				break;
		}
	}

	/// <summary>
	/// Turns each underscore in the enum identifier into a space, so Distance_To_Hole gives
	/// "Distance To Hole". A double underscore becomes two spaces.
	/// </summary>
	public static string GetGameDataName(IVGameData.GameDataEnum key)
	{
		return key.ToString().Replace('_', ' ');
	}

	/// <summary>
	/// Reads back the values written by SetGameData. Keys without a case, including those
	/// SetGameData hands to the delegate, return 0f, so a 0 result cannot tell a stored zero from
	/// an unsupported key.
	/// </summary>
	public static float GetGameData(IVGameData.GameDataEnum key)
	{
		switch (key)
		{
			case IVGameData.GameDataEnum.Ball_speed:
				return IVGameData._ball_speed;
			case IVGameData.GameDataEnum.Launch_angle:
				return IVGameData._launch_angle;
			case IVGameData.GameDataEnum.Launch_spin:
				return IVGameData._launch_spin;
			case IVGameData.GameDataEnum.Launch_direction:
				return IVGameData._launch_direction;
			case IVGameData.GameDataEnum.Skid:
				return IVGameData._skid;
			case IVGameData.GameDataEnum.Back_spin:
				return IVGameData._back_spin;
			case IVGameData.GameDataEnum.Side_spin:
				return IVGameData._side_spin;
			case IVGameData.GameDataEnum.Spin_rate:
				return IVGameData._spin_rate;
			case IVGameData.GameDataEnum.Spin_axis:
				return IVGameData._spin_AXIS;
			case IVGameData.GameDataEnum.Carry:
				return IVGameData._carry;
			case IVGameData.GameDataEnum.Run:
				return IVGameData._run;
			case IVGameData.GameDataEnum.Distance:
				return IVGameData._distance;
			case IVGameData.GameDataEnum.Distance_To_Hole:
				return IVGameData._yardage;
			case IVGameData.GameDataEnum.Distance_To_Hole_PtOnly:
				return IVGameData._yardage_pt;
			case IVGameData.GameDataEnum.SideError:
				return IVGameData._side_error;
			case IVGameData.GameDataEnum.Club_speed:
				return IVGameData._club_speed;
			case IVGameData.GameDataEnum.Club_acceleration:
				return IVGameData._club_acceleration;
			case IVGameData.GameDataEnum.Club_path:
				return IVGameData._club_path;
			case IVGameData.GameDataEnum.Putter_paht:
				return IVGameData._putter_path;
			case IVGameData.GameDataEnum.Attack_angle:
				return IVGameData._attack_angle;
			case IVGameData.GameDataEnum.Face_angle:
				return IVGameData._face_angle;
			case IVGameData.GameDataEnum.Dynamic_loft:
				return IVGameData._dynamic_loft;
			case IVGameData.GameDataEnum.Lie_angle:
				return IVGameData._lie_angle;
			case IVGameData.GameDataEnum.Club_closure:
				return IVGameData._club_closure;
			case IVGameData.GameDataEnum.Duff_position:
				return IVGameData._duff_position;
			case IVGameData.GameDataEnum.Impact_angle:
				return IVGameData._impact_angle;
			case IVGameData.GameDataEnum.Lowest_position:
				return IVGameData._lowest_position;
			case IVGameData.GameDataEnum.Impact_horizontal:
				return IVGameData._impact_horizontal;
			case IVGameData.GameDataEnum.Impact_vertical:
				return IVGameData._impact_vertical;
			case IVGameData.GameDataEnum.Holecup_height:
				return IVGameData._holecup_height;
			case IVGameData.GameDataEnum.HasCredit:
				return IVGameData._has_credit;
			default:
				return 0f;
		}
	}

	/// <summary>
	/// Picks the unit suffix for a shot value. Speeds follow Speed_unit, lengths follow
	/// Distance_unit and spins follow Spin_type. The two angle keys get a fixed " deg", whose
	/// leading space separates it from the number. Every other key returns an empty string, so its
	/// value is shown with no unit.
	/// </summary>
	public static string GetGameDataUnitName(IVGameData.GameDataEnum key)
	{
		switch (key)
		{
			case IVGameData.GameDataEnum.Ball_speed:
				return IVUtil.GetGameSettingUnitName(IVGameSetting.GameSettingEnum.Speed_unit);
			case IVGameData.GameDataEnum.Apex:
				return IVUtil.GetGameSettingUnitName(IVGameSetting.GameSettingEnum.Distance_unit);
			case IVGameData.GameDataEnum.Carry:
				return IVUtil.GetGameSettingUnitName(IVGameSetting.GameSettingEnum.Distance_unit);
			case IVGameData.GameDataEnum.Run:
				return IVUtil.GetGameSettingUnitName(IVGameSetting.GameSettingEnum.Distance_unit);
			case IVGameData.GameDataEnum.Distance:
				return IVUtil.GetGameSettingUnitName(IVGameSetting.GameSettingEnum.Distance_unit);
			case IVGameData.GameDataEnum.Etc_vector:
				return IVUtil.GetGameSettingUnitName(IVGameSetting.GameSettingEnum.Distance_unit);
			case IVGameData.GameDataEnum.Distance_To_Hole:
				return IVUtil.GetGameSettingUnitName(IVGameSetting.GameSettingEnum.Distance_unit);
			case IVGameData.GameDataEnum.SideError:
				return IVUtil.GetGameSettingUnitName(IVGameSetting.GameSettingEnum.Distance_unit);
			case IVGameData.GameDataEnum.Launch_angle:
				return " deg";
			case IVGameData.GameDataEnum.Launch_direction:
				return " deg";
			case IVGameData.GameDataEnum.Back_spin:
				return IVUtil.GetGameSettingUnitName(IVGameSetting.GameSettingEnum.Spin_type);
			case IVGameData.GameDataEnum.Side_spin:
				return IVUtil.GetGameSettingUnitName(IVGameSetting.GameSettingEnum.Spin_type);
			case IVGameData.GameDataEnum.Club_speed:
				return IVUtil.GetGameSettingUnitName(IVGameSetting.GameSettingEnum.Speed_unit);
			default:
				return "";
		}
	}

	/// <summary>
	/// Returns a fixed distance figure for each club: 200 for the driver, falling by 10 per club to
	/// 80 for S_Wedge, 10 for the putter, and 0 for any unlisted club such as iron4. The key must
	/// have a value, because reading Value on an empty nullable throws InvalidOperationException,
	/// so the null default cannot be used.
	/// </summary>
	public static int GetClubDistance(IVClubData.ClubType? key = null)
	{
		// This stays 0 when no branch matches.
		int result = 0;
		if (key.Value == IVClubData.ClubType.driver)
		{
			result = 200;
		}
		else if (key.Value == IVClubData.ClubType.wood3)
		{
			result = 190;
		}
		else if (key.Value == IVClubData.ClubType.wood5)
		{
			result = 180;
		}
		else if (key.Value == IVClubData.ClubType.wood7)
		{
			result = 170;
		}
		else if (key.Value == IVClubData.ClubType.util)
		{
			result = 160;
		}
		else if (key.Value == IVClubData.ClubType.iron5)
		{
			result = 150;
		}
		else if (key.Value == IVClubData.ClubType.iron6)
		{
			result = 140;
		}
		else if (key.Value == IVClubData.ClubType.iron7)
		{
			result = 130;
		}
		else if (key.Value == IVClubData.ClubType.iron8)
		{
			result = 120;
		}
		else if (key.Value == IVClubData.ClubType.iron9)
		{
			result = 110;
		}
		else if (key.Value == IVClubData.ClubType.P_Wedge)
		{
			result = 100;
		}
		else if (key.Value == IVClubData.ClubType.A_Wedge)
		{
			result = 90;
		}
		else if (key.Value == IVClubData.ClubType.S_Wedge)
		{
			result = 80;
		}
		else if (key.Value == IVClubData.ClubType.putter)
		{
			result = 10;
		}
		return result;
	}

	/// <summary>
	/// Returns a slot index from 0 for the driver to 13 for the putter, in the same club order as
	/// GetClubDistance. Unlisted clubs such as iron4 also get 0, the same as the driver. An empty
	/// key throws as it does in GetClubDistance.
	/// </summary>
	public static int GetClubNum(IVClubData.ClubType? key = null)
	{
		int result = 0;
		if (key.Value == IVClubData.ClubType.driver)
		{
			result = 0;
		}
		else if (key.Value == IVClubData.ClubType.wood3)
		{
			result = 1;
		}
		else if (key.Value == IVClubData.ClubType.wood5)
		{
			result = 2;
		}
		else if (key.Value == IVClubData.ClubType.wood7)
		{
			result = 3;
		}
		else if (key.Value == IVClubData.ClubType.util)
		{
			result = 4;
		}
		else if (key.Value == IVClubData.ClubType.iron5)
		{
			result = 5;
		}
		else if (key.Value == IVClubData.ClubType.iron6)
		{
			result = 6;
		}
		else if (key.Value == IVClubData.ClubType.iron7)
		{
			result = 7;
		}
		else if (key.Value == IVClubData.ClubType.iron8)
		{
			result = 8;
		}
		else if (key.Value == IVClubData.ClubType.iron9)
		{
			result = 9;
		}
		else if (key.Value == IVClubData.ClubType.P_Wedge)
		{
			result = 10;
		}
		else if (key.Value == IVClubData.ClubType.A_Wedge)
		{
			result = 11;
		}
		else if (key.Value == IVClubData.ClubType.S_Wedge)
		{
			result = 12;
		}
		else if (key.Value == IVClubData.ClubType.putter)
		{
			result = 13;
		}
		return result;
	}

	/// <summary>
	/// Uses hand-written display names. Null, and any club without a case such as util, give
	/// "Unnamed". Unlike GetClubFullName, this method does not fall back to the current club.
	/// </summary>
	public static string GetClubFullName_ver2(IVClubData.ClubType? key = null)
	{
		if (key.HasValue)
		{
			switch (key.GetValueOrDefault())
			{
				case IVClubData.ClubType.iron4:
					return "4 Iron";
				case IVClubData.ClubType.iron5:
					return "5 Iron";
				case IVClubData.ClubType.iron6:
					return "6 Iron";
				case IVClubData.ClubType.iron7:
					return "7 Iron";
				case IVClubData.ClubType.iron8:
					return "8 Iron";
				case IVClubData.ClubType.iron9:
					return "9 Iron";
				case IVClubData.ClubType.P_Wedge:
					return "P.Wedge";
				case IVClubData.ClubType.A_Wedge:
					return "A.Wedge";
				case IVClubData.ClubType.S_Wedge:
					return "S.Wedge";
				case IVClubData.ClubType.wood3:
					return "3 Wood";
				case IVClubData.ClubType.wood5:
					return "5 Wood";
				case IVClubData.ClubType.wood7:
					return "7 Wood";
				case IVClubData.ClubType.driver:
					return "Driver";
				case IVClubData.ClubType.putter:
					return "Putter";
				case IVClubData.ClubType.aiming__stick:
					return "Aiming stick";
			}
		}
		return "Unnamed";
	}

	/// <summary>
	/// Derives a display name from the enum identifier. When no key is given, it uses
	/// IVClubData.currentClub.
	/// </summary>
	public static string GetClubFullName(IVClubData.ClubType? key = null)
	{
		if (key.HasValue == false)
		{
			key = new IVClubData.ClubType?(IVClubData.currentClub);
		}
		// For a nullable that holds a value, ToString gives the enum member name, for example
		// "aiming__stick".
		string text = key.ToString();
		// Double underscores are replaced first so they become one space rather than two dots.
		// aiming__stick gives "aiming stick", and P_Wedge gives "P.Wedge".
		text = text.Replace("__", " ").Replace("_", ".");
		// Only the first letter is raised, so iron5 becomes "Iron5" and wood3 becomes "Wood3".
		text = char.ToUpper(text[0]) + text.Substring(1);
		return text;
	}

	/// <summary>
	/// Parses a short label from GetClubFullName's output, so it depends on that method's exact
	/// capitalization. Contains is case-sensitive and the checks run in this order. A name that
	/// matches none of them, such as "Aiming stick", is returned unchanged.
	/// </summary>
	public static string GetClubShortName(IVClubData.ClubType? key = null)
	{
		string text = IVUtil.GetClubFullName(key);
		if (text.Contains("Iron"))
		{
			// Takes the last character plus "I", so "Iron7" gives "7I". Adding a char to a string
			// concatenates them, so the result is a string.
			text = text[text.Length - 1] + "I";
		}
		else if (text.Contains("Wedge"))
		{
			// Takes the first character plus "W", so "P.Wedge" gives "PW".
			text = text[0] + "W";
		}
		else if (text.Contains("Util"))
		{
			// Takes the last character of the full name, as the iron branch does.
			text = text[text.Length - 1] + "U";
		}
		else if (text.Contains("Wood"))
		{
			// Takes the last character plus "W", so "Wood5" gives "5W".
			text = text[text.Length - 1] + "W";
		}
		else if (text.Contains("Driver"))
		{
			text = "D";
		}
		else if (text.Contains("Putter"))
		{
			text = "PT";
		}
		return text;
	}
}
