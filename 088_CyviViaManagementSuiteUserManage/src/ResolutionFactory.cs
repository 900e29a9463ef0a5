/*
 * Checks DALSALORRights or IPermission values against the IAuthPlugin held in authPlugin, which is set
 * per thread. Both CheckRights overloads return false until code on the current thread assigns
 * authPlugin.
 */
using System;
using CyviVia.ManagementSuite.UserManagement.Common;
using System.Collections.Generic;

namespace CyviVia.ManagementSuite.UserManagement.Business
{
	/// <summary>
	/// a factory to create a Resolution object
	/// </summary>
	public class ResolutionFactory
	{
        /// <summary>
        /// Not used
        /// </summary>
        [ThreadStatic]
        [Obsolete("Unused amp remnant")]
        public static IResolution CurrentInstance;

        /// <summary>
		/// Credential AuthPlugin
		/// </summary>
        [ThreadStatic]
		public static IAuthPlugin authPlugin;

        /// <summary>
        /// Always returns null
        /// </summary>
        /// <param name="resolutionType">resolution type</param>
        /// <param name="coreName">coreName</param>
        /// <param name="ampSessionID">amp sessionId</param>
        /// <returns>null</returns>
        [Obsolete("Old amp method")]
        public static IResolution createResolution(ResolutionType resolutionType, string coreName, string ampSessionID)
        {
            return null;
        }

        /// <summary>
        /// Wraps each DALSALORRights value in an DALSALORPermission and hands the whole set to the plugin
        /// in one call, so the plugin decides how the set is combined.
        /// </summary>
        public static bool CheckRights(params DALSALORRights[] rights)
        {
            // Because authPlugin is ThreadStatic, a plugin set on one thread is null on every
            // other thread, and checks there return false.
            if (authPlugin == null)
            {
                return false;
            }

            List<Common.IPermission> permissions = new List<Common.IPermission>();
            foreach (DALSALORRights right in rights)
            {
                permissions.Add(new DALSALORPermission(right));
            }

            return authPlugin.CheckRights(permissions.ToArray());
        }

        public static bool CheckRights(params Common.IPermission[] permissions)
        {
            if (authPlugin == null)
            {
                return false;
            }

            return authPlugin.CheckRights(permissions);
        }
	}
}
