/*
 * Keeps a process-wide key/value store in one static dictionary, with an upsert setter and a
 * getter that returns null for absent keys.
 */
using System;
using System.Collections.Generic;
using MasterPolicyEditorLib;

namespace MasterEditor
{
    public static class SessionManager
    {
        private static Dictionary<String, Object> sessionObj = new Dictionary<string, Object>();

        public static Dictionary<String, Object> SessionObj
        {
            get { return SessionManager.sessionObj; }
            set { SessionManager.sessionObj = value; }
        }

        /// <summary>
        /// Adds a new key or overwrites an existing one, so a repeated key keeps only its last
        /// value.
        /// </summary>
        public static void SetSessionValue(String key, Object val)
        {
            if (sessionObj.ContainsKey(key))
            {
                sessionObj[key] = val;
            }
            else
            {
                sessionObj.Add(key, val);
            }
        }

        /// <summary>
        /// A missing key and a key stored with null both return null. A null key throws
        /// ArgumentNullException from the dictionary.
        /// </summary>
        public static Object GetSessionValue(String key)
        {
            if (sessionObj.ContainsKey(key))
            {
                return sessionObj[key];
            }
            else
            {
                return null;
            }
        }
    }
}
