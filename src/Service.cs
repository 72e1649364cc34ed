/*
 * A plain data holder for one service, with five string properties and an empty constructor.
 */
using System.Activities;           // for DisplayName
using System.ComponentModel;
using System.Windows.Markup;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.Services;
using System.Management.Automation;
using System.Transactions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;
using PolicyExecutionEngine;
using GVCommon;
using ICSharpCode.SharpZipLib.Zip;

namespace PolicyExecutor
{
    public class Service
    {

        public Service()
        {
        }

        public string SystemName { get; set; }
        public string DisplayName { get; set; }
        public string StartMode { get; set; }
        public string State { get; set; }
        public string PathName { get; set; }
    }

}
