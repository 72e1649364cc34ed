/*
 * Turns a freshly collected results document into a change set measured against the results stored
 * earlier for the same task. GetDifferences selects result elements by XPath and reads the
 * previous results through Cache at the path from GetPath. It pairs both sets with the subclass's
 * KeySelector via ToDictionary and uses AreEqual to spot changed entries. Compared elements are
 * stamped with a ResultState of Add, Modify or Remove and written inside a task element that
 * copies the task's attributes. ResultsToWrite is left holding the current results for storing,
 * unless DoNotCache is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using log4net;
using PolicyExecutor;

namespace PolicyExecutionEngine.ResultsCache
{
    public abstract class BaseCacheHandler
    {
        public const string ResultsCacheFolderName = "Results";
        public const string ResultStateAttributeName = "ResultState";
        public const string TaskElementName = "task";
        public const string FileExtFormat = @"{0}\{1}";

        protected static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public BaseCacheHandler(string xpathExpression, string taskResultsName, string taskName, Guid taskId)
        {
            XPathExpression = xpathExpression;
            TaskNameAttribute = taskResultsName;
            Properties = new List<ObjectProperty>();
            TaskName = taskName;
            TaskId = taskId;
            AttributesToIgnoreForCacheCompare = new List<String>();
            // ResultState is always ignored in comparisons because GetDifferences stamps it onto
            // the very elements it compares, so it must not count as a change.
            AttributesToIgnoreForCacheCompare.Add(ResultStateAttributeName);
        }

        public bool DoNotCache { get; set; }

        public string XPathExpression { get; set; }

        public string TaskNameAttribute { get; set; }

        public string TaskName { get; set; }

        public List<ObjectProperty> Properties { get; set; }

        /// <summary>
        /// Maps a result element to the identity used to pair previous and current results. It is
        /// invoked only when both sets are compared, so a handler that never reaches that branch
        /// can leave it unset.
        /// </summary>
        public abstract Func<XElement, string> KeySelector { get; set; }

        public Policy Policy { get; private set; }

        public XElement LatestResults { get; private set; }

        public List<string> AttributesToIgnoreForCacheCompare { get; set; }

        public Guid TaskId { get; set; }

        public IEnumerable<XElement> ResultsToWrite { get; set; }

        public virtual string GetPath()
        {
            logger.Debug("GetPath");
            try
            {
                // Produces "<folder>\<TaskId>", with the GUID in its default hyphenated form. Any
                // failure is logged and rethrown.
                return string.Format(FileExtFormat, Cache.GetFolderPath(), TaskId);
            }
            catch(Exception ex)
            {
                logger.ErrorFormat("GetPath: {0}", ex.Message);
                throw ex;
            }
        }

        protected string GetAttributeValue(XElement element, string attributeName, bool reportNonExistentAttribute)
        {
            return element.GetAttributeValue(attributeName, reportNonExistentAttribute, GetType().Name);
        }

        private string SanitizeString(string value)
        {
            logger.Debug("SanitizeString");
            try
            {
                // The pattern is a verbatim string, so this removes the literal text
                // backslash-r-backslash-n, not real carriage-return or line-feed characters.
                return value.Replace(@"\r\n", "");
            }
            catch (Exception ex)
            {
                logger.ErrorFormat("SanitizeString: {0}", ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Returns XML with the required change operation flags
        /// </summary>
        /// <param name="latestXml"></param>
        /// <param name="policy"></param>
        /// <returns></returns>
        public string GetDifferences(XElement latestXml, Policy policy)
        {
            // Returns null when no task or no results are found, when custom-view results are
            // present for another handler, when nothing changed, or when any exception occurs.
            // Otherwise it returns the task XML on a single line.
            logger.Debug("GetDifference");

            try
            {
                // Stored before any early return. ResultsToWrite is reset so a value left from an
                // earlier call never survives this one.
                LatestResults = latestXml;
                Policy = policy;
                ResultsToWrite = null;
                
                bool writeEndElementTag = false;
                StringBuilder sb = new StringBuilder();

                XElement lastTask;
                IEnumerable<XElement> results;
                if (!String.IsNullOrEmpty(TaskNameAttribute))
                {
                    // With a task name, matches are gathered from every top-level task whose name
                    // attribute equals it. For example, two tasks named "X" yield both tasks'
                    // matches concatenated, and the first of them supplies the wrapper attributes.
                    var xpath = String.Format("task[@name=\"{0}\"]", TaskNameAttribute);
                    IEnumerable<XElement> tasks = latestXml.XPathSelectElements(xpath);
                    lastTask = tasks.FirstOrDefault();
                    if (lastTask == null)
                    {
                        return null;
                    }
                    results = new List<XElement>();
                    foreach (XElement task in tasks)
                    {
                        results = results.Concat(task.XPathSelectElements(XPathExpression));
                    }
                }
                else
                {
                    results = latestXml.XPathSelectElements(XPathExpression);
                    if (results.Count() == 0)
                    {
                        return null;
                    }
                    // Without a task name, the task is taken to be the grandparent of the first
                    // result, which fits a path such as outputArgs/object under a task. The name
                    // check below rejects any other shape.
                    lastTask = results.First().Parent.Parent;
                }


                if (String.Compare(lastTask.Name.LocalName, BaseCacheHandler.TaskElementName, true) != 0)
                {
                    // The outer catch handles this, so a wrong shape is logged and the method
                    // returns null.
                    throw new Exception("Task not found");
                }

                //ignore other results that may exist if we're using a custom view
                CollectCustomViews cusViews = new CollectCustomViews();
                // Whenever custom-view results exist anywhere in the document, every other handler
                // returns nothing. The custom-view handler itself is exempt because its own
                // expression matches.
                if (XPathExpression != cusViews.XPathExpression && latestXml.XPathSelectElements(cusViews.XPathExpression).Count() > 0)
                {
                    return null;
                }
                //End ignore other results for custom views

                XmlWriterSettings writerSettings = new XmlWriterSettings();
                writerSettings.OmitXmlDeclaration = true;
                writerSettings.Indent = false;
                writerSettings.NewLineHandling = NewLineHandling.Replace;
                // No indentation and an empty newline string keep the writer's own output on one
                // line. Raw result text goes through SanitizeString instead.
                writerSettings.NewLineChars = String.Empty;

                using (var xmlWriter = XmlWriter.Create(sb, writerSettings))
                {
                    xmlWriter.WriteStartElement(BaseCacheHandler.TaskElementName);

                    //add the properties to the task element
                    foreach (var taskAttribute in lastTask.Attributes())
                    {
                        // Every attribute of the task, its name included, is copied onto the
                        // output wrapper.
                        xmlWriter.WriteAttributeString(taskAttribute.Name.LocalName, taskAttribute.Value);
                    }
                    //end add the properties to the task element

                    string resultsFilePath = GetPath();
                    IEnumerable<XElement> prevResults = null;
                    bool prevResultsRead = false;
                    if (Cache.CacheFileExists(resultsFilePath))
                    {
                        try
                        {
                            prevResults = Cache.ReadFile(this);
                            // A read failure is swallowed and treated like a missing file, so the
                            // full current results are sent instead.
                            prevResultsRead = true;
                        }
                        catch
                        {
                            prevResultsRead = false;
                        }
                    }

                    //if there are no known previous results just write the current results
                    if (DoNotCache || (!DoNotCache && !prevResultsRead))
                    {
                        // This branch runs when DoNotCache is set or no previous results were
                        // read. Every current result is written as is, with no ResultState, and
                        // ResultsToWrite is filled only when caching is on.
                        if (results.Count() == 0)
                        {
                            return null;
                        }
                        if (!DoNotCache)
                        {
                            ResultsToWrite = results;
                        }
                        foreach (var result in results)
                        {
                            xmlWriter.WriteRaw(SanitizeString(result.ToString()));
                        }
                        writeEndElementTag = true;
                    } //else: compare results to see which ones are new, which ones have changed and which ones no longer exist
                    else
                    {
                        //set results to write for the cache
                        ResultsToWrite = results;
                        // Pairing is by key alone. For example, key A in both sets with different
                        // attribute values becomes a Modify rather than a Remove plus an Add.
                        Dictionary<string, XElement> prevKnownResults = ToDictionary(prevResults);
                        Dictionary<string, XElement> latestResults = ToDictionary(results);

                        foreach (KeyValuePair<string, XElement> keyValue in prevKnownResults)
                        {
                            XElement element;
                            if (!latestResults.TryGetValue(keyValue.Key, out element))
                            {
                                // A key present before but absent now: the previous element is
                                // marked Remove and written, so the output carries the old values.
                                keyValue.Value.SetAttributeValue(ResultStateAttributeName, (byte)ChangeOperation.Remove);
                                xmlWriter.WriteRaw(SanitizeString(keyValue.Value.ToString()));
                                writeEndElementTag = true;
                            }
                            else
                            {
                                if (!AreEqual(keyValue.Value, element))
                                {
                                    // The marked element belongs to the latest document and to
                                    // ResultsToWrite, so the ResultState attribute stays on it
                                    // after this call.
                                    element.SetAttributeValue(ResultStateAttributeName, (byte)ChangeOperation.Modify);
                                    xmlWriter.WriteRaw(SanitizeString(element.ToString()));
                                    writeEndElementTag = true;
                                }
                            }
                        }

                        foreach (KeyValuePair<string, XElement> keyValue in latestResults)
                        {
                            XElement element;
                            if (!prevKnownResults.TryGetValue(keyValue.Key, out element))
                            {
                                // Keys found only in the current set become Add. Keys that match
                                // and compare equal are never written.
                                keyValue.Value.SetAttributeValue(ResultStateAttributeName, (byte)ChangeOperation.Add);
                                xmlWriter.WriteRaw(SanitizeString(keyValue.Value.ToString()));
                                writeEndElementTag = true;
                            }                                
                        }
                    }
                    xmlWriter.WriteEndElement();
                    xmlWriter.Flush();
                    // The wrapper is always closed, but the XML is returned only when at least one
                    // result was written, so an empty task element yields null.
                    if (writeEndElementTag)
                    {
                        return sb.ToString();
                    }
                    return null;
                }
            }
            catch(Exception ex)
            {
                logger.ErrorFormat("Handle: {0}", ex.Message);
                return null;
            }
        }

        private Dictionary<string, XElement> ToDictionary(IEnumerable<XElement> policyResults)
        {
            logger.Debug("ToDictionary");
            try
            {
                // For each key, the first element seen wins. Later duplicates are dropped and only
                // logged, so they never appear as adds, changes or removals.
                Dictionary<string, XElement> dictionary = new Dictionary<string, XElement>();
                string key;
                foreach (XElement result in policyResults)
                {
                    key = KeySelector.Invoke(result);
                    if (!dictionary.ContainsKey(key))
                    {
                        dictionary.Add(key, result);
                    }
                    else
                    {
                        logger.InfoFormat("Duplicate found for {0}", TaskName);
                    }
                }
                return dictionary;
            }
            catch (Exception ex)
            {
                logger.ErrorFormat("ToDictionary: {0}", ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Compares only attribute values, in document order and ignoring case; attribute names,
        /// child elements and text are not compared. For example, a="X" b="y" gives "X:y:", which
        /// equals b="x" a="Y" giving "x:Y:", but the same values in swapped order do not match.
        /// </summary>
        private bool AreEqual(XElement one, XElement two)
        {
            // Names are matched in their full form, so an attribute in a namespace is skipped only
            // if the list holds its "{namespace}local" name.
            var filteredOneAttributes = one.Attributes()
                .Where(x => !this.AttributesToIgnoreForCacheCompare.Contains(x.Name.ToString()));
            var filteredTwoAttributes = two.Attributes()
                .Where(x => !this.AttributesToIgnoreForCacheCompare.Contains(x.Name.ToString()));

            string oneValue = String.Empty;
            string twoValue = String.Empty;
            foreach (var value in filteredOneAttributes)
            {
                string sValue = (string)value;
                oneValue += String.Format("{0}:", sValue);
            }
            foreach (var value in filteredTwoAttributes)
            {
                string sValue = (string)value;
                twoValue += String.Format("{0}:", sValue);
            }
            return String.Compare(oneValue, twoValue, true) == 0;
        }
    }
}
