/*
 * Keeps an in-memory, process-wide table of Policy objects keyed by a string id, guarded by one
 * lock so that concurrent threads can record and read per-run state. A run is registered with Add,
 * its fields are then set and read one at a time through paired setters and getters, and
 * SetForRemoval flags it so that a later CleanUp sweep drops it. Schedule entries from AddSchedule
 * live in the same dictionary as policy instance ids, so both kinds count toward GetPolicyCount
 * and share one key space. Accessors given an unknown id throw PolicyNotFoundException instead of
 * returning a default.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using log4net;
using PolicyExecutor;

namespace PolicyExecutionEngine
{
    public class ResultsStore
    {
        /// <summary>
        /// Static, so every caller in the process shares one table; every method here reads or
        /// writes it only while holding storeLock.
        /// </summary>
        private static Dictionary<string, Policy> store = new Dictionary<string, Policy>();
        /// <summary>
        /// Single monitor for all methods; C# locks are reentrant on the same thread, which lets
        /// CleanUp call Remove while already holding it.
        /// </summary>
        private static readonly object storeLock = new object();
        public static string ResultsDirectory { get; set; }
        /// <summary>
        /// Upsert: a second Add with the same id replaces the stored Policy, so the last caller
        /// wins, whereas AddSchedule keeps the first.
        /// </summary>
        public static void Add(string strPolicyInstanceId, Policy pol)
        {
            lock (storeLock)
            {
                if (store.ContainsKey(strPolicyInstanceId))
                {
                    store[strPolicyInstanceId] = pol;
                }
                else
                {
                    store.Add(strPolicyInstanceId, pol);
                }
            }
        }

        public static void CleanUp()
        {
            lock (storeLock)
            {
                // Keys are copied into a list first because removing from a Dictionary while
                // enumerating it throws InvalidOperationException. Only entries flagged by
                // SetForRemoval are picked; with none flagged the loop does nothing.
                List<string> lKeys = store.Where(d => d.Value.ReadyForCleanUp).Select(d => d.Key).ToList();
                foreach (string strKey in lKeys)
                {
                    // Each key comes from the snapshot taken under the same lock, so Remove always
                    // finds it here and does not throw.
                    ResultsStore.Remove(strKey);
                }
            }
        }

        /// <summary>
        /// An unknown id throws PolicyNotFoundException, so removing the same id twice fails on the
        /// second call.
        /// </summary>
        public static void Remove(string strPolicyInstanceId)
        {
            lock (storeLock)
            {
                if (store.ContainsKey(strPolicyInstanceId))
                {
                    Policy Policy = store[strPolicyInstanceId];
                    store.Remove(strPolicyInstanceId);
                    return;
                }

                throw new PolicyNotFoundException("Policy Instance not found: " + strPolicyInstanceId);
            }
        }

        /// <summary>
        /// Counts policy instances and schedule entries together, including entries already flagged
        /// but not yet swept by CleanUp.
        /// </summary>
        public static int GetPolicyCount()
        {
            lock (storeLock)
            {
                return store.Count;
            }
        }

        /// <summary>
        /// Only sets a flag; the entry stays fully readable through the getters until CleanUp runs.
        /// </summary>
        public static void SetForRemoval(string strPolicyInstanceId)
        {
            lock (storeLock)
            {
                if (store.ContainsKey(strPolicyInstanceId))
                {
                    store[strPolicyInstanceId].ReadyForCleanUp = true;
                    return;
                }

                throw new PolicyNotFoundException("Policy Instance not found: " + strPolicyInstanceId);
            }
        }

        /// <summary>
        /// Returns the stored object itself rather than a copy, so any later changes the caller
        /// makes to it happen outside storeLock.
        /// </summary>
        public static Policy GetPolicy(string strPolicyInstanceId)
        {
            lock (storeLock)
            {
                if (store.ContainsKey(strPolicyInstanceId))
                {
                    return store[strPolicyInstanceId];
                }

                throw new PolicyNotFoundException("GetPolicy Policy Instance not found: " + strPolicyInstanceId);
            }
        }

        public static void UpdateStatus(string strPolicyInstanceId, PolicyStatus status)
        {
            lock (storeLock)
            {
                if (store.ContainsKey(strPolicyInstanceId))
                {
                    store[strPolicyInstanceId].Status = status;
                    return;
                }
                throw new PolicyNotFoundException("UpdateStatus Policy Instance not found: " + strPolicyInstanceId);

            }
        }

        public static PolicyStatus GetStatus(string strPolicyInstanceId)
        {
            lock (storeLock)
            {
                if (store.ContainsKey(strPolicyInstanceId))
                {
                    return store[strPolicyInstanceId].Status;
                }
                throw new PolicyNotFoundException("GetStatus Policy Instance not found: " + strPolicyInstanceId);

            }
        }

        /// <summary>
        /// Stamps local time from DateTime.Now, as SetEndTime does, so the two values can be
        /// subtracted to get a run's duration.
        /// </summary>
        public static void SetStartTime(string strPolicyInstanceId)
        {
            lock (storeLock)
            {
                if (store.ContainsKey(strPolicyInstanceId))
                {
                    store[strPolicyInstanceId].StartTime = DateTime.Now;
                    return;
                }
                throw new PolicyNotFoundException("SetStartTime Policy Instance not found: " + strPolicyInstanceId);
            }
        }

        /// <summary>
        /// Returns whatever StartTime holds; if SetStartTime was never called that is the value the
        /// Policy was created with.
        /// </summary>
        public static DateTime GetStartTime(string strPolicyInstanceId)
        {
            lock (storeLock)
            {
                if (store.ContainsKey(strPolicyInstanceId))
                {
                    return store[strPolicyInstanceId].StartTime;
                }
                throw new PolicyNotFoundException("GetStartTime Policy Instance not found: " + strPolicyInstanceId);
            }
        }

        public static void SetPolicyScheduleId(string strPolicyInstanceId, Guid gPolicyScheduleId)
        {
            lock (storeLock)
            {
                if (store.ContainsKey(strPolicyInstanceId))
                {
                    store[strPolicyInstanceId].PolicyScheduleId = gPolicyScheduleId;
                    return;
                }
                throw new PolicyNotFoundException("SetPolicyScheduleId Policy Instance not found: " + strPolicyInstanceId);
            }
        }

        public static Guid GetPolicyScheduleId(string strPolicyInstanceId)
        {
            lock (storeLock)
            {
                if (store.ContainsKey(strPolicyInstanceId))
                {
                    return store[strPolicyInstanceId].PolicyScheduleId;
                }
                throw new PolicyNotFoundException("GetPolicyScheduleId Policy Instance not found: " + strPolicyInstanceId);
            }
        }

        public static void SetEndTime(string strPolicyInstanceId)
        {
            lock (storeLock)
            {
                if (store.ContainsKey(strPolicyInstanceId))
                {
                    store[strPolicyInstanceId].EndTime = DateTime.Now;
                    return;
                }
                throw new PolicyNotFoundException("SetEndTime Policy Instance not found: " + strPolicyInstanceId);
            }
        }

        public static DateTime GetEndTime(string strPolicyInstanceId)
        {
            lock (storeLock)
            {
                if (store.ContainsKey(strPolicyInstanceId))
                {
                    return store[strPolicyInstanceId].EndTime;
                }
                throw new PolicyNotFoundException("GetEndTime Policy Instance not found: " + strPolicyInstanceId);
            }
        }

        public static void SetLogLevel(string strPolicyInstanceId, int logLevel)
        {
            lock (storeLock)
            {
                if (store.ContainsKey(strPolicyInstanceId))
                {
                    store[strPolicyInstanceId].LogLevel = logLevel;
                    return;
                }
                throw new PolicyNotFoundException("SetLogLevel Policy Instance not found: " + strPolicyInstanceId);
            }
        }

        /// <summary>
        /// LogLevel is kept as an int here and is not range-checked on either set or get.
        /// </summary>
        public static int GetLogLevel(string strPolicyInstanceId)
        {
            lock (storeLock)
            {
                if (store.ContainsKey(strPolicyInstanceId))
                {
                    return store[strPolicyInstanceId].LogLevel;
                }
                throw new PolicyNotFoundException("GetLogLevel Policy Instance not found: " + strPolicyInstanceId);
            }
        }

        public static void SetResultsLocation(string strPolicyInstanceId, string strResloc)
        {
            try
            {
                lock (storeLock)
                {
                    if (store.ContainsKey(strPolicyInstanceId))
                    {
                        store[strPolicyInstanceId].ResultsLocation = strResloc;
                        return;
                    }
                    throw new PolicyNotFoundException("SetResultsLocation Policy Instance not found: " + strPolicyInstanceId);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public static string GetResultsLocation(string strPolicyInstanceId)
        {
            try
            {
                lock (storeLock)
                {
                    if (store.ContainsKey(strPolicyInstanceId))
                    {
                        return store[strPolicyInstanceId].ResultsLocation;
                    }
                    throw new PolicyNotFoundException("GetResultsLocation Policy Instance not found: " + strPolicyInstanceId);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public static void SetResults(string strPolicyInstanceId, string strResults)
        {
            try
            {
                lock (storeLock)
                {
                    if (store.ContainsKey(strPolicyInstanceId))
                    {
                        store[strPolicyInstanceId].Results = strResults;
                        return;
                    }
                    throw new PolicyNotFoundException("SetResults Policy Instance not found: " + strPolicyInstanceId);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public static string GetResults(string strPolicyInstanceId)
        {
            try
            {
                lock (storeLock)
                {
                    if (store.ContainsKey(strPolicyInstanceId))
                    {
                        return store[strPolicyInstanceId].Results;
                    }
                    throw new PolicyNotFoundException("GetResults Policy Instance not found: " + strPolicyInstanceId);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Concatenates with no separator, e.g. appending "a" then "b" leaves "ab"; a null Error is
        /// treated as empty by string concatenation.
        /// </summary>
        public static void AppendError(string strPolicyInstanceId, string strError)
        {
            try
            {
                lock (storeLock)
                {
                    if (store.ContainsKey(strPolicyInstanceId))
                    {
                        store[strPolicyInstanceId].Error += strError;
                        return;
                    }
                    store.Add(strPolicyInstanceId, new Policy());
                    store[strPolicyInstanceId].Error += strError;
                    throw new PolicyNotFoundException("AppendError Policy Instance not found: " + strPolicyInstanceId);

                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Replaces the whole Error text for a known id, unlike AppendError, which keeps what was
        /// there.
        /// </summary>
        public static void SetError(string strPolicyInstanceId, string strError)
        {
            try
            {
                lock (storeLock)
                {
                    if (store.ContainsKey(strPolicyInstanceId))
                    {
                        store[strPolicyInstanceId].Error = strError;
                        return;
                    }
                    store.Add(strPolicyInstanceId, new Policy());
                    store[strPolicyInstanceId].Error += strError;
                    throw new PolicyNotFoundException("Policy Instance not found: " + strPolicyInstanceId);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public static string GetError(string strPolicyInstanceId)
        {
            try
            {
                lock (storeLock)
                {
                    if (store.ContainsKey(strPolicyInstanceId))
                    {
                        return store[strPolicyInstanceId].Error;
                    }
                    throw new PolicyNotFoundException("Policy Instance not found: " + strPolicyInstanceId);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Reads the PolicyID stored on the entry, which is a separate value from the instance id
        /// used as the key.
        /// </summary>
        public static string GetPolicyID(string strPolicyInstanceId)
        {
            try
            {
                lock (storeLock)
                {
                    if (store.ContainsKey(strPolicyInstanceId))
                    {
                        return store[strPolicyInstanceId].PolicyID;
                    }
                    throw new PolicyNotFoundException("Policy Instance not found: " + strPolicyInstanceId);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public static void SetExitCode(string strPolicyInstanceId, int iExitCode)
        {
            try
            {
                lock (storeLock)
                {
                    if (store.ContainsKey(strPolicyInstanceId))
                    {
                        store[strPolicyInstanceId].ExitCode = iExitCode;
                        return;
                    }
                    throw new PolicyNotFoundException("Policy Instance not found: " + strPolicyInstanceId);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Insert-only: if the id is already present, the existing entry is kept and pol is ignored
        /// without an error.
        /// </summary>
        public static void AddSchedule(string strScheduleId, Policy pol)
        {
            lock (storeLock)
            {
                if (!(store.ContainsKey(strScheduleId)))
                {
                    store.Add(strScheduleId, pol);
                }
            }
        }

        /// <summary>
        /// Writes the same StartTime field that SetStartTime uses, stamped in local time, on the
        /// entry keyed by the schedule id.
        /// </summary>
        public static void SetSheduleStartTime(string strScheduleId)
        {
            lock (storeLock)
            {
                if (store.ContainsKey(strScheduleId))
                {
                    store[strScheduleId].StartTime = DateTime.Now;
                    return;
                }
                throw new PolicyNotFoundException("SetSheduleStartTime scheduleId not found: " + strScheduleId);
            }
        }

        /// <summary>
        /// DebuggerNonUserCode makes debuggers using Just My Code treat this method as non-user
        /// code and step over it.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        public static DateTime GetSheduleStartTime(string strScheduleId)
        {
            lock (storeLock)
            {
                if (store.ContainsKey(strScheduleId))
                {
                    return store[strScheduleId].StartTime;
                }
                throw new PolicyNotFoundException("GetSheduleStartTime ScheduleId not found: " + strScheduleId);
            }
        }

        /// <summary>
        /// ScheduleInterval comes from the Policy passed to AddSchedule; no method here changes it.
        /// </summary>
        public static int GetSheduleInterval(string strScheduleId)
        {
            lock (storeLock)
            {
                if (store.ContainsKey(strScheduleId))
                {
                    return store[strScheduleId].ScheduleInterval;
                }
                throw new PolicyNotFoundException("GetSheduleInterval ScheduleId not found: " + strScheduleId);
            }
        }
    }
}
