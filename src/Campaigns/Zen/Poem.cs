/*
 * Holds one poem: its number, its translated and source texts and authors, its commentary, its
 * title, and an enabled flag that CampaignPoetry manages. Serialize and Deserialize exchange JSON
 * in which every value is a string, and the enabled flag is never part of it. FormattedText lays
 * out a five-line text with some lines indented and then adds the author and number.
 */
using BRIREVAN.Extensions;
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace BRIREVAN.Campaigns.Zen {

    /// <summary>
    /// Poem
    /// </summary>
    public class Poem {

        /// <summary>
        /// Formatted text
        /// </summary>
        public string FormattedText { get {                
            // Example: text "a\nb\nc\nd\ne", author "X" and number 7 give "a\n  b\nc\n  d\n
            // e\n\nX  [#7]".
            return $"{this.FormatPoemText(this.text, this.number)}\n\n{this.author}  [#{this.number}]";
        } }

        /// <summary>
        /// Number
        /// </summary>
        public int number;

        /// <summary>
        /// Author
        /// </summary>
        public string author;

        /// <summary>
        /// Text (translation)
        /// </summary>
        public string text;

        /// <summary>
        /// Original author
        /// </summary>
        public string originalAuthor;

        /// <summary>
        /// Original text
        /// </summary>
        public string originalText;

        /// <summary>
        /// Commentary
        /// </summary>
        public string commentary;

        /// <summary>
        /// Title
        /// </summary>
        public string title;

        /// <summary>
        /// Enabled
        /// </summary>
        public bool enabled;

        /// <summary>
        /// Constructor
        /// </summary>
        public Poem() {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="json"></param>
        public Poem(string json) {
            this.Deserialize(json);
        }

        /// <summary>
        /// Serialize
        /// </summary>
        /// <param name="prettyPrint"></param>
        /// <returns></returns>
        public string Serialize(bool prettyPrint = true) {
            Log.Debug($"Poem.Serialize()");

            // Every value is written as a string, including number, which
            // CampaignPoetry.LoadFromResource reads back through Deserialize. The enabled flag is
            // not written.
            var src = new Dictionary<string, string>();
            src["number"] = this.number.ToString();
            src["author"] = author;
            src["text"] = text;
            src["originalAuthor"] = originalAuthor;
            src["originalText"] = originalText;
            src["commentary"] = commentary;
            src["title"] = title;

            var writer = new LitJson.JsonWriter() { PrettyPrint = prettyPrint, };
            LitJson.JsonMapper.ToJson(src, writer);

            return writer.ToString();
        }

        /// <summary>
        /// Deserialize
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public bool Deserialize(string json) {
            bool ok = false;

            try {
                // The JSON is read as a map of strings, so "number" is parsed with Int32.Parse. A
                // value that is not numeric throws and makes the method return false.
                Dictionary<string, string> data = JsonMapper.ToObject<Dictionary<string, string>>(json);
                if (data.ContainsKey("number")) {
                    this.number = Int32.Parse(data["number"]);
                } else {
                    Log.Error($"Poem.Deserialize() number not found");
                }
                if (data.ContainsKey("text")) {
                    this.text = data["text"];
                } else {
                    Log.Error($"Poem.Deserialize() text not found");
                }
                if (data.ContainsKey("originalText")) {
                    this.originalText = data["originalText"];
                } else {
                    Log.Error($"Poem.Deserialize() originalText not found");
                }
                if (data.ContainsKey("author")) {
                    this.author = data["author"];
                } else {
                    Log.Error($"Poem.Deserialize() author not found");
                }
                if (data.ContainsKey("originalAuthor")) {
                    this.originalAuthor = data["originalAuthor"];
                } else {
                    Log.Error($"Poem.Deserialize() originalAuthor not found");
                }
                if (data.ContainsKey("commentary")) {
                    this.commentary = data["commentary"];
                } else {
                    Log.Error($"Poem.Deserialize() commentary not found");
                }
                if (data.ContainsKey("title")) {
                    this.title = data["title"];
                } else {
                    Log.Error($"Poem.Deserialize() title not found");
                }
                // Missing keys are only logged, and their fields keep their earlier values, so the
                // result is still true.
                ok = true;
            } catch (Exception e) {
                Log.Error($"Poem.Deserialize() failed with {e.ToString()}");
            }

            return ok;
        }

        /// <summary>
        /// Format poem text for display
        /// </summary>
        /// <param name="poem"></param>
        /// <param name="number"></param>
        /// <returns></returns>
        public string FormatPoemText(string poem, int number) {
            Log.Verbose($"Poem.FormatPoemText(poem: {poem}, number: {number})");

            //  Parse text into 5 lines, indenting the second, fourth and fifth
            string[] lines = poem.Split(new string[] { "\n" }, StringSplitOptions.None);

            if (lines.Length != 5) {
                Log.Error($"Poem.FormatPoemText() parsing error on poem number {number}, incorrect number of lines={lines.Length}");
                return String.Format("{0}\n", lines);
            }

            return String.Format("{0}\n  {1}\n{2}\n  {3}\n  {4}", lines[0], lines[1], lines[2], lines[3], lines[4]);
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString() {
            return $"[#{this.number}] {this.author} {this.text.Truncate(20)} ";
        }
    }
}
