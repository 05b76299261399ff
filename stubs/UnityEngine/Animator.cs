// Stand-in for UnityEngine's Animator (Unity engine, not served by any registry): it holds its parameters; states change at once (no transitions take time),
// by Play or by the rules the host maps from bool parameters to state names.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string m_Name;
        public bool IsName(string name) => m_Name != null && (m_Name == name || m_Name.EndsWith("." + name));
        public int shortNameHash => m_Name == null ? 0 : Animator.StringToHash(m_Name);
        public float normalizedTime => 1f;
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<int, object> m_Params = new Dictionary<int, object>();
        private readonly Dictionary<(int, bool), string> m_BoolStates = new Dictionary<(int, bool), string>();
        private string m_State;

        public static int StringToHash(string name)
        {
            byte[] b = Encoding.UTF8.GetBytes(name ?? "");
            return (int)(Png.Crc32(b, 0, b.Length) ^ 0xFFFFFFFFu);
        }

        /// <summary>Host hook: when the bool parameter is set to value the animator is at once in that state (e.g. "Open" false → "Closed").</summary>
        public void MapBoolToState(string parameter, bool value, string stateName) => m_BoolStates[(StringToHash(parameter), value)] = stateName;

        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }

        public void SetBool(int id, bool value)
        {
            m_Params[id] = value;
            if (m_BoolStates.TryGetValue((id, value), out string state)) m_State = state;
        }

        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public bool GetBool(int id) => m_Params.TryGetValue(id, out object v) && v is bool b && b;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public void SetInteger(int id, int value) => m_Params[id] = value;
        public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value);
        public int GetInteger(int id) => m_Params.TryGetValue(id, out object v) && v is int i ? i : 0;
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public void SetFloat(int id, float value) => m_Params[id] = value;
        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);
        public float GetFloat(int id) => m_Params.TryGetValue(id, out object v) && v is float f ? f : 0f;
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public void SetTrigger(int id) => m_Params[id] = true;
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void ResetTrigger(int id) => m_Params.Remove(id);
        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));

        public void Play(string stateName) => m_State = stateName;
        public void Play(string stateName, int layer) => m_State = stateName;

        public bool IsInTransition(int layerIndex) => false;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { m_Name = m_State };
    }
}
