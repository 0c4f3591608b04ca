/*
 * Binds a boolean data source, found through the path field, to the DoScale property, so the
 * object's RectTransform switches between scaleValue and normal size. Start creates the binding
 * only if a RectTransform is present. OnDestroy removes the binding from the data context that
 * AddBinding returned.
 */
using UnityEngine;

namespace Gravity.DataBinding
{
    [DisableBindingAttribute]
    public class ScaleSetter : MonoBehaviour
    {
        [SourcePathCustomAttribute("typeof(System.Boolean)")]
        public string path;
        public Vector3 scaleValue;

        private RectTransform target;
        private IBinding binding;
        private IDataContext dataContext;

        /// <summary>
        /// Write-only target of the binding: each incoming value goes straight to SetScale.
        /// </summary>
        public bool DoScale
        {
            set
            {
                SetScale(value);
            }
        }

        private void Start()
        {
            target = GetComponent<RectTransform>();
            if (target == null)
            {
                Debug.LogError("Require RectTransform Component", gameObject);
                return;
            }
            CreateBinding();
        }

        private void OnDestroy()
        {
            BindingUtility.RemoveBinding(binding, dataContext);
        }

        private void CreateBinding()
        {
            binding = new Binding(path, this, "DoScale");
            BindingUtility.AddBinding(binding, transform, out dataContext);
        }

        private void SetScale(bool flag)
        {
            if (flag)
            {
                target.localScale = scaleValue;
            }
            else
            {
                target.localScale = Vector3.one;
            }
        }
    }
}
