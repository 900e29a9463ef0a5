using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;
using MasterEditor;
using MasterEditor.TreeViewObjects;
using MasterEditor.Validation;
using Xunit;

namespace Tests.MasterEditorApp
{
    /// <summary>
    /// The field checks the editor pages run before a save: each failure goes to the page's status
    /// panel (through the node context) and marks the box red; a pass puts the box's border back.
    /// </summary>
    public class ValidationTests
    {
        readonly List<string> errors = new List<string>();
        readonly TreeViewNodeContext context = new TreeViewNodeContext();
        readonly Brush normal = new SolidColorBrush(Colors.Gray);

        public ValidationTests()
        {
            context.SetErrorLoggingMethod(new MainPage.LogErrorToUser((message, type) => errors.Add(type + ": " + message)));
        }

        TextBox Box(string text)
        {
            return new TextBox { Text = text };
        }

        [Fact]
        public void Blank_text_is_refused_and_reported_and_a_later_pass_restores_the_border()
        {
            TextBox box = Box("   ");
            Assert.False(box.ValidateTextBoxNotEmpty("Name cannot be left blank", context, normal));
            Assert.Equal(Colors.Red, ((SolidColorBrush)box.BorderBrush).Color);
            box.Text = "Office";
            Assert.True(box.ValidateTextBoxNotEmpty("Name cannot be left blank", context, normal));
            Assert.Same(normal, box.BorderBrush);
            Assert.Equal(new[] { "Error: Name cannot be left blank" }, errors);
        }

        [Theory]
        [InlineData("0", true)]
        [InlineData(" 65535 ", true)]
        [InlineData("-1", false)]
        [InlineData("65536", false)]
        [InlineData("80a", false)]
        [InlineData("", false)]
        public void Port_must_be_a_whole_number_from_0_to_65535(string text, bool valid)
        {
            Assert.Equal(valid, Box(text).ValidateTextBoxEntryInIntRange("Port", context, normal));
            Assert.Equal(valid ? 0 : 1, errors.Count);
        }

        [Fact]
        public void Ranged_number_includes_both_limits()
        {
            Assert.True(Box("1").ValidateTextBoxEntryInSpecifiedIntRange("Age", 1, 10, context, normal));
            Assert.True(Box("10").ValidateTextBoxEntryInSpecifiedIntRange("Age", 1, 10, context, normal));
            Assert.False(Box("0").ValidateTextBoxEntryInSpecifiedIntRange("Age", 1, 10, context, normal));
            Assert.False(Box("11").ValidateTextBoxEntryInSpecifiedIntRange("Age", 1, 10, context, normal));
        }

        [Fact]
        public void Address_and_pattern_checks()
        {
            Assert.True(Box("HTTPS://mail.example.com").ValidateTextBoxURL("URL", context, normal));
            Assert.False(Box("ftp://mail.example.com").ValidateTextBoxURL("URL", context, normal));
            Assert.True(Box("abc").ValidateTextBoxMultiRegEx("Value", new[] { @"^\d+$", "^[a-z]+$" }, context, normal));
            Assert.False(Box("ab1").ValidateTextBoxMultiRegEx("Value", new[] { @"^\d+$", "^[a-z]+$" }, context, normal));
            Assert.False(Box("a\\b").ValidateTextBoxContainsInvalidChars("Domain", new[] { '\\' }, context, normal));
            Assert.Equal(3, errors.Count);
        }
    }
}
