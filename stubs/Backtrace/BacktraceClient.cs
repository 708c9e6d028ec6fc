// Stand-in for Backtrace's Unity crash-report client (Backtrace.Unity.BacktraceClient): it keeps the attributes that
// would go with each report, so that a test can read them; nothing is sent.
using System.Collections.Generic;
using UnityEngine;

namespace Backtrace.Unity
{
    public class BacktraceClient : MonoBehaviour
    {
        readonly Dictionary<string, string> m_Attributes = new Dictionary<string, string>();

        /// <summary>Stand-in hook: the attributes set so far (a later value for a key replaces the earlier one).</summary>
        public IReadOnlyDictionary<string, string> Attributes => m_Attributes;

        public void SetAttributes(Dictionary<string, string> attributes)
        {
            if (attributes == null) return;
            foreach (var pair in attributes) m_Attributes[pair.Key] = pair.Value;
        }
    }
}
