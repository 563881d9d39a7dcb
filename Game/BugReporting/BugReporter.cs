/*
 * Builds a bug report from named text fields. MakeReport empties the field table and raises
 * OnReportAboutToEnd so that listeners can add their fields through SetReportField. It then logs
 * every field, one per line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SongsOfConquest.Client.Menu.BugReporting
{
    public interface IBugReporter
    {
        event Action OnReportAboutToEnd;
        void SetReportField(string name, string value);
    }

    public class BugReporter : IBugReporter
    {
        private readonly Dictionary<string, string> _fields = new Dictionary<string, string>();

        public event Action OnReportAboutToEnd;

        public void SetReportField(string name, string value)
        {
            // Setting the same name again overwrites its value, so each name appears only once in
            // a report.
            _fields[name] = value;
        }

        /// <summary>
        /// Collects the fields of one report and prints it.
        /// </summary>
        public void MakeReport()
        {
            // Clearing first keeps fields from an earlier report out of this one.
            _fields.Clear();
            OnReportAboutToEnd?.Invoke();
            Debug.Log("Bug report" + string.Concat(_fields.Select(x => $"\n{x.Key}: {x.Value}")));
        }
    }
}
