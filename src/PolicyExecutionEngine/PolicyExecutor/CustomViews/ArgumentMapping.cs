/*
 * Holds one mapping from a source output to a display name. BuildOutputParameterObject turns a
 * list of mappings into a dynamic object whose member names come from each DisplayName and whose
 * values are the mapped source values. It relies on BuildIdentifier to make each display name into
 * a C# identifier. Both static methods log on entry, log any exception's message and rethrow it.
 */
namespace PolicyExecutionEngine.PolicyExecutor.CustomViews
{
    using log4net;
    using System;
    using System.Collections.Generic;
    using System.Dynamic;
    using System.Text.RegularExpressions;
    using System.CodeDom.Compiler;
    using Microsoft.CSharp;
    using global::PolicyExecutor;
    

    public class ArgumentMapping : ICloneable
    {
        private const string Language = "CSharp";
        /// <summary>
        /// Matches every character outside ASCII letters and digits, so replacing the matches with
        /// nothing keeps only those.
        /// </summary>
        private const string ValidIdentifierRegEx = "[^A-Za-z0-9]";
       
        public Guid Id { get; set; }

        public string DisplayName { get; set; }
        public string SourceOutputParameter { get; set; }
        public string SourceOutputParameterDisplayName { get; set; }
        public string SourceOutputParameterValue { get; set; }
        public string SourceForEachLoopName { get; set; }

        public DataType SourceDataType { get; set; }

        public ArgumentMapping()
        {

        }

        public bool IsPartOfForEachLoop()
        {
            // A whitespace-only loop name still counts as being in a loop.
            return ! string.IsNullOrEmpty(this.SourceForEachLoopName);
        }


        /// <summary>
        /// Copies all seven properties into a new instance.
        /// </summary>
        public object Clone()
        {
            return new ArgumentMapping
            {
                SourceOutputParameter = SourceOutputParameter,
                SourceOutputParameterValue = SourceOutputParameterValue,
                DisplayName = DisplayName,
                Id = Id,
                SourceForEachLoopName = SourceForEachLoopName,
                SourceOutputParameterDisplayName = SourceOutputParameterDisplayName,
                SourceDataType = SourceDataType
            };
        }

        public static ExpandoObject BuildOutputParameterObject(IList<ArgumentMapping> mappings)
        {
            Logger.Info("BuildOutputParameterObject");
            try
            {
                ExpandoObject expando = new ExpandoObject();
                var expandoDictionary = (IDictionary<string, object>)expando;
                foreach (var mapping in mappings)
                {
                    var identifier = BuildIdentifier(mapping.DisplayName);
                    // Two display names that reduce to the same identifier, such as "Free Space"
                    // and "FreeSpace", make Add throw on the duplicate key.
                    expandoDictionary.Add(identifier, mapping.SourceOutputParameterValue);
                }
                return expando;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                throw;
                
            }
        }

        public static string BuildIdentifier(string identifier)
        {
            Logger.Info("BuildIdentifier");
            try
            {
                CodeDomProvider codeProvider = CodeDomProvider.CreateProvider(Language);
                identifier = Regex.Replace(identifier, ValidIdentifierRegEx, string.Empty);
                // After stripping, "Disk (C:)" becomes "DiskC"; CreateValidIdentifier then adjusts
                // names that are C# keywords. A null input makes Regex.Replace throw, which is
                // logged and rethrown.
                identifier = codeProvider.CreateValidIdentifier(identifier);

                return identifier;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                throw;
            }
        }

        private static readonly ILog Logger = LogManager.GetLogger(typeof(ArgumentMapping));
    }
}
