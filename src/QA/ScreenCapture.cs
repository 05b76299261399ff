using UnityEngine;

namespace BRIREVAN.QA
{
    /// <summary>
    /// QA screen capture component, referenced by the application manager's screenCapture field.
    /// The code calls no member of it.
    /// </summary>
    public class ScreenCapture : MonoBehaviour
    {
    }
}
