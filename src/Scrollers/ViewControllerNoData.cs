/*
 * Holds the spinner, the no-data text and the info button that ViewControllerBase toggles as its
 * state changes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIREVAN.Scrollers
{
    public class ViewControllerNoData : BehaviourBase
    {
        public GameObject spinner;
        public Text textNoData;
        public UnityEngine.UI.Button buttonInfo;
    }
}
