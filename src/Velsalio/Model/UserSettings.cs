/*
 * Holds the user's game settings as fields serialized with Newtonsoft.Json under the keys given in
 * each JsonProperty attribute. SetGameSetting pushes every field into the game's settings store
 * through IVUtil.SetGameSetting, changing the active language first if it differs.
 * SetCurrentGameSetting does the reverse, filling every field from IVUtil.GetGameSetting. Both
 * methods cover the same set of settings, so a field added to the class needs a line in each to
 * stay in the round trip.
 */
using VELSALIO.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VELSALIO.Model
{
	public class UserSettings
	{
		/// <summary>
		/// All fields except distance_by_club are ints; a key missing from the JSON leaves the
		/// field at 0, or null for the string.
		/// </summary>
		[JsonProperty("greenSpeed")]
		public int greenSpeed;

		[JsonProperty("speedUnit")]
		public int speedUnit;

		[JsonProperty("distanceUnit")]
		public int distanceUnit;

		/// <summary>
		/// The _np and _pt groups each keep their own mode, minimum, maximum and fixed value,
		/// stored under separate setting keys.
		/// </summary>
		[JsonProperty("distanceMode_np")]
		public int distanceMode_np;

		[JsonProperty("distanceMin_np")]
		public int distanceMin_np;

		[JsonProperty("distanceMax_np")]
		public int distanceMax_np;

		[JsonProperty("distanceFixed_np")]
		public int distanceFixed_np;

		[JsonProperty("distanceMode_pt")]
		public int distanceMode_pt;

		[JsonProperty("distanceMin_pt")]
		public int distanceMin_pt;

		[JsonProperty("distanceMax_pt")]
		public int distanceMax_pt;

		[JsonProperty("distanceFixed_pt")]
		public int distanceFixed_pt;

		[JsonProperty("graphic_quality")]
		public int graphic_quality;

		[JsonProperty("background_sound")]
		public int background_sound;

		[JsonProperty("sound_effect")]
		public int sound_effect;

		[JsonProperty("ball_trajectory")]
		public int ball_trajectory;

		[JsonProperty("floor")]
		public int floor;

		/// <summary>
		/// An int setting value, not a Unity Camera reference.
		/// </summary>
		[JsonProperty("camera")]
		public int camera;

		[JsonProperty("swingstick_drir")]
		public int swingstick_drir;

		[JsonProperty("swingstick_pt")]
		public int swingstick_pt;

		[JsonProperty("language")]
		public int language;

		/// <summary>
		/// Stored under the Concede_Distance__pt setting key.
		/// </summary>
		[JsonProperty("concede_distance")]
		public int concede_distance;

		[JsonProperty("display_mode")]
		public int display_mode;

		/// <summary>
		/// Kept as a string, read back with ToString rather than an int cast.
		/// </summary>
		[JsonProperty("distance_by_club")]
		public string distance_by_club;

		[JsonProperty("aspectRatio")]
		public int aspectRatio;

		[JsonProperty("ballType")]
		public int ballType;

		/// <summary>
		/// Applies these values to the live game settings; the language comparison must come before
		/// the Language store further down, or it would always see the new value and never switch.
		/// </summary>
		public void SetGameSetting()
		{
			// The stored language is cast to int for the comparison, and ChangeLanguage is called
			// only when it differs, so applying unchanged settings does not reload localization.
			if (this.language != (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Language))
			{
				SingletonMonoBehaviour<IVLocalizationManager>.Instance.ChangeLanguage((IVLocalizationManager.Language)this.language);
			}
			// Notices are requested after any language change and before the settings are written.
			SingletonMonoBehaviour<IVNoticeManager>.Instance.GetNotice();
			IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Green_speed, this.greenSpeed);
			IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Speed_unit, this.speedUnit);
			IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Distance_unit, this.distanceUnit);
			IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Distance_Mode__np, this.distanceMode_np);
			IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Distance_Min__np, this.distanceMin_np);
			IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Distance_Max__np, this.distanceMax_np);
			IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Distance_Fixed__np, this.distanceFixed_np);
			IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Distance_Mode__pt, this.distanceMode_pt);
			IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Distance_Min__pt, this.distanceMin_pt);
			IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Distance_Max__pt, this.distanceMax_pt);
			IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Distance_Fixed__pt, this.distanceFixed_pt);
			IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Graphic_quality, this.graphic_quality);
			IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Background_sound, this.background_sound);
			IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Sound_effect, this.sound_effect);
			IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Ball_trajectory, this.ball_trajectory);
			IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Floor, this.floor);
			IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Camera, this.camera);
			IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Swingstick_drir, this.swingstick_drir);
			IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Swingstick_pt, this.swingstick_pt);
			IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Language, this.language);
			IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Concede_Distance__pt, this.concede_distance);
			IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Display_Mode, this.display_mode);
			IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Distance_by_Club, this.distance_by_club);
			IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.AspectRatio, this.aspectRatio);
			IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.BallType, this.ballType);
		}

		/// <summary>
		/// Snapshots the current game settings into this object, for example before serializing it;
		/// int settings are cast to int and the club distance string is taken with ToString.
		/// </summary>
		public void SetCurrentGameSetting()
		{
			this.greenSpeed = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Green_speed);
			this.speedUnit = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Speed_unit);
			this.distanceUnit = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_unit);
			this.distanceMode_np = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_Mode__np);
			this.distanceMin_np = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_Min__np);
			this.distanceMax_np = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_Max__np);
			this.distanceFixed_np = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_Fixed__np);
			this.distanceMode_pt = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_Mode__pt);
			this.distanceMin_pt = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_Min__pt);
			this.distanceMax_pt = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_Max__pt);
			this.distanceFixed_pt = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_Fixed__pt);
			this.graphic_quality = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Graphic_quality);
			this.background_sound = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Background_sound);
			this.sound_effect = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Sound_effect);
			this.ball_trajectory = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Ball_trajectory);
			this.floor = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Floor);
			this.camera = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Camera);
			this.swingstick_drir = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Swingstick_drir);
			this.swingstick_pt = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Swingstick_pt);
			this.language = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Language);
			this.concede_distance = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Concede_Distance__pt);
			this.display_mode = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Display_Mode);
			this.distance_by_club = IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_by_Club).ToString();
			this.aspectRatio = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.AspectRatio);
			this.ballType = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.BallType);
		}
	}
}
