using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CyviVia.ManagementSuite.UserManagement.Business;
using PermissionDefinition = CyviVia.ManagementSuite.UserManagement.Common.Containers.PermissionDefinition;
using CyviVia.ManagementSuite.UserManagement.Common.Containers;
using CyviVia.ManagementSuite.WinConsole;
using Tests.UserManagementBusiness;
using Xunit;

namespace Tests.WinConsoleHost
{
    /// <summary>A console main window with a new console user signed in, holding the given permissions.</summary>
    internal static class ConsoleSession
    {
        internal static FormMain SignIn(params PermissionDefinition[] permissions)
        {
            ConsoleUser user = UmData.NewUser("console");
            LDRole.AddMember(UmData.NewRole("Console role", permissions), user.Idn);
            FormMain main = FormMain.CreateFormMain();
            Assert.True(main.Login(user.Username));
            return main;
        }

        /// <summary>Runs the action on the first open form of that name (or type name) once a modal loop shows it.</summary>
        internal static void WhenShown(string formName, Action<Form> action)
        {
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms)
                {
                    if ((form.Name == formName || form.GetType().Name == formName) && form.Visible)
                    {
                        timer.Stop();
                        timer.Dispose();
                        action(form);
                        return;
                    }
                }
            };
            timer.Start();
        }

        /// <summary>The text of a message box (Mono's message box draws its text itself).</summary>
        internal static string MessageText(Form box)
        {
            return (string)box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(box);
        }

        internal static T Find<T>(Control parent) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                T found = child as T ?? Find<T>(child);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
