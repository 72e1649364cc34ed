/*
 * Keeps a schedule list as one XML file. UpdateLastRanTime stamps LastRun on a matching Schedule
 * element, GetXml and SaveXml read or replace the whole file, and DeleteSchedule removes it.
 * UpdateLastRanTime and SaveXml share one lock, so a stamp and a rewrite do not overlap.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using GVCommon;
using log4net;
using System.Reflection;

namespace PolicyExecutionEngine.Repository
{
    public static class ScheduledPolicies
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly string XmlPath = Path.Combine(PrileFenConfiguration.AppDataDirectory, "ListSchedule.xml");
        /// <summary>
        /// If XmlPath is already absolute, Path.Combine returns it unchanged and the common
        /// application data folder is ignored.
        /// </summary>
        private static readonly string schedulePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), XmlPath);
        private static readonly object locker = new object();

        public static void UpdateLastRanTime(Guid policyScheduleId)
        {
            lock (locker)
            {
                if (!File.Exists(schedulePath))
                {
                    return;
                }

                try
                {
                    var xml = XDocument.Load(schedulePath);
                    // Guid.ToString gives lowercase hyphenated text, and the XPath compares
                    // exactly, so an id stored in upper case is not found and the error branch
                    // logs instead.
                    var xpath = string.Format("/ArrayOfSchedule/Schedule[PolicyScheduleId=\"{0}\"]", policyScheduleId);
                    if (xml.XPathSelectElements(xpath).Count() > 0)
                    {
                        var sch = xml.XPathSelectElements("/ArrayOfSchedule/Schedule[PolicyScheduleId=\"" + policyScheduleId.ToString() + "\"]").First();
                        // SetElementValue creates LastRun when it is absent; only the first
                        // matching Schedule is stamped, and the whole document is saved back.
                        sch.SetElementValue("LastRun", DateTime.Now);
                        xml.Save(ScheduledPolicies.schedulePath);
                    }
                    else
                    {
                        log.ErrorFormat("Unable to update the last ran time for {0} because it has been removed", policyScheduleId);
                    }
                }
                catch (Exception ex)
                {
                    // Load, parse or save failures are logged with the message only and are not
                    // rethrown, so callers cannot tell that the stamp failed.
                    log.ErrorFormat("Unable to update the last ran time for {0}-{1}", policyScheduleId, ex.Message);
                }
            }
        }

        public static void DeleteSchedule()
        {
            if (!File.Exists(schedulePath))
            {
                return;
            }

            File.Delete(schedulePath);
        }

        public static string GetXml()
        {
            if (!File.Exists(schedulePath))
            {
                return null;
            }

            return File.ReadAllText(schedulePath);
        }

        public static void SaveXml(byte[] xml)
        {
            // Null or empty input leaves the existing file untouched; otherwise WriteAllBytes
            // replaces it completely.
            if (xml == null || xml.Length == 0)
            {
                return;
            }

            lock (locker)
            {
                File.WriteAllBytes(schedulePath, xml);
            }
        }

    }
}
