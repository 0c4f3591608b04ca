/*
 * One display row for a reflected property, holding its name, value text, whether it is a command,
 * and a command to invoke. Property setters go through SetProperty, which raises the change events
 * that bound views listen to. OnPropertyChange is subscribed to the owner's PropertyChanged event
 * and re-reads ownerProperty into PropertyValue.
 */
using System.Reflection;
using Gravity.DataBinding;

public class PropertyModel : BindableObject
{
  bool isCommandItem;
  string propertyName;
  string propertyValue;

  internal PropertyInfo ownerProperty;
  internal INotifyPropertyChanged owner;

  public bool IsCommandItem
  {
    get
    {
      return isCommandItem;
    }
    set
    {
      SetProperty(ref isCommandItem, value);
    }
  }

  public string PropertyName
  {
    get
    {
      return propertyName;
    }
    set
    {
      SetProperty(ref propertyName, value);
    }
  }


  public string PropertyValue
  {
    get
    {
      return propertyValue;
    }
    set
    {
      SetProperty(ref propertyValue, value);
    }
  }

  public ICommand Command
  {
    get;
    set;
  }

  public void InitDefaultCommand()
  {
    // Non-command rows get a command that does nothing, so Command is not left null once this is
    // called.
    Command = new RelayCommand(DoNothing);
  }

  void DoNothing()
  {

  }

  /// <summary>
  /// arg1 is the sender and arg2 the changed property name.
  /// </summary>
  internal void OnPropertyChange(object arg1, string arg2)
  {
    // A null name is treated as a change to every property of the owner, so the value is refreshed
    // too. Events from other senders or about other properties are ignored.
    if (arg2 == null && owner == arg1)
    {
      var value = ownerProperty.GetValue(arg1, null);
      // A null value is shown as the text Null rather than an empty string.
      PropertyValue = value != null ? value.ToString() : "Null";
    }
    else if (arg2 == propertyName && arg1 == owner)
    {
      var value = ownerProperty.GetValue(arg1, null);
      PropertyValue = value != null ? value.ToString() : "Null";
    }
  }

}
