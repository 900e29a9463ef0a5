namespace CyviVia.ManagementSuite.SharedLibrary
{
    public class Constants
    {
        /// <summary>The Windows virtual-key codes the tools' key handlers compare KeyValue with.</summary>
        public enum VKEYS
        {
            BACKSPACE = 0x08,
            ENTER = 0x0D,
            A = 0x41
        }
    }
}
