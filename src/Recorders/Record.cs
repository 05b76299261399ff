/*
 * Saves and restores one game record (turn, timestamp, from and to coordinates, level number,
 * campaign id and a JSON snapshot) through LitJson. Serialize opens an object and hands the writer
 * to Writer, which emits turn and timestamp every time and the other fields only when set;
 * Deserialize reads the same keys back. The constructor runs Reset, so a new record starts at turn
 * 0 with every other field null or 0.
 */
using System;
using LitJson;

namespace BRIREVAN.Recorders
{
/// <summary>
/// Record.
/// </summary>
public class Record : IJsonSerializable, IResetable
{
        public Record()
        {
            // Reset sets Turn to 0, so the field initializer's value of 1 never shows on a
            // constructed record.
            Reset();
        }

        // track the turn number
        private int turn = 1;
        /// <summary>
        /// Reads and writes go through GetTurn and SetTurn rather than the field directly.
        /// </summary>
        public int Turn {
            get {
                return GetTurn();
            }
            set {
                SetTurn(value);
            }
        }

        /// <summary>
        /// Gets or sets the timestamp.
        /// </summary>
        /// <value>The timestamp.</value>
        public string Timestamp { get; set; }

        /// <summary>
        /// Gets or sets from.
        /// </summary>
        /// <value>From.</value>
        public Coordinate From { get; set; }

        /// <summary>
        /// Gets or sets to.
        /// </summary>
        /// <value>To.</value>
        public Coordinate To { get; set; }

        /// <summary>
        /// Gets or sets the level number.
        /// </summary>
        /// <value>LevelNumber.</value>
        public int LevelNumber { get; set; }

        /// <summary>
        /// Gets campaign id.
        /// </summary>
        /// <value>CampaignId.</value>
        public string CampaignId { get; set; }

        /// <summary>
        /// Gets or sets snapshot of the current game state.
        /// </summary>
        /// <value>The snapshot.</value>
        public string Snapshot { get; set; }
		
        /// <summary>
        /// Writes the Json
        /// </summary>
        /// <returns>The json writer state.</returns>
        /// <param name="writer">Writer.</param>
        public LitJson.JsonWriter Writer(LitJson.JsonWriter writer)
        {
            writer.WritePropertyName("turn");
            // Turn is always written, and Deserialize requires it; for example Turn 3 with nothing
            // else set serializes as {"turn":3,"timestamp":"..."}.
            writer.Write((long)Turn);

            writer.WritePropertyName("timestamp");
            if (string.IsNullOrEmpty(Timestamp))
            {
                // An empty Timestamp is replaced by the current local time at write time without
                // being stored, so serializing twice can give two different timestamps.
                writer.Write(System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            }
            else
            {
                writer.Write(Timestamp);
            }

            if (From != null)
            {
                writer.WritePropertyName("from");
                // Coordinates are stored as their ToString text and rebuilt with the
                // Coordinate(string) constructor, so the round trip depends on those two matching.
                writer.Write(From.ToString());
            }

            if (To != null) 
            {
                writer.WritePropertyName("to");
                writer.Write(To.ToString());
            }

            // A level number of 0 or less is left out of the output, and reading it back leaves
            // LevelNumber at its current value.
            if (LevelNumber > 0)
            {
                writer.WritePropertyName("levelNumber");
                writer.Write((long)LevelNumber);
            }

            if (!string.IsNullOrEmpty(CampaignId))
            {
                writer.WritePropertyName("campaignId");
                writer.Write(CampaignId);
            }
            
            if (!string.IsNullOrEmpty(Snapshot))
            {
                writer.WritePropertyName("snapshot");
                // Snapshot is parsed and re-emitted as a nested JSON value rather than a quoted
                // string, so it must hold JSON text.
                JsonMapper.ToJson(JsonMapper.ToObject(Snapshot), writer);
            }

            return writer;
        }
        
        /// <summary>
        /// Serialize the object into JSON
        /// </summary>
        /// <returns>A JSON string.</returns>
        /// <param name="prettyPrint">If set to <c>true</c> pretty print.</param>
        public string Serialize(bool prettyPrint = true)
        {
            Log.Debug(string.Format("Record.Serialize()"));

            LitJson.JsonWriter writer = new LitJson.JsonWriter();
            writer.PrettyPrint = prettyPrint;

            writer.WriteObjectStart();
            
            writer = Writer(writer);

            writer.WriteObjectEnd();

            return writer.ToString();
        }

        /// <summary>
        /// Deserialize the specified json.
        /// </summary>
        /// <param name="json">JSON string.</param>
        public bool Deserialize(string json)
        {
            Log.Debug(string.Format("Record.Deserialize()"));
            
            // return value
            bool result = false;
            
            // Any missing required key or bad cast lands in the catch, which logs the error and
            // returns false; fields assigned before the failure keep their new values.
            try
            {
                JsonData jsonData = JsonMapper.ToObject(json);

                // A missing "turn" key makes the indexer throw, so it is the only required key,
                // and it is read first, so that failure leaves the record untouched.
                Turn = (int)jsonData["turn"];

                // Deserialize does not call Reset, so an optional key that is absent keeps
                // whatever value the record already had.
                if (jsonData.Keys.Contains("timestamp") &&
                    jsonData["timestamp"] != null)
                {
                    Timestamp = (string)jsonData["timestamp"];
                }

                if (jsonData.Keys.Contains("from") &&
                    jsonData["from"] != null)
                {
                    From = new Coordinate((string)jsonData["from"]);
                }
                
                if (jsonData.Keys.Contains("to") &&
					jsonData["to"] != null)
                {
                    To = new Coordinate((string)jsonData["to"]);
                }

                if (jsonData.Keys.Contains("levelNumber") &&
                    jsonData["levelNumber"] != null)
                {
                    LevelNumber = (int)jsonData["levelNumber"];
                }
                
				if (jsonData.Keys.Contains("campaignId") &&
                    jsonData["campaignId"] != null)
                {
                    CampaignId = (string)jsonData["campaignId"];
                }
                
                if (jsonData.Keys.Contains("snapshot") &&
                    jsonData["snapshot"] != null)
                {
                    // The nested snapshot object is turned back into a JSON string, in the form
                    // produced by JsonMapper.ToJson rather than the original text.
                    Snapshot = JsonMapper.ToJson(jsonData["snapshot"]);
                }

                result = true;
            }
            catch (Exception e)
            {
                Log.Error(string.Format("Record.Deserialize() failed with {0}", e.ToString()));
                result = false;
            }
            
            return result;
        }

        // IResetable
        public void Reset()
        {
            Log.Debug(string.Format("Record.Reset()"));
            Timestamp = null;
            Turn = 0;
            From = null;
            To = null;
            LevelNumber = 0;
            CampaignId = null;
            Snapshot = null;
        }

        private int GetTurn()
        {
            return turn;
        }

        private void SetTurn(int value)
        {
            // The field is written only when the value differs; otherwise the call leaves it as it
            // is.
            if (turn != value)
            {
                turn = value;
            }
        }
        
        public override string ToString()
        {
            return string.Format("{0} Turn {1}, From {2}, To {3}, CampaignId {4}, LevelNumber {5}", base.ToString(), Turn, From, To, CampaignId, LevelNumber);
        }
    }
}
