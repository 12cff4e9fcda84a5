/*
 * Checks the first and second start of MainForm against a fresh TestStation while Dialogs records
 * every dialog text. The first start must show a titled window whose menus and layout panel carry
 * no raw symbol text, and hold exactly one active profile whose inbox and outbox directories
 * exist. After exiting, the profile's GUID must be in the station's configuration file. A second
 * start via UI.Start must reload that same profile, still active, with no dialog shown.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ResultProcessingToolData;
using Xunit;

namespace ResultProcessingTool.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Matches text made of an upper-case letter followed by at least one more upper-case
        /// letter, digit or underscore: "FILE_MENU" matches, while "File" and a lone "A" do not.
        /// </summary>
        private static readonly Regex Symbol = new Regex("^[A-Z][A-Z0-9_]+$");

        /// <summary>
        /// Recurses into each item's submenu, so a match at any depth returns true; an empty
        /// collection returns false.
        /// </summary>
        private static bool HasRawSymbol(Menu.MenuItemCollection items)
        {
            return items.Cast<MenuItem>().Any(item => Symbol.IsMatch(item.Text) || HasRawSymbol(item.MenuItems));
        }

        [Fact]
        public void FirstStartMakesAnActiveProfileThatTheNextStartKeeps()
        {
            UI.Run(() =>
            {
                using (var station = new TestStation())
                using (var dialogs = new Dialogs())
                {
                    var form = new MainForm(new string[0]);
                    Assert.True(UI.Pump(() => form.Visible));
                    Assert.Equal("Offline Results Processing Utility (64-bit)", form.Text);
                    Assert.False(HasRawSymbol(form.Menu.MenuItems));
                    Assert.DoesNotContain(UI.Field<Control>(form, "tableLayoutPanel1").Controls.Cast<Control>(), control => Symbol.IsMatch(control.Text));
                    var profile = UI.Field<ProfileCollection>(form, "mProfilesCollection").Profiles.Single();
                    Assert.True(profile.Active);
                    Assert.True(Directory.Exists(profile.InboxDirectory) && Directory.Exists(profile.OutboxDirectory));

                    UI.Click(form, "exitMenuItem");
                    // The failure message lists the recorded dialog texts and the form's
                    // visibility.
                    Assert.True(UI.Pump(() => form.IsDisposed), dialogs.All + " visible=" + form.Visible);
                    Assert.Contains(profile.GUID, File.ReadAllText(station.ConfigurationFile));

                    var second = UI.Start();
                    var kept = UI.Field<ProfileCollection>(second, "mProfilesCollection").Profiles.Single();
                    // Compares name, GUID and inbox as one array, so a single failure shows all
                    // three values side by side.
                    Assert.Equal(new[] { profile.Name, profile.GUID, profile.InboxDirectory }, new[] { kept.Name, kept.GUID, kept.InboxDirectory });
                    Assert.True(kept.Active);
                    UI.Exit(second);
                    Assert.True(dialogs.Texts.Count == 0, dialogs.All);
                }
            });
        }
    }
}
