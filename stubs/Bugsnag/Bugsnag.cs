// Stand-in for the Bugsnag Unity SDK (BugsnagUnity, BugsnagUnity.Payload, com.bugsnag.Runtime):
// breadcrumbs are recorded in memory and written to the console; nothing is sent.
using System;
using System.Collections.Generic;
using BugsnagUnity.Payload;

namespace BugsnagUnity.Payload
{
    public enum BreadcrumbType { Manual }
}

namespace BugsnagUnity
{
    public static class Bugsnag
    {
        public static readonly List<string> Breadcrumbs = new List<string>();

        public static void LeaveBreadcrumb(string message) => LeaveBreadcrumb(message, BreadcrumbType.Manual, null);

        public static void LeaveBreadcrumb(string message, BreadcrumbType type, IDictionary<string, string> metadata)
        {
            string line = type + ": " + message + (metadata == null ? "" : " " + string.Join(", ", metadata));
            lock (Breadcrumbs) Breadcrumbs.Add(line);
            Console.WriteLine("[Bugsnag] " + line);
        }
    }
}
