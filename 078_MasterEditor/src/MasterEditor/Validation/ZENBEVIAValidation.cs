/*
 * Extension methods on a Silverlight TextBox that each test the box's current text against one
 * rule. All of them share one shape: a result flag starts true, a single test may clear it, and
 * then one branch either reports and marks the field or restores its border. On failure the
 * caller's message goes to the context's LogErrorToUser at Error level and the border turns red.
 * On success the border is set back to the brush the caller passes in. A caller can run several
 * checks on one field, but each check rewrites the border, so the last check run decides the
 * colour shown.
 */
using System;
using System.Linq;
using System.Windows.Media;
using MasterEditor.TreeViewObjects;

namespace MasterEditor.Validation
{
    /// <summary>
    /// TextBox validation extension methods to be used in all default validation operations
    /// </summary>
    public static class ZENBEVIAValidation
    {
        /// <summary>
        /// Called before a page is filled with another payload. The checks keep no list of the
        /// text boxes they marked (each restores the border its caller passes in), so nothing
        /// is left to clear.
        /// </summary>
        public static void ClearTextBoxPropertyList()
        {
        }

        /// <summary>
        /// Validate a TextBox isn't empty and updates user on error
        /// </summary>
        /// <param name="tb">The <see cref="System.Windows.Controls.TextBox"/> control to perform validation on</param>
        /// <param name="errStr">The validation error message to write to the error log and display to the user</param>
        /// <param name="context">The <see cref="MasterEditor.TreeViewNodeContext"/> the validation is being called from</param>
        /// <param name="defaultBorder">The current border color of the <see cref="System.Windows.Controls.TextBox"/></param>
        /// <returns>True if validation succeeds, false if validation fails</returns>
        public static bool ValidateTextBoxNotEmpty(this System.Windows.Controls.TextBox tb, string errStr, TreeViewNodeContext context, Brush defaultBorder)
        {
            // Only the failing branch below clears this flag, so the method returns true unless
            // the test fails.
            bool retVal = true;
            // Trimming first means whitespace alone counts as empty, so "   " fails the same way
            // "" does.
            if (tb.Text.Trim().Equals(string.Empty))
            {
                retVal = false;
                context.LogErrorToUser(errStr, MainPage.ZENBEVIAErrorType.Error);
                // A new red brush is made on each failure, and the caller's brush is left
                // untouched so it can be restored later.
                tb.BorderBrush = new SolidColorBrush(Colors.Red);
            }
            else
            {
                // Restoring the caller's brush clears the red outline that an earlier failed check
                // on this field may have left.
                tb.BorderBrush = defaultBorder;
            }

            return retVal;
        }

        /// <summary>
        /// Validate the TextBox contains a valid URL and updates user on error
        /// for now, valid simply means it starts with HTTP:// or HTTPS://.
        /// </summary>
        /// <param name="tb">The <see cref="System.Windows.Controls.TextBox"/> control to perform validation on</param>
        /// <param name="errStr">The validation error message to write to the error log and display to the user</param>
        /// <param name="context">The <see cref="MasterEditor.TreeViewNodeContext"/> the validation is being called from</param>
        /// <param name="defaultBorder">The current border color of the <see cref="System.Windows.Controls.TextBox"/></param>
        /// <returns>True if validation succeeds, false if validation fails</returns>
        public static bool ValidateTextBoxURL(this System.Windows.Controls.TextBox tb, string errStr, TreeViewNodeContext context, Brush defaultBorder)
        {
            bool retVal = true;
            if (!tb.Text.StartsWith("HTTP://", StringComparison.CurrentCultureIgnoreCase) &&
                !tb.Text.StartsWith("HTTPS://", StringComparison.CurrentCultureIgnoreCase))
            {
                retVal = false;
                context.LogErrorToUser(errStr, MainPage.ZENBEVIAErrorType.Error);
                tb.BorderBrush = new SolidColorBrush(Colors.Red);
            }
            else
            {
                tb.BorderBrush = defaultBorder;
            }

            return retVal;
        }

