// Stand-in for Windows Workflow Foundation (System.Activities), written for this project.
// A plain object-backed stand-in for the WF designer's ModelItem and ModelService, for Model/LinkManager.cs.
using System.Activities.Presentation.Model;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace System.Activities.Presentation.Model
{
    public class ModelItem
    {
        readonly object value;

        public ModelItem(object value) { this.value = value; }

        /// <summary>The public property of that name, or null when the object has none.</summary>
        public ModelPropertyCollection Properties => new ModelPropertyCollection(value);
        public Type ItemType => value.GetType();
        public object GetCurrentValue() => value;
        public override string ToString() => value?.ToString();
    }

    public class ModelPropertyCollection
    {
        readonly object owner;
        internal ModelPropertyCollection(object owner) { this.owner = owner; }

        public ModelProperty this[string name]
        {
            get
            {
                var p = owner?.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
                return p == null ? null : new ModelProperty(owner, p);
            }
        }
    }

    public class ModelProperty
    {
        readonly object owner;
        readonly PropertyInfo property;
        internal ModelProperty(object owner, PropertyInfo property) { this.owner = owner; this.property = property; }

        /// <summary>The property's current value as a ModelItem, or null.</summary>
        public ModelItem Value
        {
            get
            {
                var v = property.GetValue(owner);
                return v == null ? null : new ModelItem(v);
            }
        }

        public void SetValue(object value) => property.SetValue(owner, value);
    }
}

namespace System.Activities.Presentation.Services
{
    public class ModelService
    {
        public ModelService(ModelItem root) { Root = root; }

        public ModelItem Root { get; }

        /// <summary>The item and every activity below it (public properties, activity collections, delegate handlers) that is a <paramref name="type"/>.</summary>
        public IEnumerable<ModelItem> Find(ModelItem startingItem, Type type)
        {
            var found = new List<ModelItem>();
            var seen = new HashSet<object>();
            void Visit(object o)
            {
                if (o is ActivityDelegate d) o = d.Handler;
                if (o == null || !seen.Add(o)) return;
                if (type.IsInstanceOfType(o)) found.Add(new ModelItem(o));
                if (!(o is Activity)) return;
                foreach (var p in o.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (p.GetIndexParameters().Length > 0) continue;
                    if (typeof(Activity).IsAssignableFrom(p.PropertyType) || typeof(ActivityDelegate).IsAssignableFrom(p.PropertyType))
                        Visit(p.GetValue(o));
                    else if (typeof(IEnumerable<Activity>).IsAssignableFrom(p.PropertyType) && p.GetValue(o) is IEnumerable items)
                        foreach (var item in items) Visit(item);
                }
            }
            Visit(startingItem?.GetCurrentValue());
            return found;
        }
    }
}
