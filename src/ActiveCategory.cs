using System;
using System.Collections.Generic;

namespace PolicyExecutor
{
    /// <summary>
    /// A simple class to hold the data behind a "category" in our UI.
    /// </summary>
    public class ActiveCategory
    {
        /// <summary>
        /// Holds a category's name, its text and the activity types listed under it by name.
        /// </summary>
        public String Name { get; set; }
        public String Text { get; set; }
        public Dictionary<String, Type> Activities { get; set; }
    }

}
