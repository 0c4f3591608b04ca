/*
 * Holds the view model whose list properties are being browsed, with each list property's
 * reflection info keyed by its name.
 */
using Gravity.DataBinding;
using System.Collections.Generic;
using System.Reflection;

public class CollectionModelContainer
{
  internal BindableMonoBehaviour owner;
  internal Dictionary<string, PropertyInfo> ownerPropertyList;

  public CollectionModelContainer()
  {
    ownerPropertyList = new Dictionary<string, PropertyInfo>();
  }

  /// <summary>
  /// Empties both so the container can be reused for another view model.
  /// </summary>
  public void Reset()
  {
    owner = null;
    ownerPropertyList.Clear();
  }
}
