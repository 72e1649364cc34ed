using System;
using System.ComponentModel;
using GVCommon;

namespace PolicyExecutor
{
    /// <summary>Category whose text is a member of a resource class, given by name.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Class)]
    public class LocalizedCategoryAttribute : CategoryAttribute
    {
        private readonly Type resourceType;

        public LocalizedCategoryAttribute(string resourceKey) : this(typeof(Activity_ResourceText), resourceKey) { }

        public LocalizedCategoryAttribute(Type resourceType, string resourceKey) : base(resourceKey)
        {
            this.resourceType = resourceType;
        }

        protected override string GetLocalizedString(string value)
        {
            return ResourceLookup.Text(resourceType, value);
        }
    }

    /// <summary>Display name whose text is a member of a resource class, given by name.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Class)]
    public class LocalizedDisplayNameAttribute : DisplayNameAttribute
    {
        public LocalizedDisplayNameAttribute(string resourceKey, Type resourceType) : this(resourceType, resourceKey) { }

        public LocalizedDisplayNameAttribute(Type resourceType, string resourceKey) : base(ResourceLookup.Text(resourceType, resourceKey)) { }
    }

    /// <summary>Description whose text is a member of a resource class, given by name.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Class)]
    public class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        public LocalizedDescriptionAttribute(string resourceKey, Type resourceType) : this(resourceType, resourceKey) { }

        public LocalizedDescriptionAttribute(Type resourceType, string resourceKey) : base(ResourceLookup.Text(resourceType, resourceKey)) { }
    }

    public enum ScriptArgType
    {
        result
    }

    /// <summary>Declares a script output of an activity for the designer.</summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class ArgumentAttribute : Attribute
    {
        public ArgumentAttribute(ScriptArgType argType)
        {
            ArgType = argType;
        }

        public ScriptArgType ArgType { get; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
    }
}
