using System;
using System.Collections;
using System.Collections.Generic;
using System.Management.Automation;
using PolicyExecutor;
using PolicyExecutionEngine;

namespace PolicyExecutionEngine
{
    /// <summary>
    /// Handles how results are managed.
    /// </summary>
    public interface IResultsHandler
    {
        /// <summary>
        /// Folder the results are written to.
        /// </summary>
        string ResultsDirectory { get; set; }
        /// <summary>
        /// The list of results.
        /// `ICollection<PSObject>` is used instead of `PSObject` because Exchange 64 bit CmdLets return 
        /// `System.Collections.ObjectModel.Collection<System.Management.Automation.PSObject>` 
        /// instead of `Array<PSObject>`
        /// </summary>
        List<ICollection<PSObject>> Results { get; set; }
        string FileName { get; set; }
        /// <summary>
        /// Returns the string representation of the results list.
        /// Should not be used except in passing the results list off to a CAM module.
        /// </summary>
        string ResultString { get; }
        /// <summary>
        /// Derived classes write out the results list.
        /// The details of write out is not a consideration here.
        /// </summary>
        void Write();
        /// <summary>
        /// Writes the results of a single script element.
        /// </summary>
        void OutputObjectResults(global::PolicyExecutor.ScriptElement se);
        /// <summary>
        /// Clears out the results list.
        /// </summary>
        void Clear();

        /// <summary>
        /// The policy whose results are handled.
        /// </summary>
        Policy Policy { get; set; }

        /// <summary>
        /// Writes the results to FileName.
        /// </summary>
        void WriteFile();
    }
}
