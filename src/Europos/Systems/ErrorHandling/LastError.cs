using System;
using System.Diagnostics;

namespace Europos.Systems.ErrorHandling
{
    /// <summary>
    /// Upis greske u Windows event log (Application, izvor "SolreNo").
    /// </summary>
    public class LastError
    {
        private const string Izvor = "SolreNo";

        public static void LogErrorUEventLog(Exception greska)
        {
            LogErrorUEventLog(greska.ToString());
        }

        public static void LogErrorUEventLog(string greska)
        {
            try
            {
                if (!EventLog.SourceExists(Izvor))
                    EventLog.CreateEventSource(Izvor, "Application");
                EventLog.WriteEntry(Izvor, greska, EventLogEntryType.Error);
            }
            catch (Exception)
            {
                // bez prava na event log greska ide u trace
                Trace.TraceError(greska);
            }
        }
    }
}