        /// <summary>
        /// Validates that a TextBox does not contain any invalid characters. Updates user with any error.
        /// </summary>
        /// <param name="tb">The <see cref="System.Windows.Controls.TextBox"/> control to perform validation on</param>
        /// <param name="invalidChars">An array of characters to look for in the TextBox</param>
        /// <param name="errStr">The validation error message to write to the error log and display to the user</param>
        /// <param name="context">The <see cref="MasterEditor.TreeViewNodeContext"/> the validation is being called from</param>
        /// <param name="defaultBorder">The current border color of the <see cref="System.Windows.Controls.TextBox"/></param>
        /// <returns>True if validation succeeds, false if validation fails</returns>
        public static bool ValidateTextBoxContainsInvalidChars(this System.Windows.Controls.TextBox tb, string errStr, char[] invalidChars, TreeViewNodeContext context, Brush defaultBorder)
        {
            bool retVal = true;

            //validate there are no invalid characters in the text
            if (tb.Text.LastIndexOfAny(invalidChars) >= 0)
            {
                retVal = false;
                context.LogErrorToUser(errStr, MainPage.ZENBEVIAErrorType.Error);
                tb.BorderBrush = new SolidColorBrush(Colors.Red);
            }
            else
            {
                tb.BorderBrush = defaultBorder;
            }

            return retVal;
        }
        
        /// <summary>
        /// validates a TextBox comforms to any of the expected patters provided in the expressions array
        /// </summary>
        /// <param name="tb">The <see cref="System.Windows.Controls.TextBox"/> control to perform validation on</param>
        /// <param name="errStr">The validation error message to write to the error log and display to the user</param>
        /// <param name="expressions">An array of regular expression strings to test validation against.</param>
        /// <param name="context">The <see cref="MasterEditor.TreeViewNodeContext"/> the validation is being called from</param>
        /// <param name="defaultBorder">The current border color of the <see cref="System.Windows.Controls.TextBox"/></param>
        /// <returns>True if validation succeeds, false if validation fails</returns>
        public static bool ValidateTextBoxMultiRegEx(this System.Windows.Controls.TextBox tb, string errStr, string[] expressions, TreeViewNodeContext context, Brush defaultBorder)
        {
            bool retVal = true;

            // A null or empty pattern array skips the check completely: the method returns true
            // without touching the border, so a red outline from an earlier check stays.
            if (expressions != null && expressions.Length > 0)
            {
                bool foundValidMatch = false;

                // The loop does not stop at the first hit, so every pattern is built and tested.
                // The result is true if any one pattern matches. For example, with "^\d+$" and
                // "^[a-z]+$", the text "abc" fails the first pattern, matches the second, and is
                // accepted.
                for (int i = 0; i < expressions.Length; ++i)
                {
                    // A pattern string that is not a valid regular expression makes the Regex
                    // constructor throw, and nothing here catches that exception.
                    System.Text.RegularExpressions.Regex exp = new System.Text.RegularExpressions.Regex(expressions[i]);

                    // IsMatch succeeds on a match anywhere in the text unless the pattern is
                    // anchored with ^ and $, so "\d" accepts "a1b".
                    if (exp.IsMatch(tb.Text))
                    {
                        foundValidMatch = true;
                    }
                }

                //updated validation on all patterns
                if (!foundValidMatch)
                {
                    retVal = false;
                    context.LogErrorToUser(errStr, MainPage.ZENBEVIAErrorType.Error);
                    tb.BorderBrush = new SolidColorBrush(Colors.Red);
                }
                else
                {
                    tb.BorderBrush = defaultBorder;
                }
            }

            return retVal;
        }

        
        /// <summary>
        /// Validates the entered text in a TextBox matches the given regular expression. Updates user on errors
        /// </summary>
        /// <param name="tb">The <see cref="System.Windows.Controls.TextBox"/> control to perform validation on</param>
        /// <param name="errStr">The validation error message to write to the error log and display to the user</param>
        /// <param name="regex">The regular expression string to test validation against.</param>
        /// <param name="context">The <see cref="MasterEditor.TreeViewNodeContext"/> the validation is being called from</param>
        /// <param name="defaultBorder">The current border color of the <see cref="System.Windows.Controls.TextBox"/></param>
        /// <returns>True if validation succeeds, false if validation fails</returns>
        public static bool ValidateTextBoxRegEx(this System.Windows.Controls.TextBox tb, string errStr, string regex, TreeViewNodeContext context, Brush defaultBorder)
        {
            bool retVal = true;
            // The pattern is built on every call and is not cached. An invalid pattern throws out
            // of this method before any border change or report.
            System.Text.RegularExpressions.Regex exp = new System.Text.RegularExpressions.Regex(regex);

            // The match is unanchored unless the pattern itself is anchored, so a pattern such as
            // "[0-9]" passes any text that contains a digit.
            if (!exp.IsMatch(tb.Text))
            {
                retVal = false;
                context.LogErrorToUser(errStr, MainPage.ZENBEVIAErrorType.Error);
                tb.BorderBrush = new SolidColorBrush(Colors.Red);
            }
            else
            {
                tb.BorderBrush = defaultBorder;
            }

            return retVal;
        }

        
        /// <summary>
        /// Validates the entered text in a TextBox is an valid in range for a port. Updates user on errors
        /// </summary>
        /// <param name="tb">The <see cref="System.Windows.Controls.TextBox"/> control to perform validation on</param>
        /// <param name="errStr">The validation error message to write to the error log and display to the user</param>
        /// <param name="context">The <see cref="MasterEditor.TreeViewNodeContext"/> the validation is being called from</param>
        /// <param name="defaultBorder">The current border color of the <see cref="System.Windows.Controls.TextBox"/></param>
        /// <returns>True if validation succeeds, false if validation fails</returns>
        public static bool ValidateTextBoxEntryInIntRange(this System.Windows.Controls.TextBox tb, string errStr, TreeViewNodeContext context, Brush defaultBorder)
        {
            // The flag starts true and is cleared on empty text, on text that will not parse, or
            // on a value outside 0 to 65535.
            bool retVal = true;

                try
                {
                    // Empty text is treated as invalid and never reaches the parse.
                    if (!string.IsNullOrEmpty(tb.Text))
                    {
                        // int.Parse accepts surrounding whitespace and a leading sign, so " 8080 "
                        // parses to 8080. Text such as "80a" throws FormatException, and a value
                        // beyond the int range throws OverflowException. Both are caught below and
                        // count as failure.
                        int val = int.Parse(tb.Text);
                        // Both limits are inclusive: 0 and 65535 pass, while -1 and 65536 fail.
                        if (val < 0 || val > 65535)
                        {
                            retVal = false;
                        }
                    }
                    else
                    {
                        retVal = false;
                    }
                }
                catch (Exception)
                {
                    // Any parse exception is turned into an ordinary failure, so bad input reaches
                    // the same single reporting branch instead of propagating to the caller.
                    retVal = false;
                }

                // Every failure path, whether empty text, a parse error or an out-of-range value,
                // ends in this one branch, so the user gets exactly one message per call.
                if (!retVal)
                {
                    context.LogErrorToUser(errStr, MainPage.ZENBEVIAErrorType.Error);
                    tb.BorderBrush = new SolidColorBrush(Colors.Red);
                }
                else
                {
                    tb.BorderBrush = defaultBorder;
                }
            
            
            return retVal;
        }

