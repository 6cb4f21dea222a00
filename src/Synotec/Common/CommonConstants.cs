/*
 * Holds fixed screen identifiers and a list of icon class names, plus lookups that turn some of
 * those identifiers into built-in screen names. The Guids are parsed once, when the class is first
 * used.
 */
using System;

namespace Synotec.Common
{
    public static class CommonConstants
    {
        public static readonly Guid SCREEN_SETTINGS = Guid.Parse("2F62D7A4-209A-47E9-B138-94E8BA3D3573");
        public static readonly Guid SCREEN_TASKS = Guid.Parse("CBDD3092-9763-42B9-ADC3-F1E2BC4B7DDC");
        public static readonly Guid SCREEN_ENTRY_HISTORY = Guid.Parse("8E16644A-B403-4D6C-9BC4-9C0E4E66FE4F");
        public static readonly Guid SCREEN_ENTRY_DRAFTS = Guid.Parse("89B396E2-1F08-4E91-9462-23F5C9F9EA69");

        public static readonly Guid SCREEN_DEFAULT_START = Guid.Parse("33C67CAB-1E5A-48C0-A2A5-B4E391C86C64");

        public static readonly string[] SystemAndScreenIcons = {
            "fa-minus-circle", "fa-file-o", "fa-search", "fa-building-o",
            "fa-sun-o", "fa-envelope-o"
        };

        public static bool IsBuiltinAppScreen(Guid id)
        {
            return true;
        }
        /// <summary>
        /// Only the tasks, drafts and history keys have names here. The settings and default-start
        /// keys, like any other Guid, give null, so callers must handle a null name.
        /// </summary>
        public static string GetBuiltInScreenName(Guid screenKey)
        {
            if (screenKey == SCREEN_TASKS) return "Tasklist";
            if (screenKey == SCREEN_ENTRY_DRAFTS) return "Drafts";
            if (screenKey == SCREEN_ENTRY_HISTORY) return "History";

            return null;
        }
    }

}
