using UnityEngine;

namespace BRIREVAN.Tokens.Containers
{
    /// <summary>
    /// Marks the model a token carries; the Braletix bonus animation destroys it together with
    /// the token.
    /// </summary>
    public class TransformModel : MonoBehaviour
    {
    }
}
