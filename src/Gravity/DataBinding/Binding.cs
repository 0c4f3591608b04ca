using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Gravity.DataBinding
{
    /// <summary>
    /// Bind attaches to a source object, and Unbind releases it; IsBound reports which state holds.
    /// </summary>
    public interface IBinding
    {
        bool IsBound { get; }
        void Bind(object source);
        void Unbind();
    }

    /// <summary>
    /// ViewChanged lets listeners react after Filter or Sort produce a new view.
    /// </summary>
    public interface ICollectionView
    {
        event Action ViewChanged;


        /// <summary>
        /// 集合中的元素的个数
        /// </summary>
        int Count { get; }

        /// <summary>
        /// 控制显示元素的过滤委托
        /// </summary>
        Predicate<object> Filter { get; set; }

        /// <summary>
        /// 对集合中的数据排序的委托
        /// </summary>
        Func<object, object, int> Sort { get; set; }

        /// <summary>
        /// Refresh reapplies Filter and Sort; changing those delegates is expected to be followed
        /// by this call.
        /// </summary>
        void Refresh();

    }

    public interface ICollectionViewItem
    {
        /// <summary>
        /// Index is settable so a view item can be told its position after a sort or filter moves
        /// it.
        /// </summary>
        int Index { get; set; }
    }

    public interface ICommand
    {
        bool CanExecute();
        void Execute();
    }

    public interface IDataContext
    {
        object Source { get; set; }
        bool IsBound { get; }
        //如果没有 Bounding List，GameObject 自身的 Binding
        //也无法停用，所有的 Binding 都会被启用
        List<IBinding> BindingList { get; }

        /// <summary>
        /// Both overloads exist so bindings can be added or removed one at a time or as a batch.
        /// </summary>
        void AddBinding(IBinding binding);
        void AddBinding(IEnumerable<IBinding> bindings);

        void RemoveBinding(IBinding binding);
        void RemoveBinding(IEnumerable<IBinding> bindings);
    }

    /// <summary>
    /// Unlike IViewFactory, this factory also supplies the list of ids to display and can trigger a
    /// redraw.
    /// </summary>
    public interface IDynamicViewFactory
    {
        GameObject CreateViewItem();
        void ReleaseViewItem(GameObject view);
        List<int> GetDynamicList();
        void RefreshView();
    }
    public enum NotifyCollectionChangedAction
    {
        /// <summary>
        /// An item was added to the collection.
        /// </summary>
        Add,

        /// <summary>
        /// An item was removed from the collection.
        /// </summary>
        Remove,

        /// <summary>
        /// An item. was replaced.
        /// </summary>
        Replace,

        /// <summary>
        /// An item was moved within the collection.
        /// </summary>
        Move,

        /// <summary>
        /// The entire list was cleared.
        /// </summary>
        Reset
    }

    public interface INotifyCollectionChanged
    {
        /// <summary>
        /// The sender is passed as object together with the change details, instead of using the
        /// standard event-handler pattern.
        /// </summary>
        event Action<object, NotifyCollectionChangedEventArgs> CollectionChanged;
    }

    public interface INotifyPropertyChanged
    {
        /// <summary>
        /// This is a separate interface from System.ComponentModel.INotifyPropertyChanged; the
        /// event gives only the sender and the property name.
        /// </summary>
        event Action<object, string> PropertyChanged;
    }

    public interface IValueConverter
    {
        /// <summary>
        /// Name gives each converter a string key to look it up by.
        /// </summary>
        string Name { get; }
        object Convert(object value, Type targetType);
        object ConvertBack(object value, Type targetType);
    }

    public interface IViewFactory
    {
        GameObject CreateViewItem();
        void ReleaseViewItem(GameObject view);
    }

    /// <summary>
    /// Binding: carries the value at a dotted source path (e.g. "Model.Name") to a property of the target,
    /// through the converter when one is given, and again each time an object on the path notifies the
    /// change of the property it holds, or of all its properties (a null or empty name).
    /// </summary>
    public class Binding : IBinding
    {
        private readonly string sourcePath;
        private readonly string[] pathNames;
        private readonly object target;
        private readonly System.Reflection.PropertyInfo targetProperty;
        private readonly IValueConverter converter;

        private object source;
        // observed[i] is the object on the path that holds pathNames[i], when it notifies changes.
        private readonly INotifyPropertyChanged[] observed;

        public Binding(string sourcePath, object target, string targetProperty, IValueConverter converter = null)
        {
            this.sourcePath = sourcePath;
            this.pathNames = sourcePath.Split('.');
            this.target = target;
            this.targetProperty = target.GetType().GetProperty(targetProperty);
            this.converter = converter;
            this.observed = new INotifyPropertyChanged[pathNames.Length];
        }

        public bool IsBound
        {
            get { return source != null; }
        }

        public void Bind(object source)
        {
            Unbind();
            this.source = source;
            Observe();
            UpdateTarget();
        }

        public void Unbind()
        {
            for (int i = 0; i < observed.Length; i++)
            {
                if (observed[i] != null)
                {
                    observed[i].PropertyChanged -= OnSourcePropertyChanged;
                    observed[i] = null;
                }
            }
            source = null;
        }

        /// <summary>
        /// Pushes the target property's value back to the source path once.
        /// </summary>
        public void UpdateSource()
        {
            if (source == null)
            {
                return;
            }
            object value = targetProperty.GetValue(target, null);
            if (converter != null)
            {
                value = converter.ConvertBack(value, Utility.FindProperty(source.GetType(), sourcePath).PropertyType);
            }
            Utility.SetPropertyValue(source, sourcePath, value);
        }

        private void Observe()
        {
            object current = source;
            for (int i = 0; i < pathNames.Length && current != null; i++)
            {
                observed[i] = current as INotifyPropertyChanged;
                if (observed[i] != null)
                {
                    observed[i].PropertyChanged += OnSourcePropertyChanged;
                }
                System.Reflection.PropertyInfo pi = current.GetType().GetProperty(pathNames[i]);
                current = pi == null ? null : pi.GetValue(current, null);
            }
        }

        private void UpdateTarget()
        {
            object value = Utility.GetPropertyValue(source, sourcePath);
            if (converter != null)
            {
                value = converter.Convert(value, targetProperty.PropertyType);
            }
            targetProperty.SetValue(target, value, null);
        }

        private void OnSourcePropertyChanged(object sender, string propertyName)
        {
            for (int i = 0; i < observed.Length; i++)
            {
                if (observed[i] == sender && (string.IsNullOrEmpty(propertyName) || pathNames[i] == propertyName))
                {
                    // An object further down the path may have been replaced, so the path is observed anew.
                    Bind(source);
                    return;
                }
            }
        }
    }
}
