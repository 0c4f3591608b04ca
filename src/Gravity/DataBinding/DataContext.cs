// DataContext: the component that gives the bindings of its object and of the objects below it their source.
using System.Collections.Generic;
using UnityEngine;

namespace Gravity.DataBinding
{
    public class DataContext : MonoBehaviour, IDataContext
    {
        /// <summary>
        /// The name under which a view model registered with BindingManager; when set, the source
        /// follows what BindingManager holds under that name. Item views leave it empty and get
        /// their Source set by the code that creates them.
        /// </summary>
        public string sourceName;

        private object source;
        private List<IBinding> bindingList = new List<IBinding>();

        /// <summary>
        /// Setting a new source binds every binding to it; null leaves them unbound.
        /// </summary>
        public object Source
        {
            get { return source; }
            set
            {
                source = value;
                foreach (var binding in bindingList)
                {
                    binding.Unbind();
                    if (source != null)
                    {
                        binding.Bind(source);
                    }
                }
            }
        }

        public bool IsBound
        {
            get { return source != null; }
        }

        public List<IBinding> BindingList
        {
            get { return bindingList; }
        }

        public void AddBinding(IBinding binding)
        {
            bindingList.Add(binding);
            if (source != null)
            {
                binding.Bind(source);
            }
        }

        public void AddBinding(IEnumerable<IBinding> bindings)
        {
            foreach (var binding in bindings)
            {
                AddBinding(binding);
            }
        }

        public void RemoveBinding(IBinding binding)
        {
            binding.Unbind();
            bindingList.Remove(binding);
        }

        public void RemoveBinding(IEnumerable<IBinding> bindings)
        {
            foreach (var binding in bindings)
            {
                RemoveBinding(binding);
            }
        }

        /// <summary>
        /// View models register in their own Awake or Start, in no fixed order with the binders, so the
        /// named source is looked up every frame.
        /// </summary>
        void Update()
        {
            if (string.IsNullOrEmpty(sourceName) || BindingManager.Instance == null)
            {
                return;
            }
            object named = BindingManager.Instance.GetSource(sourceName);
            if (named != source)
            {
                Source = named;
            }
        }
    }
}
