using System;
using System.ComponentModel;
using CloudSAAS.Shared.ParameterDesignerModel;

namespace GVCommon
{
    /// <summary>Editor kind of a property in the designer's property grid.</summary>
    public enum PropertyType
    {
        TextBox,
        Combobox
    }

    public enum ActivityCategory
    {
        VirtualServerManagement
    }

    public enum ActivitySubCategory
    {
        SCVMM
    }

    /// <summary>
    /// Designer label of a property (a resource text), whether its value is masked, whether it is
    /// read only, and its editor kind.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class GvcPropertyInfoAttribute : Attribute
    {
        public GvcPropertyInfoAttribute(string label) : this(label, false, false) { }

        public GvcPropertyInfoAttribute(string label, bool isPassword, bool isReadOnly)
        {
            Label = label;
            IsPassword = isPassword;
            IsReadOnly = isReadOnly;
        }

        public GvcPropertyInfoAttribute(string label, PropertyType propertyType) : this(label)
        {
            PropertyType = propertyType;
        }

        public string Label { get; }
        public bool IsPassword { get; }
        public bool IsReadOnly { get; }
        public PropertyType PropertyType { get; }
    }

    /// <summary>Marks an argument that the designer may fill from a value or from a linked item.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ArgumentOriginAttribute : Attribute
    {
    }

    /// <summary>Toolbox group of an activity.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class CategoryForActivityAttribute : Attribute
    {
        public CategoryForActivityAttribute(ActivityCategory category, ActivitySubCategory subCategory)
        {
            Category = category;
            SubCategory = subCategory;
        }

        public ActivityCategory Category { get; }
        public ActivitySubCategory SubCategory { get; }
    }

    /// <summary>Display name given as the name of an Activity_ResourceText member.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Class)]
    public class DispNameAttribute : DisplayNameAttribute
    {
        public DispNameAttribute(string resourceKey) : base(ResourceLookup.Text(typeof(Activity_ResourceText), resourceKey))
        {
        }
    }

    /// <summary>Display name (a resource text) and its place in the designer's order.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class OrderedDisplayNameAttribute : DisplayNameAttribute
    {
        public OrderedDisplayNameAttribute(string displayName, int order) : base(displayName)
        {
            Order = order;
        }

        public int Order { get; }
    }

    /// <summary>Property-grid category given as a resource text.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ResourceCategoryAttribute : CategoryAttribute
    {
        public ResourceCategoryAttribute(string category) : base(category)
        {
        }
    }

    /// <summary>Names the required root argument of an activity, as shown to the user.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class RequiredArgumentRootAttribute : Attribute
    {
        public RequiredArgumentRootAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>
    /// Columns of a collection output, as pairs of column name and SQL type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class MultipleOutputAttribute : Attribute
    {
        public MultipleOutputAttribute(params string[] nameTypePairs)
        {
            NameTypePairs = nameTypePairs;
        }

        public string[] NameTypePairs { get; }
    }

    /// <summary>Parameter-designer template of a property.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ParameterPropertiesAttribute : Attribute
    {
        public ParameterPropertiesAttribute(ParameterTemplateType templateType, bool isOutput, object defaultValue, string category)
        {
            TemplateType = templateType;
            IsOutput = isOutput;
            DefaultValue = defaultValue;
            Category = category;
        }

        public ParameterTemplateType TemplateType { get; }
        public bool IsOutput { get; }
        public object DefaultValue { get; }
        public string Category { get; }
    }

    /// <summary>Pattern a property's value must match.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class RegExSyntaxAttribute : Attribute
    {
        public RegExSyntaxAttribute(string pattern)
        {
            Pattern = pattern;
        }

        public string Pattern { get; }
    }

    /// <summary>Property-grid converter of the Office 365 text arguments: shown as plain text.</summary>
    public class CommonItemPropertyTypeConverter : StringConverter
    {
    }

    /// <summary>Reads a text from a resource class by the name of its member.</summary>
    public static class ResourceLookup
    {
        public static string Text(Type resourceType, string key)
        {
            var field = resourceType.GetField(key);
            return field == null ? key : (string)field.GetValue(null);
        }
    }
}
