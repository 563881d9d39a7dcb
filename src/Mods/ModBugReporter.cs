/*
 * Adds the names of the activated mods to each bug report just before the report finishes. The
 * handler is subscribed in the constructor and removed in Dispose, so the instance must be
 * disposed to stop it from running on later reports.
 */
using System.Collections.Generic;
using System.Linq;
using ModManagement;
using SongsOfConquest.Client.Menu.BugReporting;

namespace SongsOfConquest.Mods
{
    /// <summary>
    /// Adds a data in the bug reporting data to know in a easy way
    /// which mods are been activated.
    /// </summary>
    public class ModBugReporter : System.IDisposable
    {
        private readonly IBugReporter    _reporter;
        private readonly IModFacade _modFacade;

        public ModBugReporter(IBugReporter reporter, IModFacade modFacade)
        {
            _reporter = reporter;
            _modFacade = modFacade;

            _reporter.OnReportAboutToEnd += ComposeReport;
        }

        public void Dispose()
        {
            _reporter.OnReportAboutToEnd -= ComposeReport;
        }

        void ComposeReport()
        {
            IReadOnlyList<IMod> mods = _modFacade.GetActivatedMods();

            // With no activated mods, the field is left unset rather than written as an empty
            // string.
            if (mods.Count == 0)
            {
                return;
            }

            // For example, mods named A and B give "A, B".
            string modsAsString = string.Join(", ", mods.Select(x => x.name));

            _reporter.SetReportField("Currently Activated Mods", modsAsString);
        }
    }
}
