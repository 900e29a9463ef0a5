/*
 * Dispatches plugin startup on the first command-line argument. An argument starting with
 * "RUNSCRIPT", in any case, stores the icon images and exits with code 0. Any other argument is a
 * format string for the page address: the configured core name is put into it, and the page opens
 * in a browser window. With no arguments nothing opens, and any failure is shown in a message box
 * before exiting with -1.
 */
using System;
using System.Windows;
using LaunchPad.Console.Plugin.Properties;
using LaunchPad.Dependencies;
using System.Runtime.CompilerServices;
using LaunchPad.Console.Plugin.Resources;

namespace LaunchPad.Console.Plugin
{
    public partial class App
    {
        /// <summary>
        /// Parallel to _inserts: _inserts[i] holds the image values for category _categories[i].
        /// </summary>
        string[] _categories;
        /// <summary>
        /// Each row needs at least two entries, because its first two inserted ids become Icon and
        /// SelectedIcon.
        /// </summary>
        string[][] _inserts;

        private void App_Startup(object sender, StartupEventArgs e)
        {
            try
            {
                if (e.Args.Length > 0 && e.Args[0].ToUpper().StartsWith("RUNSCRIPT"))
                {
                    RunSqlScript();
                    Shutdown(0);
                }
                else if (e.Args.Length > 0)
                {
                    using (new Database())
                    {
                        OpenCatalogManager(e);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    string.Format("{0} " + LaunchPadPluginStringResources.CheckConfiguration, ex.Message));
                Shutdown(-1);
            }
        }

        private void ShowLicense()
        {
            MessageBox.Show(LaunchPad.Console.Plugin.Properties.Resources.LicenseInfo);
            Shutdown(0);
        }

        private void OpenCatalogManager(StartupEventArgs e)
        {
            Uri navstartpage = null;
            string coreName;
            string uri;
            try
            {
                using (Database coreDb = new Database())
                    coreName = coreDb.CoreName;
                // For example, "pages/{0}/start" with core name "main" gives "pages/main/start". A
                // bad format or a failed read is rethrown as the NoCoreName error.
                uri = string.Format(e.Args[0], coreName);
                navstartpage = new Uri(uri, UriKind.RelativeOrAbsolute);
            }
            catch (Exception)
            {
                throw new ArgumentException(LaunchPadPluginStringResources.NoCoreName);
            }

            MainWindow wnd = new MainWindow();

            if (navstartpage != null)
                wnd.wbMain.Navigate(navstartpage);
            wnd.Show();
        }

        #region Initialization
        private void RunSqlScript()
        {
            using (Database db = new Database())
            {
                for (int i = 0; i < _categories.Length; i++)
                {
                    int[] imageIdns = new int[_inserts[i].Length];
                    for (int j = 0; j < imageIdns.Length; j++)
                    {
                        string sql = string.Format("INSERT INTO LaunchPad_Image (Image) VALUES ({0})", _inserts[i][j]);
                        db.ExecuteNonQuery(sql);
                        // Takes the new row's id as the table's highest id, so it assumes inserts
                        // get increasing ids.
                        imageIdns[j] = int.Parse(db.ExecuteScalar("SELECT MAX(LP_Image_Idn) FROM LaunchPad_Image").ToString());
                    }

                    // Doubles apostrophes so the name stays a valid SQL literal; a null name
                    // matches only an empty enName.
                    string categoryName = (_categories[i] ?? string.Empty).Replace("'", "''");
                    string uicSql = string.Format("UPDATE LaunchPad_Category SET Icon = {0}, SelectedIcon = {1} WHERE enName = '{2}'", imageIdns[0], imageIdns[1], categoryName);
                    db.ExecuteNonQuery(uicSql);
                }
            }
        }
        #endregion
    }
}
