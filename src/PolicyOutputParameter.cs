/*
 * Holds one output parameter of a policy: its name, display name, value, an optional link to
 * another object's property, and that link's result. GetResult picks which of the two values to
 * return, depending on whether a linked property is set.
 */
using System;

namespace PolicyExecutor
{
    public class PolicyOutputParameter
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public Object Value { get; set; }
        public string LinkedToMoniker { get; set; }
        public string LinkedToProperty { get; set; }
        public string ParamType { get; set; }
        public System.Type LinkedPropertyType { get; set; }
        public Object Result { get; set; }

        public PolicyOutputParameter(string ParamName, string DispName, object ParamValue, string LinkedMoniker, string LinkedProperty,
                                     string TypeParam, System.Type LinkedPropType, object ResultValue)
        {
            this.Name = ParamName;
            this.DisplayName = DispName;
            this.Value = ParamValue;
            this.LinkedToMoniker = LinkedMoniker;
            this.LinkedToProperty = LinkedProperty;
            this.ParamType = TypeParam;
            this.LinkedPropertyType = LinkedPropType;
            this.Result = ResultValue;
        }

        /// <summary>
        /// With no LinkedToProperty the plain Value is returned, otherwise Result; the chosen one
        /// must hold a string or null, since any other type makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public string GetResult()
        {
            if (string.IsNullOrEmpty(this.LinkedToProperty))
            {
                return (string)this.Value;
            }
            else
            {
                return (string)this.Result;
            }
        }
    }
}
