/*
 * Records links between workflow designer items as four-string tuples: linked-to moniker, linked
 * moniker, assembly-qualified type of the linked item, and property name. These tuples are held in
 * a set that is serialized as a data contract. Most lookups and removals match a moniker against
 * either end of a link. Output-parameter links are a separate kind, marked by the literal linked
 * moniker "OutputObject", with the linked-to side written as "moniker.property". RemoveLinks and
 * RemoveRunScriptLink use the stored type name to find linked items through a ModelService, blank
 * the designer properties that displayed the link, and then drop the tuples.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.Activities.Presentation.Model;
using System.Runtime.Serialization;
using System.Activities.Presentation.Services;
using System.Linq;

namespace PolicyExecutor.Model
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/PolicyExecutor")]
    public class LinkManager
    {
        /// <summary>
        /// Tuple equality is by value, so adding the same four strings twice keeps a single entry.
        /// As the DataMember, this set is the state carried through serialization.
        /// </summary>
        [DataMember]
        public HashSet<Tuple<string, string, string, string>> hashset= new HashSet<Tuple<string, string, string, string>>();

        public void Clear()
        {
            hashset.Clear();
        }

        public void Add(ModelItem LinkedTo, ModelItem Linked, string LinkedProperty)
        {
            // The call is ignored silently when an argument is null or either item lacks a Moniker
            // property, so no tuple is recorded.
            if(null==LinkedTo || null == Linked || null == LinkedProperty)
                return;

            if ((null==LinkedTo.Properties["Moniker"]) || null == Linked.Properties["Moniker"])
                return;

            string Moniker = Linked.Properties["Moniker"].Value.ToString();
            string MonikerTo = LinkedTo.Properties["Moniker"].Value.ToString();

            // Stores the runtime type of the linked item's object so that Type.GetType can rebuild
            // it later for ModelService.Find in the removal methods.
            string linkedType = Linked.GetCurrentValue().GetType().AssemblyQualifiedName;

            Add(MonikerTo, Moniker, linkedType, LinkedProperty);
        }

        public void Add(string LinkedToMoniker, string LinkedMoniker, string LinkedType, string LinkedProperty)
        {
           hashset.Add(new Tuple<string, string, string, string>(LinkedToMoniker, LinkedMoniker, LinkedType, LinkedProperty));
        }


        /// <summary>
        /// Returns true whenever the key has a Moniker property, even if no tuple matched.
        /// </summary>
        public bool Remove(ModelItem key)
        {
            if(null==key)
                return false;
            if(null== key.Properties["Moniker"])
                return false;
            
            //Remove all mappings where key is either LinkedFrom(remove linked moniker mapping) or LinkedTo(remove MonikerTo)
            hashset.RemoveWhere(
                      tpl => string.Compare(key.Properties["Moniker"].Value.ToString(), tpl.Item1) == 0
                      || string.Compare(key.Properties["Moniker"].Value.ToString(), tpl.Item2) == 0
                        );


            return true;
        }

        public bool Remove(string key)
        {
            // IsNullOrEmpty below also covers null. Either case returns false without touching the
            // set.
            if (null == key)
                return false;
            if (string.IsNullOrEmpty(key))
                return false;

            //Remove all links where moniker (ie PolicyStart, RunScriptActivity_thrgk_IX), is either linked from or linked to.
            hashset.RemoveWhere(
                     tpl => string.Compare(key, tpl.Item1) == 0
                      || string.Compare(key, tpl.Item2) == 0
                        );

            return true;
        }
        
        /// <summary>
        /// Drops every output-parameter link, identified by the literal linked moniker
        /// "OutputObject".
        /// </summary>
        public void RemoveAllOutputParamLinks()
        {
            hashset.RemoveWhere(
                tpl => string.Compare("OutputObject", tpl.Item2) == 0
            );

        }
        /// <summary>
        /// Removes output-parameter links whose property name (Item4) equals key. The key is not
        /// compared with either moniker.
        /// </summary>
        public bool RemoveOutputParamLink(string key)
        {
            if (null == key)
                return false;
            if (string.IsNullOrEmpty(key))
                return false;

            hashset.RemoveWhere(
                     tpl => string.Compare("OutputObject", tpl.Item2) == 0
                      && string.Compare(key, tpl.Item4) == 0
                        );

            return true;
        }

        /// <summary>
        /// Uses the same either-end test as Remove and Get, and answers true as soon as one tuple
        /// mentions the moniker.
        /// </summary>
        public bool ContainsKey(ModelItem key)
        {
            if (null == key)
                return false;
            if (null == key.Properties["Moniker"])
                return false;

            //Count all mappings where key is either LinkedFrom or LinkedTo
            int count=hashset.Where(
                var => string.Compare(key.Properties["Moniker"].Value.ToString(), var.Item2) == 0
                || string.Compare(key.Properties["Moniker"].Value.ToString(), var.Item1) == 0
            ).Count();

            return count > 0 ? true : false;
        }

        public bool ContainsKey(string key)
        {
            if (null == key)
                return false;
            if (string.IsNullOrEmpty(key))
                return false;

            //Count all links where moniker (ie PolicyStart, RunScriptActivity_thrgk_IX), is either linked from or linked to.
            int count = hashset.Where(
                var => string.Compare(key, var.Item2) == 0
                || string.Compare(key, var.Item1) == 0
            ).Count();

            return count > 0 ? true : false;
        }

        /// <summary>
        /// Returns null for a null key or one without a Moniker property, but an empty list when
        /// nothing matches, so callers must handle both.
        /// </summary>
        public List<Tuple<string, string, string, string>> Get(ModelItem key)
        {
            if(null==key)
                return null;
            if (null == key.Properties["Moniker"])
                return null;

            //Retrieve all mappings where key is either LinkedFrom(links where LinkedToMoniker is the key) or LinkedTo(links where LinkedMoniker==key)
            return hashset.Where(
                var => string.Compare(key.Properties["Moniker"].Value.ToString(), var.Item2) == 0
                || string.Compare(key.Properties["Moniker"].Value.ToString(), var.Item1) == 0
            ).ToList<Tuple<string, string, string, string>>();
        
        }

        public List<Tuple<string, string, string, string>> Get(string key)
        {
            if (null == key)
                return null;
            if (string.IsNullOrEmpty(key))
                return null;

            //Retrieve all mappings where key is the LinkedFrom or LinkedTo moniker
            return hashset.Where(
                var => string.Compare(key, var.Item2) == 0
                || string.Compare(key, var.Item1) == 0
            ).ToList<Tuple<string, string, string, string>>();
            
        }

        /// <summary>
        /// Unlike Get, this returns only links where key is the linked-to side (Item1).
        /// </summary>
        public List<Tuple<string, string, string, string>> GetLinkedTo(string key)
        {
            if (null == key)
                return null;
            if (string.IsNullOrEmpty(key))
                return null;

            //Retrieve all mappings where key is the LinkedTo moniker
            return hashset.Where(
                var => string.Compare(key, var.Item1) == 0
            ).ToList<Tuple<string, string, string, string>>();

        }

        public List<Tuple<string, string, string, string>> GetAllOutputParamLinks()
        {
            //Retrieve all output parameter links
            return hashset.Where(
                var => string.Compare("OutputObject", var.Item2) == 0
            ).ToList<Tuple<string, string, string, string>>();

        }
        
        /// <summary>
        /// Matches the composed key exactly: moniker "Step1" with property "Out" finds only output
        /// links whose Item1 is "Step1.Out".
        /// </summary>
        public List<Tuple<string, string, string, string>> GetOutputParamLinks(string Moniker, string LinkedToProperty)
        {
          
            return hashset.Where(
                var => string.Compare("OutputObject", var.Item2) == 0 
                && string.Compare(Moniker + "." + LinkedToProperty, var.Item1) == 0
            ).ToList<Tuple<string, string, string, string>>();

        }

        /// <summary>
        /// Here key is a property name compared with Item4, not a moniker.
        /// </summary>
        public List<Tuple<string, string, string, string>> GetLinkedToOutputProperty(string key)
        {
            if (null == key)
                return null;
            if (string.IsNullOrEmpty(key))
                return null;

            //Retrieve all output parameter links to the given property
            return hashset.Where(
                var => string.Compare("OutputObject", var.Item2) == 0 
                && string.Compare(key, var.Item4) == 0
            ).ToList<Tuple<string, string, string, string>>();

        }

        
        /// <summary>
        /// The appended dot keeps the prefix test tight: moniker "Act1" matches "Act1.Result" but
        /// not "Act10.Result".
        /// </summary>
        public List<Tuple<string, string, string, string>> GetOutputParamLinks(ModelItem key)
        {
            if (null == key)
                return null;
            if (null == key.Properties["Moniker"])
                return null;

            //Retrieve all output parameter links where LinkedToMoniker starts with the key's moniker
            return hashset.Where(
                var => (var.Item1.StartsWith(key.Properties["Moniker"].Value.ToString()+".")) 
                && string.Compare("OutputObject", var.Item2) == 0
            ).ToList<Tuple<string, string, string, string>>();

        }


        public List<Tuple<string, string, string, string>> GetLinkedTo(ModelItem key)
        {
            if (null == key)
                return null;
            if (null == key.Properties["Moniker"])
                return null;

            //Retrieve all mappings where LinkedToMoniker is the key
            return hashset.Where(
                var => string.Compare(key.Properties["Moniker"].Value.ToString(), var.Item1) == 0
            ).ToList<Tuple<string, string, string, string>>();

        }

        /// <summary>
        /// For each link where mi is the linked-to side, this clears the display on the linked item
        /// only when it shows the given RunScript output argument, and removes just those tuples.
        /// </summary>
        public void RemoveRunScriptLink(ModelItem mi, ModelService ms, string OutArgName)
        {

            if (ContainsKey(mi))
            {
                // GetLinkedTo returns a new list, so removing tuples from hashset inside this loop
                // does not disturb the enumeration.
                var ActivitiesLinkedTo = GetLinkedTo(mi);

                foreach (Tuple<string, string, string, string> link in ActivitiesLinkedTo)
                {
                    //Get where moniker is found;
                    var foundItems = ms.Find(ms.Root, System.Type.GetType(link.Item3)).
                        Where(var => null != var.Properties["Moniker"] && string.Compare(var.Properties["Moniker"].Value.ToString(), link.Item2) == 0);

                    // foundItems holds items anywhere under the model root that have the stored
                    // type and a Moniker equal to the link's linked moniker (Item2).
                    foreach (ModelItem item1 in foundItems)
                    {
                        // The display property is named after the link's property: Item4 "Input"
                        // gives "Input_DisplayArg".
                        if (null != item1.Properties["Moniker"] && null != item1.Properties[link.Item4 + "_DisplayArg"])
                        {

                            string Prop = Convert.ToString(item1.Properties[link.Item4 + "_DisplayArg"].Value);
                            string RunScriptArg = "RunScript." + OutArgName;

                            // The display is cleared only while it still shows this output. For
                            // example, OutArgName "Result" requires the value "RunScript.Result";
                            // any other value leaves both the display and the link in place.
                            if (!string.IsNullOrEmpty(Prop) && Prop.Equals(RunScriptArg))
                            {
                              
                                item1.Properties[link.Item4 + "_DisplayArg"].SetValue(null);

                                // The match ignores the type field (Item3), so every tuple with
                                // these two monikers and this property is removed.
                                hashset.RemoveWhere(
                                          tpl => string.Compare(link.Item1, tpl.Item1) == 0
                                          && string.Compare(link.Item2, tpl.Item2) == 0
                                          && string.Compare(link.Item4, tpl.Item4) == 0
                                          );

                            }
                        }
                        else
                        {
                            // Items without such a DisplayArg property are handled only when their
                            // type is named RunScript, whose arguments live in the InArgs
                            // dictionary keyed by property name.
                            if ("RunScript".Equals(item1.ItemType.Name))
                            {
                                // A missing InArgs key leaves nothing to clear; the link is
                                // still removed.
                                var _thisActualObj = ((System.Collections.Generic.Dictionary<string, InArg>)item1.Properties["InArgs"].Value.GetCurrentValue());
                                InArg currentPrpValue;
                                _thisActualObj.TryGetValue(link.Item4, out currentPrpValue);

                                // Resets the argument to an empty InArgument<object> and clears
                                // its display, expression and source property.
                                if (currentPrpValue != null)
                                {
                                    currentPrpValue.DisplayArg = null;
                                    currentPrpValue.Arg.Expression = null;
                                    currentPrpValue.Item = new System.Activities.InArgument<object>();
                                    currentPrpValue.ItemProp = null;

                                }
                                hashset.RemoveWhere(
                                          tpl => string.Compare(link.Item1, tpl.Item1) == 0
                                          && string.Compare(link.Item2, tpl.Item2) == 0
                                          && string.Compare(link.Item4, tpl.Item4) == 0
                                          );

                            }

                        }

                    }

                }

            }
        }


        /// <summary>
        /// Unlike RemoveRunScriptLink, this clears the display for every link where mi is the
        /// linked-to side, whatever value it shows. It ends by removing all tuples that name mi on
        /// either side.
        /// </summary>
        public void RemoveLinks(ModelItem mi, ModelService ms)
        {
            //Remove links to DisplayArg
            if (!ContainsKey(mi))
                return;

            var ActivitiesLinkedTo = GetLinkedTo(mi);
         
            foreach (Tuple<string, string, string, string> link in ActivitiesLinkedTo)
            {
                //Get where moniker is found;
                var foundItems=ms.Find(ms.Root, System.Type.GetType(link.Item3)).
                    Where(var => null != var.Properties["Moniker"] && string.Compare(var.Properties["Moniker"].Value.ToString(), link.Item2) == 0);

                //Set all DisplayArg, ObjectName and LinkedTypeName properties to null.
                foreach (ModelItem item1 in foundItems)
                {
                    if (null != item1.Properties["Moniker"])
                    {
                        if (null != item1.Properties[link.Item4 + "_DisplayArg"])
                        {
                            // Only a non-null, non-empty display value is reset.
                            if (item1.Properties[link.Item4 + "_DisplayArg"].Value != null)
                            {
                                string Prop = item1.Properties[link.Item4 + "_DisplayArg"].Value.ToString();

                                if (!string.IsNullOrEmpty(Prop))
                                {
                                    item1.Properties[link.Item4 + "_DisplayArg"].SetValue(null);
                                }
                            }
                        }
                        else
                        {
                            // Items carrying CollectionDisplayName have their four binding
                            // properties cleared. The method then recurses on that item, so links
                            // hanging off it are undone too, and the recursive call ends by
                            // removing that item's tuples.
                            if (null != item1.Properties["CollectionDisplayName"])
                            {
                                item1.Properties["ObjectName"].SetValue(null);
                                item1.Properties["LinkedTypeName"].SetValue(null);
                                item1.Properties["CollectionDisplayName"].SetValue(null);
                                item1.Properties["CollectionName"].SetValue(null);

                                RemoveLinks(item1, ms);
                            }
                            else if ("RunScript".Equals(item1.ItemType.Name) || "RunPolicy".Equals(item1.ItemType.Name))
                            {
                                // RunScript and RunPolicy items keep their arguments in InArgs.
                                // Only the entry named by the link's property is touched.
                                var _thisActualObj = ((System.Collections.Generic.Dictionary<string, InArg>)item1.Properties["InArgs"].Value.GetCurrentValue());
                                // As in RemoveRunScriptLink, a missing InArg key is skipped.
                                if (_thisActualObj.ContainsKey(link.Item4))
                                {
                                    // The reset matches RemoveRunScriptLink: an empty InArgument,
                                    // with no display, no expression and no source property. The
                                    // tuples themselves go in the final Remove(mi).
                                    InArg currentPrpValue = _thisActualObj[link.Item4];

                                    currentPrpValue.DisplayArg = null;
                                    currentPrpValue.Arg.Expression= null;
                                    currentPrpValue.Item = new System.Activities.InArgument<object>();
                                    currentPrpValue.ItemProp = null;
                                }
                            }

                        }
                    }

                }
        
            }

            //Remove the link from the Linked Manager
            Remove(mi);
        }

        /// <summary>
        /// Collects the links on key itself plus, recursively, the links on each ScriptActivity
        /// that ModelService.Find returns under key.
        /// </summary>
        public List<Tuple<string, string, string, string>> GetSelfAndDescendantLinks(ModelItem key, ModelService ms)
        {
            if (null == key)
                return null;
            if (null == key.Properties["Moniker"])
                return null;

            //self links
            var retValue= hashset.Where(
                var => string.Compare(key.Properties["Moniker"].Value.ToString(), var.Item2) == 0
                || string.Compare(key.Properties["Moniker"].Value.ToString(), var.Item1) == 0
            ).ToList<Tuple<string, string, string, string>>();

            //Get any descendant activities within activity.
            var items=ms.Find(key, typeof(ScriptActivity));

            
            // A null or empty result from Find leaves only the self links in the list.
            if (null != items && items.Count() > 0)
            {
                foreach (ModelItem item in items)
                {
                    // If Find returns key itself, this skip stops the method from calling itself
                    // on the same item without end.
                    if (key != item)
                    {
                        //add descendant links
                        retValue.AddRange(GetSelfAndDescendantLinks(item, ms));
                    }
                }
            }

       

            return retValue;
        }
    }
}
