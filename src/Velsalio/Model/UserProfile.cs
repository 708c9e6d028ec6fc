/*
 * Maps a profile's JSON fields and converts its handed, difficulty and tee strings to the integer
 * codes the game settings use, and back again. Settings travel as a JSON string for the server and
 * are parsed on first read into a cached UserSettings object.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace VELSALIO.Model
{
    [Serializable]
    public class UserProfile
    {
        [JsonProperty("uuid")]
        public string uuid;
        [JsonProperty("nickname")]
        public string nickname;
        [JsonProperty("emoji")]
        public string emoji;
        [JsonProperty("handed")]
        public string handed;
        [JsonProperty("difficulty")]
        public string difficulty;
        [JsonProperty("teePosition")]
        public string teePosition;
        
        [JsonProperty("settings")]
        public string settings;
        public UserSettings _settings;
        /// <summary>
        /// The string is parsed only when it is longer than five characters, so "null" (four) or
        /// "{}" yields null. Once a value is cached, later changes to the settings string are not
        /// read again.
        /// </summary>
        public UserSettings Settings {
            get {
                if (_settings == null) {
                    if (!string.IsNullOrEmpty(settings) && settings.Length > 5 ) {
                        _settings = JsonConvert.DeserializeObject<UserSettings>(settings);
                    }
                }
                return _settings;
            }
        }

        public UserProfile() {
             Default();            
        }

        /// <summary>
        /// Resets the identity and choices to guest values and leaves the settings untouched.
        /// </summary>
        public void Default()
        {
            uuid = string.Empty;
            nickname = "Guest";
            emoji = "Guest";
            handed = "Right";
            difficulty = "Amateur";
            teePosition = "Front";
        }

        /// <summary>
        /// The match is exact and case-sensitive, so "left" reads as 0, the code for Right.
        /// </summary>
        public int HandedToInt(string handed) {
            if (string.Compare(handed, "Left") == 0) {
                return 1;
            }
            return 0;
        }
        public string HandedToString(int handed) {
            if (handed == 1) {
                return "Left";
            }
            return "Right";
        }

        public int LevelToInt(string difficulty) {
            if (difficulty == "Rookie") {
                return 0;
            }
            else if (difficulty == "Pro") {
                return 2;
            }
            return 1;
        }

        /// <summary>
        /// Any value other than 0 or 1 becomes Pro, for example 5 or -1. LevelToInt likewise maps
        /// any unknown string to 1, which is Amateur.
        /// </summary>
        public string LevelToString(int level) {
            if (level == 0) {
                return "Rookie";
            }
            else if (level == 1) {
                return "Amateur";
            }
            return "Pro";
        }

        /// <summary>
        /// Unknown teePosition maps to 1, the value TeeToString turns into "Front".
        /// </summary>
        public int TeeToInt(string teePosition) {
            if (teePosition == "Lady") {
                return 0;
            }
            else if (teePosition == "Back") {
                return 2;
            }
            return 1;
        }

        /// <summary>
        /// The inverse of TeeToInt: 0 Lady, 1 Front, 2 Back, as the Tee setting lists them.
        /// </summary>
        public string TeeToString(int tee) {
            if (tee == 0) {
                return "Lady";
            }
            else if (tee == 1) {
                return "Front";
            }
            return "Back";
        }


        /// <summary>
        /// Checks the backing field rather than Settings, so a settings string that has not been
        /// read yet is not parsed here. In Me.Login this runs only after Settings has returned
        /// null.
        /// </summary>
        public void SetCurrentGameSetting() {
            if (_settings == null) {
                _settings = new UserSettings();
            }
            _settings.SetCurrentGameSetting();
        }
    }
}
