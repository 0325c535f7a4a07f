/*
 * Keeps a name and the last Environment.TickCount stamp in milliseconds. Reset and Push are
 * [Conditional("DEBUG")], so calls to them vanish from other builds, and Push ignores its action.
 */
using System.Diagnostics;

namespace TELDERIA.Debug
{
    public class PerfomanceCounter
    {
        public string m_Name;
        public int m_LastOpTime;

        public PerfomanceCounter(string name)
        {
            m_Name = name;
            m_LastOpTime = System.Environment.TickCount;
        }

        [Conditional("DEBUG")]
        public void Reset()
        {
            m_LastOpTime = System.Environment.TickCount;
        }

        [Conditional("DEBUG")]
        public void Push(string action)
        {
            m_LastOpTime = System.Environment.TickCount;
        }
    }
}
