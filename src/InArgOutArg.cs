/*
 * Wraps workflow input and output arguments with display metadata so they can be listed and
 * edited, each keeping user-facing names and text alongside a System.Activities argument. InArg
 * builds its argument in one of three ways: by giving an existing argument's expression a new
 * type, by turning display text into a typed literal, or by binding Item to a Visual Basic
 * expression and leaving Arg unset. OutArg creates an empty typed output argument, or one bound to
 * a named variable through AssignVariable. The name and display setters raise PropertyChanged only
 * when the value actually changes.
 */
using System;
using System.ComponentModel;
using System.Activities;
using System.Activities.Expressions;

namespace PolicyExecutor
{
  public class InArg : INotifyPropertyChanged
  {
    private string _Name;
    /// <summary>
    /// Raised through NotifyPropertyChanged for Name, DisplayName and DisplayArg only; every other
    /// property changes without notice.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;
    public Argument Arg {get; set; }
    public string Name
    {
      get { return _Name; }
      set
      {
        // String != compares contents, so assigning equal text raises no event.
        if (value != _Name)
        {
          _Name = value;
          NotifyPropertyChanged("Name");
        }
      }
    }

    private string _DisplayName;
    public string DisplayName
    {
      get { return _DisplayName; }
      set
      {
        if (value != _DisplayName)
        {
          _DisplayName = value;
          NotifyPropertyChanged("DisplayName");
        }
      }
    }

    private string _DisplayArg;
    public string DisplayArg
    {
      get { return _DisplayArg; }
      set
      {
        if (value != _DisplayArg)
        {
          _DisplayArg = value;
          NotifyPropertyChanged("DisplayArg");
        }
      }
    }
    /// <summary>
    /// Only the expression-text constructor gives Item an expression; the other constructors leave
    /// it as an empty argument.
    /// </summary>
    public InArgument<object> Item { get; set; }
    public string ItemProp { get; set; }
    public bool isRequired { get; set; }
    /// <summary>
    /// Set to "Yes" or "No" in the constructors only, so changing isRequired later does not update
    /// it.
    /// </summary>
    public string isRequiredDisplay { get; set; }
    public string ArgType { get; set; }

    public InArg()
    {
    }

    /// <summary>
    /// Attaches argLink's expression to a new In argument of the type named by Type. Types other
    /// than number, string, date and password leave Arg null, and for those four argLink must be
    /// non-null because its Expression is read.
    /// </summary>
    public InArg (string ArgName, string ArgDisplayName, string strDisplayArg, bool isArgRequired, string Type, Argument argLink)
    {
      this.Name = ArgName;
      this.DisplayName = ArgDisplayName;
      this.DisplayArg = strDisplayArg;
      this.isRequired = isArgRequired;
      this.isRequiredDisplay = isArgRequired == false ? "No" : "Yes";
      this.ArgType = Type;
      Item = new InArgument<object>();

      if ("number".Equals(Type))
      {
        this.Arg = CreateArgument<double>(argLink);
      }
      else if ("string".Equals(Type))
      {
        this.Arg = CreateArgument<string>(argLink);
      }
      else if ("date".Equals(Type))
      {
        this.Arg = CreateArgument<System.DateTime>(argLink);
      }
      else if ("password".Equals(Type))
      {
        this.Arg = CreateArgument<PolicyExecutor.Password>(argLink);
      }
    }

    /// <summary>
    /// Binds Item to a Visual Basic expression evaluated as object, keeps strItemProp in ItemProp
    /// and leaves Arg null.
    /// </summary>
    public InArg(string ArgName, string ArgDisplayName, string strDisplayArg, string ExpressionText, string strType, string strItemProp, bool isArgRequired)
    {
      this.Name = ArgName;
      this.DisplayName = ArgDisplayName;
      this.DisplayArg = strDisplayArg;
      this.isRequired = isArgRequired;
      this.isRequiredDisplay = isArgRequired == false ? "No" : "Yes";
      this.ArgType = strType;

      Item = new InArgument<object>((object)Argument.Create(typeof(object),System.Activities.ArgumentDirection.In));
      // This replaces the constant expression set on the previous line, so the expression text
      // alone decides what Item evaluates to.
      Item.Expression = new Microsoft.VisualBasic.Activities.VisualBasicValue<object>(ExpressionText);
      this.ItemProp = strItemProp;

    }

