namespace OSDPLUGLib
{
    /// <summary>OS deployment wizard: new script, edit script, image library manager.</summary>
    public class OsdInterfaceClass
    {
        public bool CreateNewScript(out string scriptName)
        {
            scriptName = "";
            return ConsoleWizards.WizardDialog.Run("OS deployment/migration script", ref scriptName);
        }

        public bool ModifyScript(ref string scriptName)
        {
            return ConsoleWizards.WizardDialog.Run("Edit OS deployment/migration script", ref scriptName);
        }

        public bool LaunchCollectionManager()
        {
            string library = "";
            return ConsoleWizards.WizardDialog.Run("Image library manager", ref library);
        }
    }
}
