using System;
using System.Management;
using System.Collections;
using System.Linq;
using System.Management.Automation;
using System.Reflection;

namespace PolicyExecutor
{
	public class ReflectionUtil
	{
		/// <summary>
		/// Returns the value type of a given property to string
		/// </summary>
		/// <param name="o">the object</param>
		/// <param name="property">the property.value</param>
		/// <returns>the property.value as string</returns>
        public static string GetPropertyValueToString(object o, string property)
        {
            // A null object, a missing DictionaryEntry key and a null property value all come back
            // as an empty string.
            object value = GetPropertyValue(o, property);
			if (value == null)
			{
				return string.Empty;
			}
            return value.ToString();
        }
		/// <summary>
		/// Gets a property value from an object
		/// </summary>
		/// <param name="Object">the object</param>
		/// <param name="Property">teh property to get</param>
		/// <returns>the value of the property</returns>
        public static object GetPropertyValue(object Object, string Property)
        {
			if(Object == null)
			{
				return null;
			}
			string typeName;
			// A PSObject is unwrapped first so that the DictionaryEntry, WMI and reflection
			// branches below see the wrapped value.
			if (Object is PSObject)
			{
				typeName = ((PSObject)Object).BaseObject.GetType().Name;
				PSObject psObj = (PSObject)Object;
                // Script-built objects keep their members on the PSObject itself, so they are read
                // from Properties instead of by reflection on the base object.
                if(typeName.Equals("Object") || typeName.Equals("PSCustomObject"))
                {
					//check if the property exists
                    PSMemberInfoCollection<PSPropertyInfo> propertyCollection = psObj.Properties;
                    // A missing property yields a message string rather than null, so callers
                    // cannot tell it apart from a real string value.
                    if (propertyCollection.Where(property=>property.Name == Property).Count() > 0)
                    {
						//Return the value
                        return psObj.Properties[Property].Value;
                    }
					//Didn't find the property, return a message
					return string.Format("The property {0} does not exist", Property);
                }
				//Set to the base object of PSObject
				Object = ((PSObject)Object).BaseObject;
			}
			// "Name" is treated as an alias of "Key", so hashtable entries can be read by either
			// name.
			if(Object is DictionaryEntry)
			{
				if(string.Compare("Name",Property) == 0)
				{
					PropertyInfo NameProperty = Object.GetType().GetProperty("Key");
					return NameProperty.GetValue(Object, null);
				}
				else if(string.Compare("Key",Property) == 0)
				{
					PropertyInfo NameProperty = Object.GetType().GetProperty("Key");
					return NameProperty.GetValue(Object, null);
				}
				else if(string.Compare("Value",Property) == 0)
				{
					PropertyInfo ValueProperty = Object.GetType().GetProperty("Value");
					return ValueProperty.GetValue(Object, null);
				}
			}
            else if (Object is ManagementBaseObject)
            {
                // WMI objects are read through their own property bag, since their properties are
                // not CLR properties.
                return ((ManagementBaseObject)Object).GetPropertyValue(Property);
            }            
            else
			{
				// GetProperty returns null for an unknown name, which makes the next line throw
				// NullReferenceException.
				PropertyInfo propInfo = Object.GetType().GetProperty(Property);
				return propInfo.GetValue(Object, null);
			}
			
			// Reached only for a DictionaryEntry asked for a name other than Name, Key or Value.
			return null;
        }
	}
}