    /// <summary>
    /// Turns the display text into a literal of the named type; types outside the five handled here
    /// leave Arg null.
    /// </summary>
    public InArg (string ArgName, string ArgDisplayName, string strDisplayArg, bool isArgRequired, string Type)
    {
      this.Name = ArgName;
      this.DisplayName = ArgDisplayName;
      this.DisplayArg = strDisplayArg;
      this.isRequired = isArgRequired;
      this.isRequiredDisplay = isArgRequired == false ? "No" : "Yes";
      this.ArgType = Type;
      Item = new InArgument<object>();

      if ("string".Equals(Type))
      {
        this.Arg = new InArgument<string>(new Literal<string>(strDisplayArg));
      }
      else if ("number".Equals(Type))
      {
        double dnum;
        // A failed parse sets dnum to 0 and the literal is still built, so "12.5" gives 12.5 while
        // "abc" gives 0; parsing follows the current culture.
        Double.TryParse(strDisplayArg, out dnum);
        this.Arg = new InArgument<double>(new Literal<double>(dnum));
      }
      else if ("date".Equals(Type))
      {
        System.DateTime date;
        // A failed parse leaves date as DateTime.MinValue, which then becomes the literal.
        System.DateTime.TryParse(strDisplayArg, out date);

        this.Arg = new InArgument<System.DateTime>(new Literal<System.DateTime>(date));
      }
      else if ("bool".Equals(Type))
      {
        bool bflag;
        // Only "true" or "false" in any letter case parse; any other text gives false.
        Boolean.TryParse(strDisplayArg, out bflag);
        this.Arg = new InArgument<bool>(new Literal<bool>(bflag));
      }
      else if("password".Equals(Type))
      {
        PolicyExecutor.Password pass;
        // The literal is built from pass whether or not TryParse reports success.
        PolicyExecutor.Password.TryParse(strDisplayArg, out pass);
        this.Arg = new InArgument<PolicyExecutor.Password>(new Literal<PolicyExecutor.Password>(pass));
      }
    }

    /// <summary>
    /// The new argument has type T but evaluates argLink's expression, so the same expression now
    /// yields a T.
    /// </summary>
    private static Argument CreateArgument<T>(Argument argLink)
    {
      Argument a = Argument.Create(typeof(T), System.Activities.ArgumentDirection.In);
      a.Expression = argLink.Expression;
      return a;
    }

    /// <summary>
    /// Does nothing when no handler is attached.
    /// </summary>
    private void NotifyPropertyChanged(string info)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(info));
      }
    }
  }

  public class OutArg
  {
    private string _Name;
    public event PropertyChangedEventHandler PropertyChanged;
    public OutArgument Arg {get; set;}
    public string Name
    {
      get { return _Name; }
      set
      {
        if (value != _Name)
        {
          _Name = value;
          NotifyPropertyChanged("Name");
        }
      }
    }

    private string _DisplayName;
    public string DisplayName
    {
      get { return _DisplayName; }
      set
      {
        if (value != _DisplayName)
        {
          _DisplayName = value;
          NotifyPropertyChanged("DisplayName");
        }
      }
    }

    public string ArgType { get; set; }

    public OutArg()
    {
    }

    /// <summary>
    /// Only string, number and date get an argument here; any other Type, password included, leaves
    /// Arg null until AssignVariable sets it.
    /// </summary>
    public OutArg (string ArgName, string ArgDisplayName, string Type)
    {
      this.Name = ArgName;
      this.DisplayName = ArgDisplayName;
      this.ArgType = Type;
      if ("string".Equals(Type))
      {
        this.Arg = new OutArgument<string>();
      }
      else if ("number".Equals(Type))
      {
        this.Arg = new OutArgument<double>();
      }
      else if ("date".Equals(Type))
      {
        this.Arg = new OutArgument<System.DateTime>();
      }

    }

    /// <summary>
    /// Replaces Arg with an output argument whose target is a Visual Basic reference to the named
    /// variable, so the activity's result is written into that variable; whatever the constructor
    /// set is discarded.
    /// </summary>
    public void AssignVariable<T>(string strVariableName)
    {
      this.Arg = new OutArgument<T>();
      this.Arg.Expression =  new Microsoft.VisualBasic.Activities.VisualBasicReference<T>{ ExpressionText = strVariableName};
    }

    private void NotifyPropertyChanged(string info)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(info));
      }
    }
  }

}
