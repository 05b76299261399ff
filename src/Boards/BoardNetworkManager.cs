/*
 * Declares an empty BehaviourBase component with no members of its own.
 */
using UnityEngine;
using BRIREVAN.Events;
using UnityEngine.Networking;

namespace BRIREVAN.Boards
{
    public class BoardNetworkManager : BehaviourBase
    {
    }
}
