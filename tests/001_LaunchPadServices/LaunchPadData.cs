using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;
using LaunchPad.Common.DataContracts;
using Tests.SelmelinCommandWS;
using Db = LaunchPad.Dependencies.Database;

namespace Tests.LaunchPadServices
{
    /// <summary>
    /// JSON calls to LaunchPad's core services on the web host, made as the web console makes them, and
    /// the rows the tests add. Needs db/start-database.sh, ldap/start-directory.sh and web/start-web.sh.
    /// </summary>
    internal static class LaunchPadData
    {
        internal const string Core = "/cyvivia/LaunchPad.Core/";

        internal static string Url(string path)
        {
            MdmWeb.EnsureHost(Core + "console.svc/GetAllPlatforms");
            return MdmWeb.BaseUrl + Core + path;
        }

        internal static string Json<T>(T value)
        {
            var ms = new MemoryStream();
            new DataContractJsonSerializer(typeof(T)).WriteObject(ms, value);
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        internal static T Read<T>(string json)
        {
            return (T)new DataContractJsonSerializer(typeof(T), new DataContractJsonSerializerSettings { UseSimpleDictionaryFormat = true }).ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(json)));
        }

        internal static string Get(string path)
        {
            return new WebClient().DownloadString(Url(path));
        }

        internal static string Post(string path, string json)
        {
            var client = new WebClient();
            client.Headers["Content-type"] = "application/json";
            return client.UploadString(Url(path), json);
        }

        /// <summary>A category of the library (categories come with the install; none is made by the services).</summary>
        internal static int NewCategory(string name)
        {
            using (var db = new Db())
                return db.ExecuteInsert("LaunchPad_Category", new[] { "Name", "enName" }, new object[] { name, name });
        }

        internal static void Sql(string sql, params object[] args)
        {
            using (var db = new Db())
                db.ExecuteNonQuery(sql, args);
        }

        internal static string Unique(string name)
        {
            return name + "-" + Guid.NewGuid().ToString("N").Substring(0, 8);
        }
    }
}
