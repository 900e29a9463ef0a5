namespace SDMAKINILib
{
    /// <summary>Software distribution script wizard; the task id stays as the caller gave it.</summary>
    public class SDWizardCOMClass
    {
        public bool CreateWin32CustomScript(ref string scriptName, ref int taskId, string username, string password)
        {
            return ConsoleWizards.WizardDialog.Run("Windows distribution script", ref scriptName);
        }

        public bool CreateMacintoshPackage(ref string scriptName, ref int taskId, string username, string password)
        {
            return ConsoleWizards.WizardDialog.Run("Macintosh distribution package", ref scriptName);
        }

        public bool CreateFileDeployment(ref string scriptName, string username, string password)
        {
            return ConsoleWizards.WizardDialog.Run("File deployment script", ref scriptName);
        }

        public bool CreateCustomScript(ref string scriptName)
        {
            return ConsoleWizards.WizardDialog.Run("Custom script", ref scriptName);
        }
    }
}
