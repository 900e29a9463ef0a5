using MasterPolicyEditorLib;

namespace MasterPolicyEditor
{
    /// <summary>
    /// The value a page writes back into a payload setting: the control's value, marked as used
    /// when it differs from the stored one or the stored one was already marked.
    /// </summary>
    internal static class DataExchange
    {
        public static MPEInt Setting(MPEInt stored, int value)
        {
            return new MPEInt(value) { Utilized = stored != value || stored.Utilized };
        }

        public static MPEBool Setting(MPEBool stored, bool? value)
        {
            return new MPEBool(value == true) { Utilized = stored != (value == true) || stored.Utilized };
        }
    }
}
