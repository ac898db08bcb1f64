// Stand-in for the analytics service (raldatec.Analytics) that GameManager reports to:
// the service can't be had here, so each event is printed instead of sent.
using System;

namespace raldatec
{
    public static class Analytics
    {
        public static void LogEventPage(string page, string device, string category, string action, int value)
        {
            Console.WriteLine("Analytics: " + page + " " + category + " " + action + " " + value);
        }

        public static void LogPage(string page, int bears, int seconds)
        {
            Console.WriteLine("Analytics: " + page + " bears " + bears + " seconds " + seconds);
        }
    }
}
