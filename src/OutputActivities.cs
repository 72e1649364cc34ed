/*
 * Defines three output activities, for CSV, file and HTML output, that share one pattern.
 * CacheMetadata requires display text for two of each activity's inputs. Execute clears
 * m_dicRunParameters, records each input as a ScriptArgument with its item property name, and
 * links the matching item under the same name. It then appends the out arguments and passes the
 * list to ExecuteDebug. Data is recorded with a null value, and the collection from the Data
 * argument is linked in place of Data_Item.
 */
using System.Collections.Generic;
using System;
using System.Activities;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class OutputCSV : ScriptActivity
    {
        /// <summary>
        /// NoType and Overwrite start as literal false through the implicit conversion from bool to
        /// InArgument&lt;bool&gt;, so they are set when Execute reads them unless the designer
        /// replaces them.
        /// </summary>
        public OutputCSV()
        {
            this.DisplayName = Activity_ResourceText.OutputCSV_DisplayName;
            this.NoType = false;
            this.Overwrite = false;
        }

        public InArgument<string> Path { get; set; }
        public String Path_DisplayArg { get; set; }
        public InArgument<Object> Path_Item { get; set; }
        public String Path_ItemProp { get; set; }

        //Collection to To send output to
        public InArgument<IEnumerable<Object>> Data { get; set; }
        public String Data_DisplayArg { get; set; }
        public InArgument<Object> Data_Item { get; set; }
        public String Data_ItemProp { get; set; }

        public InArgument<String> Delimiter { get; set; }
        public String Delimiter_DisplayArg { get; set; }
        public InArgument<String> Delimiter_Item { get; set; }
        public String Delimiter_ItemProp { get; set; }

        public InArgument<bool> NoType { get; set; }

        public InArgument<bool> Overwrite { get; set; }

		protected override void CacheMetadata(NativeActivityMetadata metadata)
		{
			base.CacheMetadata(metadata);

			// Path and Data need display text; Delimiter, NoType and Overwrite have no design-time
			// check.
			ValidateRequiredString(metadata, Activity_ResourceText.OutputCSV_IP_Path_Label,
				this.Path_DisplayArg);
			ValidateRequiredString(metadata, Activity_ResourceText.OutputCSV_IP_Data_Label,
				this.Data_DisplayArg);
		}

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> arguments =
                new List<ScriptArgument>();

            // Clearing drops items linked in an earlier run before this run's Path, Data and
            // Delimiter links are added.
            m_dicRunParameters.Clear();
            arguments.Add(new ScriptArgument("Path", Path_ItemProp, typeof(String), Path.Get(context),
                Path.Direction.ToString(), true));
            this.AddLinkedOjbect("Path", this.Path_Item.Get(context));
            // Data is recorded with a null value and type String; the next line links the
            // collection from the Data argument under the name Data instead of Data_Item.
            arguments.Add(new ScriptArgument("Data", Data_ItemProp, typeof(String), null,
                Data.Direction.ToString(), true));
            this.AddLinkedOjbect("Data", this.Data.Get(context));
            arguments.Add(new ScriptArgument("Delimiter", Delimiter_ItemProp, typeof(String), Delimiter.Get(context),
                Delimiter.Direction.ToString(), true));
            // Delimiter_Item is a string argument, unlike the object-typed items of the other
            // inputs, so its text is what gets linked.
            this.AddLinkedOjbect("Delimiter", this.Delimiter_Item.Get(context));
			// NoType and Overwrite use the ScriptArgument constructor that takes no item property
			// name, since they have no linked item.
			arguments.Add(new ScriptArgument("NoType", typeof(bool), NoType.Get(context),
				NoType.Direction.ToString(), true));
			arguments.Add(new ScriptArgument("Overwrite", typeof(bool), Overwrite.Get(context),
				Overwrite.Direction.ToString(), true));
            // Result is passed as the context plus the out argument, not as a value.
            arguments.Add(new ScriptArgument("Result", typeof(Int32), context, this.Result,
                false));
            this.ExecuteDebug(arguments);
        }

    }


	public sealed class OutputFile : ScriptActivity
    {
        /// <summary>
        /// Append and Invoke default to literal false in the same way as the CSV options.
        /// </summary>
        public OutputFile()
        {
            this.DisplayName = Activity_ResourceText.OutputFile_DisplayName;
            this.Append = false;
            this.Invoke = false;
        }

        public InArgument<string> FileName { get; set; }
        public String FileName_DisplayArg { get; set; }
        public InArgument<Object> FileName_Item { get; set; }
        public String FileName_ItemProp { get; set; }

        //Collection to To send output to
        public InArgument<IEnumerable<Object>> Data { get; set; }
        public String Data_DisplayArg { get; set; }
        public InArgument<Object> Data_Item { get; set; }
        public String Data_ItemProp { get; set; }

        public InArgument<double> Width { get; set; }
        public String Width_DisplayArg { get; set; }
        /// <summary>
        /// Width_Item is a double argument rather than an object, so the item linked in Execute is
        /// a number.
        /// </summary>
        public InArgument<double> Width_Item { get; set; }
        public String Width_ItemProp { get; set; }

        public InArgument<bool> Append { get; set; }

        public InArgument<bool> Invoke { get; set; }

		protected override void CacheMetadata(NativeActivityMetadata metadata)
		{
			base.CacheMetadata(metadata);

			// FileName and Data need display text; Width, Append and Invoke are not checked.
			ValidateRequiredString(metadata, Activity_ResourceText.OutputFile_IP_FileName_Label,
				this.FileName_DisplayArg);
			ValidateRequiredString(metadata, Activity_ResourceText.OutputFile_IP_Data_Label,
				this.Data_DisplayArg);
		}


		protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> arguments =
                new List<ScriptArgument>();

            m_dicRunParameters.Clear();
            arguments.Add(new ScriptArgument("FileName", FileName_ItemProp, typeof(String), FileName.Get(context),
                FileName.Direction.ToString(), true));
            this.AddLinkedOjbect("FileName", this.FileName_Item.Get(context));
            // As in OutputCSV, Data is recorded with a null value and the collection itself is
            // linked under Data.
            arguments.Add(new ScriptArgument("Data", Data_ItemProp, typeof(String), null,
                Data.Direction.ToString(), true));
            this.AddLinkedOjbect("Data", this.Data.Get(context));
            arguments.Add(new ScriptArgument("Width", this.Width_ItemProp, typeof(double), this.Width.Get(context),
                this.Width.Direction.ToString(), true));
            this.AddLinkedOjbect("Width", this.Width_Item.Get(context));
			arguments.Add(new ScriptArgument("Append", typeof(bool), this.Append.Get(context),
				this.Append.Direction.ToString(), true));
			arguments.Add(new ScriptArgument("Invoke", typeof(bool), this.Invoke.Get(context),
				this.Invoke.Direction.ToString(), true));
            arguments.Add(new ScriptArgument("Result", typeof(Int32), context, this.Result,
                false));
            this.ExecuteDebug(arguments);
        }

    }

	public sealed class OutputHtml : ScriptActivity
    {
        public OutputHtml()
        {
            this.DisplayName = Activity_ResourceText.OutputHtml_DisplayName;
        }

        public InArgument<IEnumerable<Object>> Data { get; set; }
        public String Data_DisplayArg { get; set; }
        public InArgument<Object> Data_Item { get; set; }
        public String Data_ItemProp { get; set; }

        public InArgument<String> Property { get; set; }
        public String Property_DisplayArg { get; set; }
        public InArgument<Object> Property_Item { get; set; }
        public String Property_ItemProp { get; set; }

        public InArgument<String> Body { get; set; }
        public String Body_DisplayArg { get; set; }
        public InArgument<Object> Body_Item { get; set; }
        public String Body_ItemProp { get; set; }

        public InArgument<String> Title { get; set; }
        public String Title_DisplayArg { get; set; }
        public InArgument<Object> Title_Item { get; set; }
        public String Title_ItemProp { get; set; }

        public InArgument<String> Header { get; set; }
        public String Header_DisplayArg { get; set; }
        public InArgument<Object> Header_Item { get; set; }
        public String Header_ItemProp { get; set; }

        public InArgument<String> Post { get; set; }
        public String Post_DisplayArg { get; set; }
        public InArgument<Object> Post_Item { get; set; }
        public String Post_ItemProp { get; set; }

        /// <summary>
        /// Declared as a collection of objects, not a single string; Execute passes it with the
        /// context instead of a value.
        /// </summary>
        public OutArgument<IEnumerable<Object>> HtmlString { get; set; }

		protected override void CacheMetadata(NativeActivityMetadata metadata)
		{
			base.CacheMetadata(metadata);

			// Data and Title need display text; Property, Body, Header and Post have no
			// design-time check.
			ValidateRequiredString(metadata, Activity_ResourceText.OutputHtml_IP_Data_Label,
				this.Data_DisplayArg);
			ValidateRequiredString(metadata, Activity_ResourceText.OutputHtml_IP_Title_Label,
				this.Title_DisplayArg);
		}

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> arguments =
                new List<ScriptArgument>();

            m_dicRunParameters.Clear();
            arguments.Add(new ScriptArgument("Data", Data_ItemProp, typeof(String), null,
                this.Data.Direction.ToString(), true));
            // Data is linked as the collection itself, while each of the other inputs links its
            // own _Item argument.
            this.AddLinkedOjbect("Data", this.Data.Get(context));
            arguments.Add(new ScriptArgument("Property", Property_ItemProp, typeof(String), this.Property.Get(context),
                this.Property.Direction.ToString(), true));
            this.AddLinkedOjbect("Property", this.Property_Item.Get(context));
            arguments.Add(new ScriptArgument("Body", Body_ItemProp, typeof(String), this.Body.Get(context),
                this.Body.Direction.ToString(), true));
            this.AddLinkedOjbect("Body", this.Body_Item.Get(context));
            arguments.Add(new ScriptArgument("Title", Title_ItemProp, typeof(String), this.Title.Get(context),
                this.Title.Direction.ToString(), true));
            this.AddLinkedOjbect("Title", this.Title_Item.Get(context));
            arguments.Add(new ScriptArgument("Header", Header_ItemProp, typeof(String), this.Header.Get(context),
                this.Header.Direction.ToString(), true));
            this.AddLinkedOjbect("Header", this.Header_Item.Get(context));
            arguments.Add(new ScriptArgument("Post", Post_ItemProp, typeof(String), this.Post.Get(context),
                this.Post.Direction.ToString(), true));
            this.AddLinkedOjbect("Post", this.Post_Item.Get(context));
            arguments.Add(new ScriptArgument("HtmlString", typeof(IEnumerable<Object>), context, this.HtmlString,
                false));
            arguments.Add(new ScriptArgument("Result", typeof(Int32), context, this.Result,
                false));
            this.ExecuteDebug(arguments);
        }

    } // End - OutputHtml
}
