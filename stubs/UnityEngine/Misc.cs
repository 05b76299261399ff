// Stand-in for UnityEngine's WWW.EscapeURL (Unity engine, not served by any registry): only the URL escaping is used; there is no network.
using System;

namespace UnityEngine
{
    public class WWW
    {
        public static string EscapeURL(string s) => Uri.EscapeDataString(s ?? "").Replace("%20", "+");
    }
}
