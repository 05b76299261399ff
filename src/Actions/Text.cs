/*
 * Sets the text of a named TextMeshPro component from the "value" entry of Options, logging every
 * option first.
 */
using System;

using UnityEngine;

using TMPro;
using DG.Tweening;

namespace BRIREVAN.Actions
{
    public class Text : Action
    {
		public Text() {}
        public override void ByName(string name)
        {
            Log.Debug(string.Format("Text.ByName(name: {0})", name));

            GameObject item = FindGameObject(name);
            if (item != null)
            {
                TMP_Text textItem = item.GetComponent<TMP_Text>();
                if (textItem != null)
                {
                    // Reads the action's own Options; the component lookup above also falls back
                    // to these options.
                    if (Options != null)
                    {
                        foreach (var key in Options.Keys)
                        {
                            Log.Debug(string.Format("Text.ByName(name: {0}) Options key {1}, value {2}", name, key, Options[key]));
                        }
                    }
                    // Without a "value" key the found text component is left untouched and no
                    // warning is logged.
                    if ((Options != null) && Options.ContainsKey("value"))
                    {
                        Log.Debug(string.Format("Text.ByName(name: {0}) Options['value'] found. setting text.text {1}", name, Options["value"]));

                        textItem.text = Options["value"];
                    }
                }
                else
                {
                    Log.Warning(string.Format("Text.ByName(name: {0}) TMP_Text not found. Cannot manage text.", name));
                }
            }
            else
            {
                Log.Warning(string.Format("Text.ByName(name: {0}) name not found. Cannot manage text.", name));
            }
        }
    }
}
