// Stand-in for UnityEngine's MonoBehaviour: the base of game scripts, with coroutines.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        /// <summary>Coroutines this script started that are still running.</summary>
        internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (m_Destroyed || (object)m_GameObject == null || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine);
            m_Coroutines.Add(c);
            EngineHost.sCoroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopAllCoroutines() { EngineHost.StopCoroutines(this); }
    }
}
