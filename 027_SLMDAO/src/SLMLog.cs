/*
 * Writes debug, error, info and warning messages through one shared logger, passing the format
 * string and arguments straight to its formatted methods. The logger is created on the first call
 * of any method. Every call, including that first creation, runs under one static lock, so threads
 * never build two loggers and log writes happen one at a time.
 */
using System;
using CyviVia.ManagementSuite.Diagnostics;

namespace SLM.DAO {
    /// <summary>
    /// SLM Logging
    /// </summary>
    public class SLMLog {
        protected static ILog logger;
        /// <summary>
        /// Guards both the lazy creation of logger and each write; all four methods take it.
        /// </summary>
        private static Object logLock = new Object();
        public static void DebugLog(string format, params Object[] args) {
            lock ( logLock ) {
                if ( logger == null ) {
                    logger = LogForNet.GetLogger("SLMBusiness"); //The LogFile Name for log4net should be the same as App.Config
                }
                logger.DebugFormat(format, args);
            }
        }

        public static void ErrLog(string format, params Object[] args) {
            lock ( logLock ) {
                if ( logger == null ) {
                    logger = LogForNet.GetLogger("SLMBusiness");
                }
                logger.ErrorFormat(format, args);
            }
        }

        public static void InfoLog(string format, params Object[] args) {
            lock ( logLock ) {
                if ( logger == null ) {
                    logger = LogForNet.GetLogger("SLMBusiness"); //The LogFile Name for log4net should be the same as App.Config
                }
                logger.InfoFormat(format, args);
            }
        }

        public static void WarnLog(string format, params Object[] args) {
            lock ( logLock ) {
                if ( logger == null ) {
                    logger = LogForNet.GetLogger("SLMBusiness");
                }
                logger.WarnFormat(format, args);
            }
        }
    }
}
