/*
 * Screen class that relies entirely on BRIREVAN.UI.Screen.
 */
using BRIREVAN.Events;
using BRIREVAN.Events.UI;
using UnityEngine;

namespace BRIREVAN.Screens.Zen
{
    public class MainMenuScreen : BRIREVAN.UI.Screen
    {
    }
}
