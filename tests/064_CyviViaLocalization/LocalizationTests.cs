using System.Linq;
using CyviVia.Localization;
using Xunit;

namespace Tests.CyviViaLocalization
{
    public class LocalizationTests
    {
        private static ResourceHelper Helper()
        {
            var assembly = typeof(LocalizationTests).Assembly;
            string name = assembly.GetManifestResourceNames().Single(n => n.EndsWith("LocalizationStrings.resources"));
            return new ResourceHelper(name.Substring(0, name.Length - ".resources".Length), "Tests", assembly);
        }

        [Fact]
        public void StringsComeFromTheBundleAndMissingOnesFallBackToTheKey()
        {
            ResourceHelper helper = Helper();
            Assert.Equal("Scan now", helper.GetString("TitleScan"));
            Assert.Equal("NoSuchKey", helper.GetStringNoMessage("NoSuchKey"));
        }

        [Fact]
        public void LocalizedFileNameStartsWithTheCoreLanguage()
        {
            string language = ResourceHelper.GetCurrentLanguageSetting();
            Assert.Equal(3, language.Length);
            Assert.Equal(language + "help.chm", Helper().GetLocalizedFileName("help.chm"));
        }
    }
}
