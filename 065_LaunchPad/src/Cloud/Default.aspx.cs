/*
 * Code-behind page that exposes the request's host name and two flags classifying the browser from
 * its User-Agent header; Page_Load does nothing.
 */
using System;
using System.Net.Security;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
using System.Security.Principal;

namespace LaunchPad.Cloud
{
    public class Default : System.Web.UI.Page
    {
        public static string MDMServer
        {
            get
            {
                // Read through the static HttpContext.Current, so it works only during a request;
                // Host excludes the port.
                return System.Web.HttpContext.Current.Request.Url.Host;
            }
        }

        public bool IsIOS
        { 
            get
            {
                string userAgent = Request.UserAgent;
                if (userAgent != null)
                {
                    // Matching is case-insensitive, so "Mozilla/5.0 (iPad; ...)" yields true, and
                    // a missing header yields false.
                    userAgent = userAgent.ToLower();
                    return (userAgent.IndexOf("iphone") > -1 || userAgent.IndexOf("ipad") > -1 || userAgent.IndexOf("ipod") > -1);
                }
                return false;
            }
        }

        public bool IsAndroid
        {
            get
            {
                string userAgent = Request.UserAgent;
                if (userAgent != null)
                {
                    userAgent = userAgent.ToLower();
                    return userAgent.IndexOf("android") > -1;
                }
                return false;
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
