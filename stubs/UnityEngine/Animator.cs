// Stand-in for UnityEngine's Animator (Unity engine, not served by any registry): it holds its parameters; states change at once (no transitions take time),
// by the rules the host maps from bool parameters to state names.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string m_Name;
        public bool IsName(string name) => m_Name != null && (m_Name == name || m_Name.EndsWith("." + name));
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
        private readonly Dictionary<(int, bool), string> m_BoolStates = new Dictionary<(int, bool), string>();
        private string m_State;

        public static int StringToHash(string name)
        {
            byte[] b = Encoding.UTF8.GetBytes(name ?? "");
            return (int)(Png.Crc32(b, 0, b.Length) ^ 0xFFFFFFFFu);
        }

        /// <summary>Host hook: when the bool parameter is set to value the animator is at once in that state (e.g. "Open" false → "Closed").</summary>
        public void MapBoolToState(string parameter, bool value, string stateName) => m_BoolStates[(StringToHash(parameter), value)] = stateName;

        public void SetBool(int id, bool value)
        {
            m_Bools[id] = value;
            if (m_BoolStates.TryGetValue((id, value), out string state)) m_State = state;
        }

        public bool GetBool(int id) => m_Bools.TryGetValue(id, out bool b) && b;

        public bool IsInTransition(int layerIndex) => false;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { m_Name = m_State };
    }
}
