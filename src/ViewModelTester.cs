/*
 * Runtime inspector for data-binding view models. On Start it uses reflection to find each
 * BindableMonoBehaviour subclass in the same assembly that has an instance in the scene, and
 * publishes their names as a bindable list. For the selected instance, UpdatePropertyList builds
 * one PropertyModel row per command or simple-valued property and subscribes each row to the
 * instance's change events. The instance's list-typed properties become choices in
 * ContainerPropertyList. For the chosen list, UpdateCollectionModelList builds rows for the item
 * at index, and PrevCommand and NextCommand step through the items with wrap-around. Switching
 * instance or list unsubscribes the old rows before new ones are built.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Gravity.DataBinding;

public class ViewModelTester : BindableMonoBehaviour
{
  /// <summary>
  /// Source name under which this tester registers with BindUtility at the end of Start.
  /// </summary>
  private static readonly string BindName = "ViewModelTester";

  /// <summary>
  /// Position of the displayed item in the selected list. It is reset to 0 whenever the instance or
  /// the list choice changes.
  /// </summary>
  int index;
  /// <summary>
  /// The observable list currently subscribed, kept so its handler can be removed when another list
  /// is selected.
  /// </summary>
  INotifyCollectionChanged currentRegisteredList;

  List<Type> typeList;
  /// <summary>
  /// Kept parallel to instanceNameList; CurrentSelectedInstance indexes both.
  /// </summary>
  List<BindableMonoBehaviour> instanceList;

  CollectionModelContainer collectionModelContainer;


  List<string> instanceNameList;
  int currentSelectedInstance;
  ObservableList<PropertyModel> propertyList;
  int containerItemIndex;
  List<string> containerPropertyList;
  ObservableList<PropertyModel> collectionModelList;

  /// <summary>
  /// Rows for the properties of the item being browsed in the selected list.
  /// </summary>
  public ObservableList<PropertyModel> CollectionModelList
  {
    get
    {
      return collectionModelList;
    }
    set
    {
      SetProperty(ref collectionModelList, value);
    }
  }

  public int ContainerItemIndex
  {
    get
    {
      return containerItemIndex;
    }
    set
    {
      // Only a real change re-targets: browsing goes back to the first item, the rows are rebuilt
      // and the collection-change subscription moves to the newly chosen list.
      if (SetProperty(ref containerItemIndex, value))
      {
        index = 0;
        UpdateCollectionModelList();
        RegisterCollectionChangeEvent(ContainerItemIndex);
      }
    }
  }

  /// <summary>
  /// Names of the selected instance's list properties, or the single entry None; ContainerItemIndex
  /// indexes this list.
  /// </summary>
  public List<string> ContainerPropertyList
  {
    get
    {
      return containerPropertyList;
    }
    set
    {
      SetProperty(ref containerPropertyList, value);
    }
  }

  /// <summary>
  /// Rows for the selected instance's own command and simple-valued properties.
  /// </summary>
  public ObservableList<PropertyModel> PropertyList
  {
    get
    {
      return propertyList;
    }
    set
    {
      SetProperty(ref propertyList, value);
    }
  }

  public List<string> InstanceNameList
  {
    get
    {
      return instanceNameList;
    }
    set
    {
      SetProperty(ref instanceNameList, value);
    }
  }

  public int CurrentSelectedInstance
  {
    get
    {
      return currentSelectedInstance;
    }
    set
    {
      // Captured before SetProperty overwrites it, so the previous instance can be unsubscribed
      // and released.
      var oldIndex = currentSelectedInstance;
      if (SetProperty(ref currentSelectedInstance, value))
      {
        var oldViewModel = instanceList[oldIndex];
        UpdatePropertyList(oldViewModel);
      }
    }
  }

  public ICommand PrevCommand
  {
    get;
    private set;
  }

  public ICommand NextCommand
  {
    get;
    private set;
  }

  void Start()
  {
    PrevCommand = new RelayCommand(PreviousItem);
    NextCommand = new RelayCommand(NextItem);

    collectionModelContainer = new CollectionModelContainer();
    ContainerPropertyList = new List<string>();
    CollectionModelList = new ObservableList<PropertyModel>();



    // Only the assembly that defines BindableMonoBehaviour is scanned, and the base type and this
    // tester are excluded.
    var viewModelType = typeof(BindableMonoBehaviour);
    var selfType = typeof(ViewModelTester);
    typeList = new List<Type>();
    var listTypes = viewModelType.Assembly.GetTypes();
    foreach (var type in listTypes)
    {
      if (viewModelType.IsAssignableFrom(type) && type != viewModelType && type != selfType)
      {
        typeList.Add(type);
      }
    }

    instanceList = new List<BindableMonoBehaviour>();
    instanceNameList = new List<string>();
    foreach (var type in typeList)
    {
      // One instance per type is listed; types with no instance in the scene are skipped.
      var viewModel = FindObjectOfType(type) as BindableMonoBehaviour;
      if (viewModel == null)
      {
        continue;
      }

      instanceList.Add(viewModel);
      instanceNameList.Add(viewModel.GetType().ToString());
    }

    PropertyList = new ObservableList<PropertyModel>();

    CurrentSelectedInstance = 0;

    // The null argument skips the unsubscribe and release step, since no model was shown before.
    UpdatePropertyList(null);

    BindUtility.AddSource(this, BindName);
  }

  void OnDestroy()
  {
    // Removes the registration made at the end of Start.
    BindUtility.RemoveSource(this);
  }

  void UpdatePropertyList(BindableMonoBehaviour oldViewModel)
  {
    if (oldViewModel != null)
    {
      foreach (var propertyModel in PropertyList)
      {
        // Each row subscribed itself to the old model's PropertyChanged. Removing them stops the
        // old rows from reacting to that model.
        oldViewModel.PropertyChanged -= propertyModel.OnPropertyChange;
      }

      // Models implementing IViewTestHandler get Release when deselected and Init when selected.
      if (oldViewModel is IViewTestHandler)
      {
        (oldViewModel as IViewTestHandler).Release();
      }

      collectionModelContainer.Reset();
      // Cleared here and replaced with the new choices further down.
      ContainerPropertyList = null;
      PropertyList.Clear();

      // The item rows of the old model's list go too, as a model without lists builds none.
      foreach (var item in CollectionModelList)
      {
        if (item.owner != null)
        {
          item.owner.PropertyChanged -= item.OnPropertyChange;
        }
      }
      CollectionModelList.Clear();
    }

    var viewModel = instanceList[CurrentSelectedInstance];

    if (viewModel is IViewTestHandler)
    {
      (viewModel as IViewTestHandler).Init();
    }

    var containterItemList = new List<string>();

    collectionModelContainer.owner = viewModel;

    // Only public instance properties are scanned. The getter's return type picks the row kind:
    // command, list, or simple value (primitive, string or enum). Properties of any other type are
    // skipped.
    var propertyInfoList = viewModel.GetType()
                                   .GetProperties(BindingFlags.Instance |
                                      BindingFlags.Public | BindingFlags.GetProperty);
    foreach (var property in propertyInfoList)
    {
      var returnType = property.GetGetMethod();
      if (typeof(ICommand).IsAssignableFrom(returnType.ReturnType))
      {
        var propertyModel = new PropertyModel();
        propertyModel.PropertyName = property.Name;
        propertyModel.PropertyValue = "Command";
        // The row holds the model's own command object, so invoking it from the view runs it on
        // the model.
        propertyModel.Command = property.GetValue(viewModel, null) as ICommand;
        propertyModel.IsCommandItem = true;
        propertyModel.owner = viewModel;
        propertyModel.ownerProperty = property;
        viewModel.PropertyChanged += propertyModel.OnPropertyChange;
        PropertyList.Add(propertyModel);
      }
      else if (typeof(IList).IsAssignableFrom(returnType.ReturnType))
      {
        // List properties get no row. They become choices for the item browser, with their
        // reflection info stored in the container by name.
        containterItemList.Add(property.Name);
        collectionModelContainer.ownerPropertyList.Add(property.Name, property);
      }
      else if (returnType.ReturnType.IsPrimitive || returnType.ReturnType == typeof(string) || returnType.ReturnType.IsEnum)
      {
        var propertyModel = new PropertyModel();
        propertyModel.PropertyName = property.Name;
        var value = property.GetValue(viewModel, null);
        propertyModel.PropertyValue = value != null ? value.ToString() : "Null";
        propertyModel.InitDefaultCommand();
        propertyModel.IsCommandItem = false;
        propertyModel.owner = viewModel;
        propertyModel.ownerProperty = property;
        viewModel.PropertyChanged += propertyModel.OnPropertyChange;
        PropertyList.Add(propertyModel);
      }
    }

    // With no list properties, the single choice None makes the browsing methods return early.
    if (containterItemList.Count == 0)
    {
      containterItemList.Add("None");
    }

    ContainerPropertyList = containterItemList;
    // The backing field is written directly and the change is raised explicitly below, so bound
    // views refresh the selection for the new choices whatever the setter decides.
    containerItemIndex = 0;
    ContainerItemIndex = 0;
    NotifyPropertyChanged("ContainerItemIndex");
    index = 0;

    // Subscribes to the chosen list's changes, then builds rows for the item at index.
    RegisterCollectionChangeEvent(ContainerItemIndex);
    UpdateCollectionModelList();
  }

  /// <summary>
  /// Steps back one item and wraps to the last: with 3 items, index 0 becomes 2.
  /// </summary>
  void PreviousItem()
  {
    var name = ContainerPropertyList[ContainerItemIndex];
    if (name == "None")
    {
      return;
    }

    var propertyInfo = collectionModelContainer.ownerPropertyList[name];
    var value = propertyInfo.GetValue(collectionModelContainer.owner, null);
    var collection = value as IList;
    if(collection == null)
    {
      return;
    }
    index--;
    if(index < 0)
    {
      index = collection.Count - 1;
    }

    UpdateCollectionModelList();
  }

  /// <summary>
  /// Steps forward one item and wraps to the first: with 3 items, index 2 becomes 0.
  /// </summary>
  void NextItem()
  {
    var name = ContainerPropertyList[ContainerItemIndex];
    if (name == "None")
    {
      return;
    }

    var propertyInfo = collectionModelContainer.ownerPropertyList[name];
    var value = propertyInfo.GetValue(collectionModelContainer.owner, null);
    var collection = value as IList;
    if(collection != null)
    {
      index++;
      if(index >= collection.Count)
      {
        index = 0;
      }
    }
    else
    {
      return;
    }

    UpdateCollectionModelList();
  }

  /// <summary>
  /// Moves the CollectionChanged subscription from the previously watched list to the list at the
  /// given choice.
  /// </summary>
  void RegisterCollectionChangeEvent(int index)
  {
    var name = ContainerPropertyList[index];
    if (name == "None")
    {
      return; 
    }


    var propertyInfo = collectionModelContainer.ownerPropertyList[name];
    var value = propertyInfo.GetValue(collectionModelContainer.owner, null);
    var collection = value as INotifyCollectionChanged;
    if (collection != null)
    {
      if (currentRegisteredList != null)
      {
        currentRegisteredList.CollectionChanged -= currentRegisteredList_CollectionChanged;
      }
      currentRegisteredList = collection;
      currentRegisteredList.CollectionChanged += currentRegisteredList_CollectionChanged;
    }

  }

  /// <summary>
  /// Any change to the watched list rebuilds the rows for the current item.
  /// </summary>
  void currentRegisteredList_CollectionChanged(object arg1, NotifyCollectionChangedEventArgs arg2)
  {
    UpdateCollectionModelList();
  }

  /// <summary>
  /// Rebuilds CollectionModelList for the item at index in the chosen list. A value that is not a
  /// list, or an empty list, leaves the current rows as they are.
  /// </summary>
  void UpdateCollectionModelList()
  {
    var name = ContainerPropertyList[ContainerItemIndex];
    if (name == "None")
    {
      return; 
    }

    var propertyInfo = collectionModelContainer.ownerPropertyList[name];
    var value = propertyInfo.GetValue(collectionModelContainer.owner, null);
    var collection = value as IList;
    if(collection == null || collection.Count == 0)
    {
      return;
    }
    // After items are removed, an index past the end falls back to the first item.
    if(index >= collection.Count)
    {
      index = 0;
    }

    // Old rows are unsubscribed from their item before clearing, so they stop reacting to it.
    foreach (var item in CollectionModelList)
    {
      if (item.owner != null)
      {
        item.owner.PropertyChanged -= item.OnPropertyChange;
      }
    }
    CollectionModelList.Clear();
    var item_type = collection[index].GetType();
    // DeclaredOnly limits the rows to properties declared by the item's own type, not inherited
    // ones.
    var propertyInfoList = item_type.GetProperties(BindingFlags.Instance | BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.GetProperty);
    foreach (var property in propertyInfoList)
    {
      var returnType = property.GetGetMethod();
      if (typeof(ICommand).IsAssignableFrom(returnType.ReturnType))
      {
        var propertyModel = new PropertyModel();
        propertyModel.PropertyName = property.Name;
        propertyModel.PropertyValue = "Command";
        propertyModel.Command = property.GetValue(collection[index], null) as ICommand;
        propertyModel.IsCommandItem = true;
        propertyModel.owner = collection[index] as INotifyPropertyChanged;
        propertyModel.ownerProperty = property;
        // Items that raise no change notifications are shown without updates.
        if (propertyModel.owner != null)
        {
          propertyModel.owner.PropertyChanged += propertyModel.OnPropertyChange;
        }
        CollectionModelList.Add(propertyModel);
      }
      else if (returnType.ReturnType == typeof(IList))
      {
        continue;
      }
      else if (returnType.ReturnType.IsPrimitive || returnType.ReturnType == typeof(string) || returnType.ReturnType.IsEnum)
      {
        var propertyModel = new PropertyModel();
        propertyModel.PropertyName = property.Name;
        var value1 = property.GetValue(collection[index], null);
        propertyModel.PropertyValue = value1 != null ? value1.ToString() : "Null";
        propertyModel.InitDefaultCommand();
        propertyModel.IsCommandItem = false;
        propertyModel.owner = collection[index] as INotifyPropertyChanged;
        propertyModel.ownerProperty = property;
        // Items that raise no change notifications are shown without updates.
        if (propertyModel.owner != null)
        {
          propertyModel.owner.PropertyChanged += propertyModel.OnPropertyChange;
        }
        CollectionModelList.Add(propertyModel);
      }
    }
  }

}
