/*
 * Copies the passcode page's controls back into its payload before a save: the inverse of
 * PopulatePage.
 */
using MasterEditor.PasscodeService;

namespace MasterPolicyEditor
{
    public partial class Passcode
    {
        private void DoDataExchange()
        {
            PasscodePayload payload = (PasscodePayload)context.Payload;

            payload.PayloadDisplayName = tbName.Text;
            payload.PayloadDescription = tbDesc.Text;
            payload.ForcePIN = DataExchange.Setting(payload.ForcePIN, cbReqPswd.IsChecked);
            payload.AllowSimple = DataExchange.Setting(payload.AllowSimple, cbAllowSimpleVals.IsChecked);
            payload.RequireAlphanumeric = DataExchange.Setting(payload.RequireAlphanumeric, cbReqAlphaNum.IsChecked);
            // Index equals value in the length and complex-character lists.
            payload.MinLength = DataExchange.Setting(payload.MinLength, comboBoxMinPswdLen.SelectedIndex);
            payload.MinComplexChars = DataExchange.Setting(payload.MinComplexChars, comboBoxMinComplexChars.SelectedIndex);
            payload.MaxPINAgeInDays = DataExchange.Setting(payload.MaxPINAgeInDays, int.Parse(tbMaxPswdAge.Text));
            // Positions 0 to 5 are the minutes themselves, 6 is 10 minutes and 7 is 15.
            int autoLock = comboBoxAutoLockHeader.SelectedIndex;
            payload.MaxInactivity = DataExchange.Setting(payload.MaxInactivity, autoLock == 6 ? 10 : autoLock == 7 ? 15 : autoLock);
            payload.PINHistory = DataExchange.Setting(payload.PINHistory, int.Parse(tbPswdHistory.Text));
            // "--" (index 0) is no limit; index i stands for i + 3 attempts.
            payload.MaxFailedAttempts = DataExchange.Setting(payload.MaxFailedAttempts, comboBoxMaxFailedAtt.SelectedIndex <= 0 ? 0 : comboBoxMaxFailedAtt.SelectedIndex + 3);
            // MaxGracePeriod is written by the grace-period list's two-way binding.
        }
    }
}
