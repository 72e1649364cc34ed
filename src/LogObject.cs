/*
 * Holds the identifiers of one policy run and uses them in two ways: to fill placeholders in a
 * logging script, and to rewrite Log(level, text) calls in a script body. The constructor turns
 * null identifiers into empty strings, builds a file-safe Name from the policy name and id, and
 * creates the configured log directory if it is missing. SubstituteParameters edits LogScript in
 * place. SubstituteLogStatements edits Script, which must be assigned first. Both wrap any failure
 * in a new Exception that carries a step prefix and the inner message.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using CloudSAAS.Shared.Model;
using GVCommon;
using System.Management.Automation;
using PolicyExecutor;


namespace PolicyExecutor
{
    public class LogObject
    {
        // ID to replace in the Logging Script
        const string ID_LOGFILE = "%id%LOGFILE%id%";
        const string ID_ACTIVITYTYPE = "%id%ACTIVITYTYPE%id%";
        const string ID_LOGPOLICYNAME = "%id%POLICYNAME%id%";
        const string ID_SCHEDULEID = "%id%SCHEDULEID%id%";
        const string ID_POLICYID = "%id%POLICYID%id%";   

        public String ScheduleId { get; set; }
        public String PolicyId { get; set; }
        public String ActivityType { get; set; }
        public String LogScript { get; set; }

        public String Name { get; set; }
        public String PolicyName { get; set; }
        public String Script { get; set; }
        public String LogDirectory { get; set; }

        public List<ScriptArgument> args = new List<ScriptArgument>();
        
        
        public LogObject(string logScript, String scheduleId, String policyId, String policyName, String activityType)
        {
            // Nulls become String.Empty so that policyId.Replace below has a string to work on and
            // every stored identifier is non-null.
            scheduleId = (scheduleId == null ? String.Empty : scheduleId);
            policyId = (policyId == null ? String.Empty : policyId);
            policyName = (policyName == null ? String.Empty : policyName);
            activityType = (activityType == null ? String.Empty : activityType);
            LogScript = logScript;
            // Dashes are stripped from the id only; for example, policyName "Backup" and policyId
            // "ab-12" give "Backup-ab12" before ValidFileName is applied.
            Name = StringUtils.ValidFileName(String.Format("{0}-{1}", policyName, policyId.Replace("-", "")));
            ScheduleId = scheduleId;
            PolicyId = policyId;
            ActivityType = activityType;
            PolicyName = policyName;

            // The directory is read from configuration once per object; Directory.CreateDirectory
            // also creates any missing parent folders.
            LogDirectory = GVCommon.PrileFenConfiguration.LogDirectory;

            if (!Directory.Exists(LogDirectory))
                Directory.CreateDirectory(LogDirectory);

        }

        public void SubstituteParameters()
        {
            try
            {
                // The log file placeholder becomes the log directory joined with Name; the other
                // placeholders take the stored values directly, and Replace swaps every
                // occurrence. A null LogScript throws here and is rethrown with the step prefix.
                LogScript = LogScript.Replace(ID_LOGFILE, Path.Combine(LogDirectory, Name));
                LogScript = LogScript.Replace(ID_ACTIVITYTYPE, ActivityType);
                LogScript = LogScript.Replace(ID_LOGPOLICYNAME, PolicyName);
                LogScript = LogScript.Replace(ID_SCHEDULEID, ScheduleId);
                LogScript = LogScript.Replace(ID_POLICYID, PolicyId);
               
            }
            catch (Exception e)
            {
                throw new Exception("Logging Substitute Parameters " + e.Message);
            }
        }

        public void SubstituteLogStatements()
        {
            try
            {
                // Matches "Log(", optional spaces, a level digit from 1 to 3, a comma, optional
                // spaces, then everything up to the first ")". For example, Log(2, "copied")
                // becomes write-log -level 2 -info "copied". Levels 0 or 4 are left untouched, and
                // text containing ")" is cut at that point.
                String pattern = "Log" + Regex.Escape("(") + "\\s*([1-3]),\\s*([^)]*)\\s*" + Regex.Escape(")");
                Script = Regex.Replace(Script, pattern, "write-log -level ${1} -info ${2}");
            }
            catch (Exception e)
            {
                throw new Exception("Logging SubstituteLogStatements" + e.Message);
            }
        }

    }
}
