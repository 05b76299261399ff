/*
 * Screen type with no members of its own beyond BRIREVAN.UI.Screen.
 */
using BRIREVAN.Events;
using BRIREVAN.Events.UI;
using UnityEngine;

namespace BRIREVAN.Screens
{
    public class LeaderboardsScreen : BRIREVAN.UI.Screen
    {
    }
}
