namespace AxPXEMENULib
{
    /// <summary>Boot (PXE) menu editor control.</summary>
    public class AxPxemenu : ConsoleActiveX.AxControl
    {
        public AxPxemenu() : base("PXE boot menu") { }
    }
}
