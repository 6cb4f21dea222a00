/*
 * Checks that a custom translation stored by one AppStrings instance is found by a fresh instance
 * under the name Customize.ini, where a translated key replaces the built-in English text.
 */
using System;
using Synotec.Common;
using Xunit;

namespace Tests.Common
{
    public class AppStringsTests
    {
        [Fact]
        public void CustomTranslation_IsStored_AndLoadedByTheNextInstance_FallingBackToEnglishPerKey()
        {
            var importing = new AppStrings();
            importing.LoadTranslations();
            importing.StoreTranslationJsv("[Strings]\nYes = \"Si\";\nNo = \"\";\n");

            // A second instance, so the translation is read back from where StoreTranslationJsv
            // stored it rather than from the first instance.
            var strings = new AppStrings();
            strings.LoadTranslations();
            strings.SetTranslation("Customize.ini");

            Assert.Equal("Customize.ini", strings.GetLanguage());
            Assert.Equal("Si", strings.Yes);
            // An empty translated text falls back to the built-in one.
            Assert.Equal("", strings.GetAllStrings()["No"]);
            Assert.Equal("No", strings.No);
        }
    }
}
