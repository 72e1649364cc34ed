/*
 * Extends ScriptArgument with a UniqueName. It is built either from a raw name, type, value,
 * direction and required flag, or by copying those five values from an existing ScriptArgument.
 */
using System;
using System.Activities;
using GVCommon;
using System.Management.Automation;
using PolicyExecutor;

namespace PolicyExecutor
{
    public class LinkedArgument : ScriptArgument
    {
        public string UniqueName { get; set; }
        public LinkedArgument()
       {
       }

        public LinkedArgument(string strUniqueName ,string strName , System.Type tType, object objValue,  string strDirection , bool bIsRequired)
        : base(strName,tType ,  objValue,  strDirection , bIsRequired)
        {
            UniqueName = strUniqueName;
        }
        /// <summary>
        /// Only Name, type, Value, Direction and IsRequired are carried over. LinkedPropertyName,
        /// Members, Arg and ShowValue keep their defaults, and the base constructor attaches a new
        /// formatter when the copied Direction is Out or InOut.
        /// </summary>
        public LinkedArgument(ScriptArgument sa,string strUniqueName)
            : base(sa.Name, sa.type ,  sa.Value, sa.Direction , sa.IsRequired )
        {
            UniqueName = strUniqueName;
        }

    }
}
