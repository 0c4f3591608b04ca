/*
 * Empty bindable view model that ViewModelTester can find and list.
 */
using UnityEngine;
using Gravity.DataBinding;

public class TestViewModel : BindableMonoBehaviour
{
  public TestViewModel()
  {
    
  }
}
