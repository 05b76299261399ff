// Stand-in for UnityEngine.EventSystems' UIBehaviour (Unity engine, not served by any registry): the base of every UI component.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }
}
