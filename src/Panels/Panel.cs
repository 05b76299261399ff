/*
 * Provides a panel component with a required CanvasGroup and Animator, an Id taken from its
 * GameObject name in upper case, and the currently selected object.
 */
using UnityEngine;

namespace BRIREVAN.Panels
{
    // A 'panel' is an isolated interface area next to a particular player.

    [RequireComponent(typeof(CanvasGroup))]
    [RequireComponent(typeof(Animator))]
    public class Panel : BehaviourBase
    {
        public Animator animator;
        string id;
        public string Id { get { return GetId(); } }
        public GameObject Selected { get; set; }

        public Panel() { }

        string GetId()
        {
            // Id is computed and cached on first read, so renaming the object afterwards does not
            // change it. ToString prints the cached field, which stays empty until Id has been
            // read once.
            if (string.IsNullOrEmpty(id))
            {
                id = name.ToUpper();
            }
            return id;
        }

        public override string ToString()
        {
            return string.Format("{0}, id {1}", base.ToString(), id);
        }
    }
}
