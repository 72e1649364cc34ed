/*
 * Attaches and detaches SQL Server databases through a Windows-authenticated connection to master
 * on the named server. Both operations clear the shared resultMessages list and collect server
 * info messages into it through conn_InfoMessage. They also record any exception text there, then
 * turn a failure into a plain Exception whose message joins the collected texts. Because the list
 * lives on the instance and is cleared at the start of each call, results from one call last only
 * until the next.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;

namespace PolicyExecutor
{
    public class SqlUtils
    {

        /// <summary>
        /// Filled by conn_InfoMessage and the catch blocks; getResults hands out this same list,
        /// not a copy.
        /// </summary>
        private List<string> resultMessages = new List<string>();

        /// <summary>
        /// AttachDatabase
        /// Attaches the database specified at the management studio.
        /// </summary>
        /// <param name="serverName"></param>
        /// <param name="databaseName"></param>
        /// <param name="dataFile"></param>
        /// <param name="logFile"></param>
        public void AttachDatabase(string serverName, string databaseName, string dataFile, string logFile)
        {
            resultMessages.Clear();
            string connectionString = string.Format("Server={0};Database=master;Integrated Security=True;Connection Timeout=600", serverName);
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                conn.InfoMessage += new SqlInfoMessageEventHandler(conn_InfoMessage);
                //Error still appears in the exception after the infomessage
                conn.FireInfoMessageEventOnUserErrors = true;
                conn.Open();
                try
                {
                    StringBuilder attachcmd = new StringBuilder();

                    // A database name cannot be a parameter in this DDL, so it is bracket-quoted
                    // and the file paths escaped as literals, e.g. a]b becomes [a]]b] and O'x.mdf
                    // becomes O''x.mdf.
                    attachcmd.AppendFormat("CREATE DATABASE {0} ON", QuoteIdentifier(databaseName));
                    attachcmd.AppendFormat(" ( FILENAME = '{0}' )", EscapeLiteral(dataFile));
                    // With no log file the statement ends FOR ATTACH_REBUILD_LOG, letting the
                    // server build a new log; otherwise the given log file is named and FOR ATTACH
                    // is used.
                    if (string.IsNullOrEmpty(logFile))
                    {
                        attachcmd.Append(" FOR ATTACH_REBUILD_LOG");
                    }
                    else
                    {
                        attachcmd.AppendFormat(" LOG ON ( FILENAME = '{0}' )", EscapeLiteral(logFile));
                        attachcmd.Append(" FOR ATTACH");
                    }

                    SqlCommand attachDatabaseQuery = new SqlCommand(attachcmd.ToString(), conn);
                    attachDatabaseQuery.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    resultMessages.Add("Exception:" + ex.Message);
                }
                conn.Close();
            }
            // Any collected text, including purely informational messages routed through the
            // handler, makes the attach throw, since user errors arrive here as messages rather
            // than exceptions.
            List<string> results = getResults();
            if (results.Count > 0)
            {
                throw new Exception(getResultsMessage());
            }
        }

        /// <summary>
        /// DetachDatabase
        /// Detaches the database specified at the management studio.
        /// </summary>
        /// <param name="serverName"></param>
        /// <param name="databaseName"></param>
        /// <param name="updateStats"></param>
        public void DetachDatabase(string serverName, string databaseName, bool updateStats)
        {
            resultMessages.Clear();
            int ret = 0;
            string connectionString = string.Format("Server={0};Database=master;Integrated Security=True;Connection Timeout=600", serverName);
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                conn.InfoMessage += new SqlInfoMessageEventHandler(conn_InfoMessage);
                //User errors raise an exception here instead of an infomessage
                conn.FireInfoMessageEventOnUserErrors = false;
                conn.Open();
                try
                {
                    StringBuilder detachcmd = new StringBuilder();

                    detachcmd.Append("EXEC master.dbo.sp_detach_db @dbname = @databaseName");
                    // When updateStats is false, @skipchecks = 'true' tells sp_detach_db to skip
                    // updating statistics.
                    if (!updateStats)
                    {
                        detachcmd.Append(",@skipchecks ='true'");
                    }
                    SqlCommand detachDatabaseQuery = new SqlCommand(detachcmd.ToString(), conn);
                    // The name travels as a real parameter, so no quoting is needed; null is sent
                    // as an empty string.
                    detachDatabaseQuery.Parameters.AddWithValue("@databaseName", databaseName ?? string.Empty);
                    ret = detachDatabaseQuery.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    resultMessages.Add("Exception:" + ex.Message);
                    // -999 marks failure; only this catch sets it, so info messages alone never
                    // make a detach throw.
                    ret = -999;
                }
                conn.Close();
            }
            if (ret == -999)
            {
                throw new Exception(getResultsMessage());
            }
        }

        private static string QuoteIdentifier(string name)
        {
            // Doubles each closing bracket so the name cannot end the bracketed identifier early;
            // null yields [].
            return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
        }

        private static string EscapeLiteral(string value)
        {
            // Doubles single quotes for use inside a T-SQL string literal; null yields an empty
            // string.
            return (value ?? string.Empty).Replace("'", "''");
        }

        /// <summary>
        /// On attach it also collects user errors, because FireInfoMessageEventOnUserErrors is set there.
        /// </summary>
        private void conn_InfoMessage(object sender, SqlInfoMessageEventArgs e)
        {
            // Reads e.Errors[0], so it relies on each event carrying at least one error; the
            // severity class is only printed.
            Console.WriteLine("InfoMessage Handled Error Level-" + e.Errors[0].Class.ToString() + ":" + e.Message);
            resultMessages.Add(e.Message);
        }

        /// <summary>
        /// Joins the collected texts with no separator between them.
        /// </summary>
        public string getResultsMessage()
        {
            StringBuilder sb = new StringBuilder();
            foreach (string str in resultMessages)
            {
                sb.Append(str);
            }
            return sb.ToString();
        }

        public List<string> getResults()
        {
            return resultMessages;
        }
    }
}
