/*
 * Keeps one shared list of at most 30 log strings, newest first. All of these methods carry
 * Conditional("DRAVATRO_CHEATMENUS"), so the compiler drops calls to them wherever that symbol is
 * undefined at the call site. The string overloads prepend their text. Once the list is full, they
 * reuse the oldest node instead of allocating a new one. The object overloads do nothing, so
 * passing a non-string records nothing.
 */
namespace QuaneVex {
    using System.Collections.Generic;
    using System.Diagnostics;
    using UnityEngine;

    public class DebugLog : MonoBehaviour {
        /// <summary>
        /// Newest entry is First and oldest is Last; plain logs, errors and warnings all share this
        /// list with no level marker.
        /// </summary>
        public static LinkedList<string> m_Logs = new LinkedList<string>();
        private const int m_MaxLog = 30;
        private GUIStyle m_Style;
        private static bool m_IsPlaying;

        [Conditional("DRAVATRO_CHEATMENUS")]
        public static void Clear() {
            DebugLog.m_Logs.Clear();
        }

        [Conditional("DRAVATRO_CHEATMENUS")]
        public static void Log(string i_Log) {
            // At 30 entries the tail node is unlinked, overwritten and relinked at the head. The
            // count stays at 30 and nothing new is allocated; for example, the 31st message takes
            // the node that held the oldest one.
            if (DebugLog.m_Logs.Count >= m_MaxLog) {
                LinkedListNode<string> last = DebugLog.m_Logs.Last;
                DebugLog.m_Logs.RemoveLast();
                last.Value = i_Log;
                DebugLog.m_Logs.AddFirst(last);
            }
            else
                DebugLog.m_Logs.AddFirst(new LinkedListNode<string>(i_Log));
        }

        [Conditional("DRAVATRO_CHEATMENUS")]
        public static void LogError(string i_Log) {
            // Same fixed-size recycling as Log(string).
            if (DebugLog.m_Logs.Count >= m_MaxLog) {
                LinkedListNode<string> last = DebugLog.m_Logs.Last;
                DebugLog.m_Logs.RemoveLast();
                last.Value = i_Log;
                DebugLog.m_Logs.AddFirst(last);
            }
            else
                DebugLog.m_Logs.AddFirst(new LinkedListNode<string>(i_Log));
        }

        [Conditional("DRAVATRO_CHEATMENUS")]
        public static void LogWarning(string i_Log) {
            // Same fixed-size recycling as Log(string).
            if (DebugLog.m_Logs.Count >= m_MaxLog) {
                LinkedListNode<string> last = DebugLog.m_Logs.Last;
                DebugLog.m_Logs.RemoveLast();
                last.Value = i_Log;
                DebugLog.m_Logs.AddFirst(last);
            }
            else
                DebugLog.m_Logs.AddFirst(new LinkedListNode<string>(i_Log));
        }

        [Conditional("DRAVATRO_CHEATMENUS")]
        public static void Log(object ao_Object) {
        }

        [Conditional("DRAVATRO_CHEATMENUS")]
        public static void LogError(object ao_Object) {
        }

        [Conditional("DRAVATRO_CHEATMENUS")]
        public static void LogWarning(object ao_Object) {
        }
    }
}
