/*
 * Copies the Android passcode page's controls back into its payload before a save: the inverse of
 * PopulatePage.
 */
using MasterEditor.AndroidPasscodeService;

namespace MasterPolicyEditor
{
    public partial class AndroidPasscode
    {
        private void DoDataExchange()
        {
            AndroidPasscodePayload payload = (AndroidPasscodePayload)context.Payload;

            payload.PayloadDisplayName = tbName.Text;
            payload.PayloadDescription = tbDesc.Text;
            payload.MaxInactivity = DataExchange.Setting(payload.MaxInactivity, int.Parse(tbAutoLock.Text));
            // Index equals length in the length list.
            payload.MinLength = DataExchange.Setting(payload.MinLength, comboBoxMinPswdLen.SelectedIndex);
            payload.MaxPINAgeInSeconds = DataExchange.Setting(payload.MaxPINAgeInSeconds, int.Parse(tbMaxPswdAge.Text));
            payload.PINHistory = DataExchange.Setting(payload.PINHistory, int.Parse(tbPswdHistory.Text));
            // No selection is no limit; index i stands for i + 3 attempts.
            payload.MaxFailedAttempts = DataExchange.Setting(payload.MaxFailedAttempts, comboBoxMaxFailedAtt.SelectedIndex < 0 ? 0 : comboBoxMaxFailedAtt.SelectedIndex + 3);
            payload.MinPswdLetters = DataExchange.Setting(payload.MinPswdLetters, int.Parse(tbMinPswdLetters.Text));
            payload.MinPswdNums = DataExchange.Setting(payload.MinPswdNums, int.Parse(tbMinPswdNums.Text));
            payload.MinPswdSymbols = DataExchange.Setting(payload.MinPswdSymbols, int.Parse(tbMinPswdSymbols.Text));
            payload.MinPswdNonLetters = DataExchange.Setting(payload.MinPswdNonLetters, int.Parse(tbMinPswdNonLetters.Text));
            payload.MinPswdUpperChars = DataExchange.Setting(payload.MinPswdUpperChars, int.Parse(tbMinPswdUpper.Text));
            payload.MinPswdLowerChars = DataExchange.Setting(payload.MinPswdLowerChars, int.Parse(tbMinPswdLower.Text));
            // MinPswdQuality is written by the quality list's two-way binding.
        }
    }
}