        /// <summary>
        /// Validates the entered text in a TextBox is an int in the specified range. Updates user on errors
        /// </summary>
        /// <param name="tb">The <see cref="System.Windows.Controls.TextBox"/> control to perform validation on</param>
        /// <param name="errStr">The validation error message to write to the error log and display to the user</param>
        /// <param name="lowerLimit">The lower limit of allow values in the range</param>
        /// <param name="upperLimit">The upper limit of allow values in the range</param>
        /// <param name="context">The <see cref="MasterEditor.TreeViewNodeContext"/> the validation is being called from</param>
        /// <param name="defaultBorder">The current border color of the <see cref="System.Windows.Controls.TextBox"/></param>
        /// <returns>True if validation succeeds, false if validation fails</returns>
        public static bool ValidateTextBoxEntryInSpecifiedIntRange(this System.Windows.Controls.TextBox tb, string errStr, int lowerLimit, int upperLimit, TreeViewNodeContext context, Brush defaultBorder)
        {
            bool retVal = true;

            try
            {
                // As in the fixed-range check, empty text fails without attempting to parse.
                if (!string.IsNullOrEmpty(tb.Text))
                {
                    // The same whitespace and sign rules as int.Parse apply. Non-numeric or
                    // oversized text throws and is caught below.
                    int val = int.Parse(tb.Text);
                    // The limits are inclusive. For example, with lowerLimit 1 and upperLimit 10,
                    // "1" and "10" pass and "0" and "11" fail. If lowerLimit is greater than
                    // upperLimit, no value can pass.
                    if (val < lowerLimit || val > upperLimit)
                    {
                        retVal = false;
                    }
                }
                else
                {
                    retVal = false;
                }
            }
            catch (Exception)
            {
                // Parse exceptions become an ordinary false result, handled by the same reporting
                // branch as a range failure.
                retVal = false;
            }

            // Error reporting and border colouring happen only here, after the try block, so every
            // kind of failure is reported the same way.
            if (!retVal)
            {
                context.LogErrorToUser(errStr, MainPage.ZENBEVIAErrorType.Error);
                tb.BorderBrush = new SolidColorBrush(Colors.Red);
            }
            else
            {
                tb.BorderBrush = defaultBorder;
            }


            // The caller gets only the flag, not the parsed value, and must parse the text again
            // if it needs the number.
            return retVal;
        }
    }
}
