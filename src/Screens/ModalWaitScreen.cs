/*
 * The cancel handler raises a cancel command with Handled reset to false, then raises a
 * MenuBackEvent.
 */
using BRIREVAN.Events;
using BRIREVAN.Events.UI;
using UnityEngine;

namespace BRIREVAN.Screens
{
    public class ModalWaitScreen : BRIREVAN.UI.Screen
    {
        //---------------------------------------------------
        public void OnCancel()
        {
            Log.Debug(string.Format("ModalWaitScreen.OnCancel()"));
            {
                ModalWaitCancelCommandEvent evt = new ModalWaitCancelCommandEvent();
                evt.Handled = false;
                Events.Raise(evt);
            }

            {
                // This is raised after the cancel command, whatever its listeners set on Handled.
                MenuBackEvent evt = new MenuBackEvent();
                Events.Raise(evt);
            }
        }
    }
}
