/*
 * Assigns a value to a workflow variable by running a script step and then writing the value it
 * returns into the matching property of the workflow's data context. CacheMetadata checks the
 * target name at design time, and checks the value text as well when VariableType is string,
 * number or date. Execute builds a list of ScriptArgument entries and runs it with ExecuteDebug.
 * It then takes the Result of the ValueOut entry, converts it according to VariableType, and
 * stores it in every data-context property whose name matches the target.
 */
using System;
using System.Collections.Generic;
using System.Activities;
using System.ComponentModel;
using System.Management.Automation;
using GVCommon;

namespace PolicyExecutor
{
    /// <summary>
    /// Activity that assigns a value to a workflow variable.
    /// </summary>
    public sealed class Assignment : ScriptActivity
    {
        public Assignment()
        {
            DisplayName = Activity_ResourceText.Assignment_DisplayName;

        }

        /// <summary>
        /// Execute passes this value to the script, but it finds the property to write from
        /// VariableName_DisplayArg, not from this argument.
        /// </summary>
        public InArgument<string> VariableName { get; set; }
        public string VariableName_DisplayArg { get; set; }

        /// <summary>
        /// When false, Execute overwrites Value with the literal Value_DisplayArg text before the
        /// script runs.
        /// </summary>
        public InArgument<bool> IsLinked { get; set; }

        /// <summary>
        /// Compared case-sensitively with "string", "number" and "date". Any other text gets no
        /// value check at design time and is stored as text at run time.
        /// </summary>
        public string VariableType { get; set; }

        public InArgument<object> Value { get; set; }
        public string Value_DisplayArg { get; set; }
        public InArgument<object> Value_Item { get; set; }
        public string Value_ItemProp { get; set; }

        public OutArgument<object> ValueOut { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            ValidateRequiredString(metadata, Activity_ResourceText.Assignment_IP_VariableName_Label, this.VariableName_DisplayArg);

            // A null or unrecognised VariableType validates only the variable name.
            if ("string".Equals(this.VariableType))
                ValidateRequiredString(metadata, Activity_ResourceText.Assignment_IP_Value_Label, this.Value_DisplayArg);
            else if ("number".Equals(this.VariableType))
                ValidateRequiredNumber(metadata, Activity_ResourceText.Assignment_IP_Value_Label, this.Value_DisplayArg, this.Value);
            else if ("date".Equals(this.VariableType))
                ValidateRequiredDate(metadata, Activity_ResourceText.Assignment_IP_Value_Label, this.Value_DisplayArg, this.Value);
        }


        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstArgs = new List<ScriptArgument>();
            // Emptied first so that nothing left in m_dicRunParameters from an earlier Execute
            // remains before this run's arguments are added.
            m_dicRunParameters.Clear();

            if (!this.IsLinked.Get(context))
            {
                this.Value.Set(context, this.Value_DisplayArg);
            }

            lstArgs.Add(new ScriptArgument("Value", this.Value_ItemProp, typeof(object), this.Value.Get(context), this.Value.Direction.ToString(), true));
            AddLinkedOjbect("Value", this.Value_Item.Get(context));

            lstArgs.Add(new ScriptArgument("VariableName", typeof(string), this.VariableName.Get(context), this.VariableName.Direction.ToString(), true));            

            lstArgs.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));
            // Held in sa because its Result is read after ExecuteDebug returns. ShowValue is
            // turned off for this entry only.
            ScriptArgument sa = new ScriptArgument("ValueOut", typeof(object), context, this.ValueOut, false);
            sa.ShowValue = false;
            lstArgs.Add(sa);

            ExecuteDebug(lstArgs);

            WorkflowDataContext dataContext = context.DataContext;
            dataContext.GetProperties();
            
            // The loop does not stop at the first match, so every property whose name matches is
            // written.
            foreach (var item in dataContext.GetProperties())
            {
                // The target name is what SubstringAfter yields for VariableName_DisplayArg and
                // "."; it is compared case-sensitively with each property name.
                if (StringUtils.SubstringAfter(this.VariableName_DisplayArg, ".").Equals(((PropertyDescriptor)item).Name))
                {
                    if ("date".Equals(this.VariableType))
                    {
                        // Convert.ToDateTime turns a null result into DateTime.MinValue. If the
                        // text cannot be parsed, the exception is caught and the variable keeps
                        // its old value.
                        try
                        {
                            ((System.ComponentModel.PropertyDescriptor)item).SetValue(dataContext, Convert.ToDateTime((sa.Result)));
                        }
                        catch (Exception) { }
                    }
                    else if ("number".Equals(this.VariableType))
                    {
                        try
                        {
                            ((System.ComponentModel.PropertyDescriptor)item).SetValue(dataContext, Convert.ToDouble((sa.Result)));
                        }
                        catch (Exception) { }
                    }
                    else
                    {
                        // Non-string results are stored as their ToString text; a null result
                        // is stored as null.
                        if (sa.Result == null || sa.Result is string)
                            ((System.ComponentModel.PropertyDescriptor)item).SetValue(dataContext, sa.Result);
                        else
                            ((System.ComponentModel.PropertyDescriptor)item).SetValue(dataContext, sa.Result.ToString());
                    }
                }
            }
        }
    }
}
