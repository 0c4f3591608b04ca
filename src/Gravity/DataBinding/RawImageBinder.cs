/*
 * Binds a RawImage's texture, color and uvRect to paths in the nearest data context. Start builds
 * one Binding per non-empty source path, then looks up the data context from this transform and
 * registers the whole list; OnDestroy removes that same list. The texture path goes through
 * CurrentSprite with the converter named by spriteConverterName, while color and uvRect bind
 * directly to the RawImage's own properties.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Gravity.DataBinding
{
    /// <summary>
    /// 可以同时绑定RawImage的Texture/UVRect/Color
    /// </summary>
    public class RawImageBinder : UnityEngine.MonoBehaviour {

        public string spriteSourcePath;

        //属性 string-Sprite Texture2D-Texture
        public string spriteConverterName;

        public string colorSourcePath;

        public string uvRectSourcePath;

        private List<IBinding> bindingList;
        private IDataContext dataContext;
        RawImage target;

        /// <summary>
        /// Acts as a write-only target: the getter always returns null, and the setter puts the
        /// sprite's texture onto the RawImage.
        /// </summary>
        public Sprite CurrentSprite
        {
            get
            {
                return null;
            }
            set
            {
                target.texture = (Texture)value.texture;
            }
        }

        void Start()
        {
            // CreateBinding has to run first, because it resolves target and fills bindingList
            // before the list is registered.
            CreateBinding();
            dataContext = BindingUtility.FindDataContext(transform);
            if (dataContext == null)
            {
                UnityEngine.Debug.LogError("Failed to find DataContext");
            }
            else
            {
                dataContext.AddBinding(bindingList);
            }
        }

        void OnDestroy()
        {
            if (dataContext != null)
            {
                dataContext.RemoveBinding(bindingList);
            }
        }

        private void CreateBinding()
        {
            // The color and uvRect bindings below take this.target as their object, so it must be
            // resolved before they are built.
            target = this.GetComponent<RawImage>();
            bindingList = new List<IBinding>();
            //创建Binding
            if (!string.IsNullOrEmpty(this.spriteSourcePath))
            {
                var value = ValueConverterProvider.Instance.GetValueConverter(this.spriteConverterName);
                Binding spriteBinding = new Binding(this.spriteSourcePath, this, "CurrentSprite",value);
                bindingList.Add(spriteBinding);
            }

            //创建Binding
            if (!string.IsNullOrEmpty(this.colorSourcePath))
            {

                Binding spriteBinding = new Binding(this.colorSourcePath, this.target, "color");
                bindingList.Add(spriteBinding);
            }

            if (!string.IsNullOrEmpty(this.uvRectSourcePath))
            {
                Binding spriteBinding = new Binding(this.uvRectSourcePath, this.target, "uvRect");
                bindingList.Add(spriteBinding);
            }
        }
    }
}
