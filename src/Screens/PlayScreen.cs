/*
 * Play menu screen that enables its Continue button only when Game.HasSave() reports a saved game.
 */
using BRIREVAN.Events;
using BRIREVAN.Events.UI;
using BRIREVAN.UI;
using UnityEngine;

namespace BRIREVAN.Screens
{
    public class PlayScreen : BRIREVAN.UI.Screen
    {
        public SelectableController buttonContinue;

        //---------------------------------------------------
        protected override void OnEnable()
        {
            Log.Debug(string.Format("PlayScreen.OnEnable() this={0}", this));
            base.OnEnable();
            // Checked on every enable, so a save made or removed while the screen was hidden shows
            // when it reopens.
            buttonContinue.Interactable = Game.HasSave();
        }
    }
}
