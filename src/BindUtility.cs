/*
 * Wrappers over BindingManager that skip a null source or a missing manager; additions also skip a
 * name already in use, so the first source under a name keeps it.
 */
using Gravity.DataBinding;

public class BindUtility {

    public static void AddSource(object source, string name)
    {
        if (source == null)
        { 
            return;
        }

        BindingManager bindingManager = BindingManager.Instance;
        if (bindingManager == null) {
            return;
        }

        if (bindingManager.GetSource(name) != null) {
            return;
        }
        
        bindingManager.AddSource(source, name);
    }

    public static void RemoveSource(object source)
    {
        if (source == null)
        { 
            return;
        }

        BindingManager bindingManager = BindingManager.Instance;
        if (bindingManager == null) {
            return;
        }

        // Removal is by object, not by name.
        bindingManager.RemoveSource(source);
    }
}
