/*
 * Hands out one database instance per managed thread id from a single process-wide pool.
 * GetDatabase creates an instance on the first request for a thread and returns that same instance
 * afterwards. ReleaseDatabase disposes and forgets it, so a caller should release on the thread
 * that obtained it, or pass the same id explicitly.
 */
using System;
using System.Collections.Generic;
using CyviVia.DataServices;

namespace SLM.DAO {
    public class SLMDBPool {
        private SLMDBPool() {             
        }
        private static SLMDBPool instance = new SLMDBPool();
        private static Object poolLockObj = new Object();
        /// <summary>
        /// Keyed by ManagedThreadId and touched only under poolLockObj, because Dictionary is not
        /// thread safe.
        /// </summary>
        private Dictionary<int, CyviVia.DataServices.IDatabase> dictDB = new Dictionary<int, IDatabase>();

        public static SLMDBPool GetPoolInstance() {
            return instance;
        }

        public CyviVia.DataServices.IDatabase GetDatabase() {
            return GetDatabase(System.Threading.Thread.CurrentThread.ManagedThreadId);
        }

        public CyviVia.DataServices.IDatabase GetDatabase(int threadID) {
            CyviVia.DataServices.IDatabase ret = null;
            lock ( poolLockObj ) {
                if ( !dictDB.ContainsKey(threadID) ) {
                    dictDB[threadID] = DBProvider.GetDatabaseInstance();                          
                }
                ret = dictDB[threadID];
            }
            return ret;
        }

        public void ReleaseDatabase() {
            ReleaseDatabase(System.Threading.Thread.CurrentThread.ManagedThreadId);
        }

        public void ReleaseDatabase(int threadID) {
            lock ( poolLockObj ) {
                if ( !dictDB.ContainsKey(threadID) ) {
                    return;
                }

                // Disposed while the lock is still held, so no other caller can be handed this
                // instance between disposal and removal.
                dictDB[threadID].Dispose();
                dictDB.Remove(threadID);
            }
        }
    }

}
