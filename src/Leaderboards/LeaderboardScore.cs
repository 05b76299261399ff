/*
 * Holds one leaderboard entry and converts it between Unity's Score type, LitJson text and the
 * file that stores its recording. Extra data lives in the Details list by position: index 0 is the
 * format version, 1 the flags, 2 the move count and 3 the star count. The matching properties fall
 * back to a default when the list is too short. Each constructor first runs Initialize, which sets
 * a fresh ID and a two-entry Details list, then copies from a leaderboard description, a JSON
 * string or a Score. HasRecording compares the stored version with the static version and looks
 * for the recording file named from the leaderboard ID and entry ID.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System;
using UnityEngine;
using BRIREVAN.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;
using BRIREVAN.Achievements;

namespace BRIREVAN.Leaderboards
{
    public class LeaderboardScore : ILeaderboardScore
    {
        #region fields

        /// <summary>
        /// arbitrarily define a non-existant UGC handle to test for
        /// </summary>
        public static readonly ulong HandleUGCInvalid = ulong.MaxValue;

        /// <summary>
        /// Details.Count that is missing usually indicates the score was stored prior to the detail evolution indicated in the detailed comments
        /// </summary>
        public static readonly int DetailFieldMissing = -2147483648;

        /// <summary>
        /// maxDefault = 1 (backwards compatibility to first release)
        /// 2 = add Default flag to leaderboard score
        /// 3 = add Flags field to score, (where previously Default bool resided)
        /// 4 = remove Default bool (completely replaced by Flags). add Moves int (capable of storing an int value)
        /// 5 = add Stars
        /// </summary>
        public static int version = 0;

        /// <summary>
        /// Maximum number of values for details
        /// </summary>
        public static int maxDetails = 4;

        /// <summary>
        /// Writer date format.
        /// Parser date format.
        /// </summary>
        public static string dateTimeFormat = "yyyy-MM-dd HH:mm:ss";

        #endregion fields

        #region properties

        /// <summary>
        /// Unique ID (in case we save scores long-term). Generated
        /// </summary>
        public string ID
        {
            get;
            set;
        }

        public string LeaderboardID
        {
            get;
            set;
        }

        public string UserID
        {
            get;
            set;
        }

        public int Rank
        {
            get;
            set;
        }

        public long Value
        {
            get;
            set;
        }

        public string FormattedValue
        {
            get;
            set;
        }

        public DateTime Date
        {
            get;
            set;
        }

        public bool HasRecording
        {
            get
            {
                return GetHasRecording();
            }
        }

        public List<int> Details
        {
            get;
            set;
        }

        public int Version
        {
            get
            {
                // Details[0] is the version the score was written with; with no Details entries,
                // the static version is returned instead.
                if(Details != null)
                {
                    if(Details.Count > 0)
                    {
                        return Details[0];
                    }
                }

                return version;
            }
        }

        public LeaderboardScoreFlags Flags
        {
            get
            {
                if(Details != null)
                {
                    // Flags come from Details[1], and scores with fewer entries read as None.
                    if(Details.Count > 1)
                    {
                        return (LeaderboardScoreFlags)Details[1];
                    }
                }

                return LeaderboardScoreFlags.None;
            }
        }

        public int Moves
        {
            get
            {
                if (Details != null)
                {
                    // Initialize adds only two entries, so a new score reports DetailFieldMissing
                    // here. Deserialize pads every list it reads to four entries.
                    if (Details.Count > 2)
                    {
                        return Details[2];
                    }
                }

                return DetailFieldMissing;
            }
        }

        public int Stars
        {
            get
            {
                if(Details != null)
                {
                    // Index 3 holds stars, and DetailFieldMissing, the lowest int, marks scores
                    // stored without them.
                    if(Details.Count > 3)
                    {
                        return Details[3];
                    }
                }

                return DetailFieldMissing;
            }
        }

        /// <summary>
        /// UGC handle used for recordings
        /// </summary>
        public ulong HandleUGC
        {
            get;
            set;
        }

        public string FilenameRecording
        {
            get
            {
                // Without a leaderboard ID no path can be built, so null is logged and returned.
                if (string.IsNullOrEmpty(LeaderboardID))
                {
                    Log.Error($"LeaderboardScore.FilenameRecording called but LeaderboardID is not set, returning null");
                    return null;
                }

                // The key joins the Leaderboards setting name, the leaderboard ID, a dot and the
                // entry ID, so each entry maps to its own .txt file.
                var key = SettingsKey.Leaderboards.ToString() + LeaderboardID + "." + ID;
                return Settings.FilenameFromKey(key, ".txt");
            }
        }

        public string UserName
        {
            get
            {
                // Default name
                string userName = UserID;

                // Replace with localized, nicer name if local achievements
                if (AchievementManager.Instance.ActiveSocialPlatform == SocialPlatform.Local || AchievementManager.Instance.ActiveSocialPlatform == SocialPlatform.Steamworks)
                {
                    // Only on the Local and Steamworks platforms is user ID 1000 shown under the
                    // localized Player1 name; other IDs and platforms show the raw ID.
                    if(UserID == "1000")
                    {
                        var localized = Localization.LocalizedTextIO.Text(Localization.LocalizationKey.Player1, "Local Player");
                        userName = localized.Text;
                    }
                }

                return userName;
            }
        }

        #endregion properties

        #region methods

        public LeaderboardScore(LeaderboardSerializer leaderboard)
        {
            // Details and a new ID come from Initialize; only the leaderboard ID is taken from the
            // description.
            Initialize();
            LeaderboardID = leaderboard.id;
        }

        public LeaderboardScore(string json)
        {
            Initialize();
            // The bool from Deserialize is ignored, so with bad JSON the object keeps the
            // initialized defaults plus any fields read before the failure.
            Deserialize(json);
        }

        public LeaderboardScore(Score score)
        {
            // A Score carries no details, so Details keeps Initialize's version and zero flags.
            Initialize();

            LeaderboardID = score.leaderboardID;
            UserID = score.userID;
            Rank = score.rank;
            Value = score.value;
            FormattedValue = score.formattedValue;
            Date = score.date;
        }

        protected void Initialize()
        {
            // Each new object gets its own generated ID, which is replaced only when deserialized
            // JSON holds an ID key.
            ID = Random.LUID.Generate();
            LeaderboardID = string.Empty;
            UserID = string.Empty;
            Rank = 0;
            Value = 0;
            FormattedValue = "0";

            // ulong.MaxValue marks that no UGC handle is set.
            HandleUGC = HandleUGCInvalid;

            // Capacity is reserved for all four slots, but only the version and zero flags are
            // added, so Moves and Stars read as missing.
            Details = new List<int>(maxDetails);
            Details.Add(version);
            Details.Add(0);
        }

        public Score Score()
        {
            // Details, ID and the UGC handle are not carried into the Score.
            return new Score(LeaderboardID, Value, UserID, Date, FormattedValue, Rank);
        }


        public string Serialize(bool prettyPrint = true)
        {
            Log.Verbose($"LeaderboardScore.Serialize()");

            // Keys are case-sensitive. ID and Details are capitalized here, and Deserialize reads
            // "ID" and either "Details" or "details".
            var fields = new
            {
                ID = ID,
                leaderboardID = LeaderboardID,
                userID = UserID,
                rank = Rank,
                value = Value,
                formattedValue = FormattedValue,
                Details = Details,
                date = Date.ToString(dateTimeFormat),
            };

            // The anonymous type's member names become the JSON keys, and HandleUGC is not
            // written.
            LitJson.JsonWriter jsonWriter = new LitJson.JsonWriter();
            jsonWriter.PrettyPrint = prettyPrint;
            LitJson.JsonMapper.ToJson(fields, jsonWriter);
            return jsonWriter.ToString();
        }

        public bool Deserialize(string json)
        {
            Log.Verbose($"LeaderboardScore.Deserialize({json})");

            bool result = false;

            try
            {
                LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject(json);

                // A JSON type of None means nothing was parsed; throwing sends control to the
                // catch, which logs and leaves the result false.
                if (jsonData.GetJsonType() == LitJson.JsonType.None)
                {
                    throw new InvalidOperationException("json string invalid");
                }

                if (jsonData.Keys.Contains("ID"))
                {
                    // Backwards compatibility, before added ID
                    ID = (string)jsonData["ID"];
                }

                if (jsonData.Keys.Contains("leaderboardID"))
                {
                    LeaderboardID = (string)jsonData["leaderboardID"];
                }

                if (jsonData.Keys.Contains("userID"))
                {
                    UserID = (string)jsonData["userID"];
                }

                if (jsonData.Keys.Contains("rank"))
                {
                    Rank = (int)jsonData["rank"];
                }

                if (jsonData.Keys.Contains("value"))
                {
                    Value = (int)jsonData["value"];
                }

                if (jsonData.Keys.Contains("formattedValue"))
                {
                    FormattedValue = (string)jsonData["formattedValue"];
                }

                if (jsonData.Keys.Contains("date"))
                {
                    // The date must match dateTimeFormat exactly, as Serialize writes it, keeping
                    // seconds but dropping fractions; a mismatch throws and fails the whole read.
                    Date = DateTime.ParseExact((string)jsonData["date"], dateTimeFormat, CultureInfo.InvariantCulture);
                }

                // Accepts the capitalized key that Serialize writes and falls back to the
                // lowercase one.
                var detailsKey = jsonData.Keys.Contains("Details") ? "Details" : "details";
                if (jsonData.Keys.Contains(detailsKey))
                {
                    var details = jsonData[detailsKey];

                    // Although details.Count may be less than maxDetails, create the list as though
                    // it will eventually get to maxDetails
                    Details = new List<int>(maxDetails); 
                    // For example, a stored list [3, 1] becomes [3, 1, DetailFieldMissing,
                    // DetailFieldMissing], so Moves and Stars read as missing; entries past
                    // maxDetails are dropped.
                    for(int i = 0; i < maxDetails; ++i)
                    {
                        if(i < details.Count)
                        {
                            Details.Add((int)details[i]);
                        }
                        else
                        {
                            Details.Add(DetailFieldMissing);
                        }
                    }
                }

                // Reached only when every key present converted without throwing.
                result = true;
            }
            catch(Exception e)
            {
                Log.Error($"LeaderboardScore.Deserialize() failed with {e.ToString()}");
            }

            return result;
        }

        protected virtual bool GetHasRecording()
        {
            // A score written with a higher version than the static version is treated as having
            // no recording.
            if (Version > version)
            {
                Log.Debug($"LeaderboardScore.GetHasRecording() Version {Version} > version {version}, returning false");
                return false;
            }

            // File.Exists returns false for a null path, so a score without a leaderboard ID also
            // reports no recording.
            return File.Exists(FilenameRecording);
        }

        public override string ToString()
        {
            return string.Format("LeaderboardScore: LeaderboardID {0}, UserID {1}, Value {2}, Details.Count {3}, Version {4}, Flags {5}", LeaderboardID, UserID, Value, Details.Count, Version, Flags);
        }

        #endregion methods
    }
}
