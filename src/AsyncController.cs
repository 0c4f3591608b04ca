using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class AsyncController : MonoBehaviour
{
	#region Variables
	
	private static AsyncController instance;
	private bool enableDebug = false;
	private List<BaseOperation> inProgressOperations;
	
	#endregion Variables
	
	#region Properties

    /// <summary>
    /// Gets the instance.
    /// </summary>
    /// <value>The instance.</value>
	public static AsyncController Instance {
		get {
			// Check for an existing instance
            if (!instance)
            {
                instance = CreateInstance();
            }
			return instance;
		}
	}
	
	#endregion Properties
	
	#region Static Methods

    /// <summary>
    /// Creates the instance.
    /// </summary>
    /// <returns>The instance.</returns>
	private static AsyncController CreateInstance()
	{
		GameObject go = new GameObject("AsyncController");
		AsyncController asyncController = go.AddComponent<AsyncController>();
		
		return asyncController;
	}

    #endregion Static Methods

    #region Event Methods

    /// <summary>
    /// Awake this instance.
    /// </summary>
    void Awake() {
		inProgressOperations = new List<BaseOperation>();

		// Don't destroy this game object
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Raises the disable event.
	/// </summary>
	void OnDisable() {
		// Clearing the instance lets the next Instance access create a fresh controller.
		instance = null;
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
    void Update() {

		// An operation is dropped as soon as its Update returns false; i steps back so the element
		// shifted into this slot is not skipped.
		for (int i = 0; i < inProgressOperations.Count; ++i) {
			if (inProgressOperations[i].Update() == false) {
				if (enableDebug)
					Debug.LogFormat("{0} is done", inProgressOperations[i]);

				// Remove the in progress operation
				inProgressOperations.RemoveAt(i);
				--i;
			}
		}
	}
	
	#endregion Event Methods
	
	#region Methods
	
	/// <summary>
	/// Add the specified operation.
	/// </summary>
	/// <param name="operation">Operation.</param>
	public void Add(BaseOperation operation) {
		inProgressOperations.Add(operation);
	}
	
	/// <summary>
	/// Add the specified operations.
	/// </summary>
	/// <param name="operations">Operations.</param>
	public void AddRange(IEnumerable<BaseOperation> operations) {
		inProgressOperations.AddRange(operations);
	}
	
	#endregion Methods
	
	#region Base Operation Class

    /// <summary>
    /// Base operation.
    /// </summary>
    public abstract class BaseOperation : IEnumerator
    {
        public object Current { get { return null; } }
        /// <summary>
        /// Yielding an operation inside a coroutine waits until IsDone turns true.
        /// </summary>
        public bool MoveNext() { return !IsDone; }
        public void Reset() { }
        public abstract bool Update();
        public abstract bool IsDone { get; }
    }

    #endregion Base Operation Class
	
	#region Resoruces Load Operation Class

	/// <summary>
	/// Resource load operation.
	/// </summary>
	public class ResourceLoadOperation : BaseOperation {

		/// <summary>
		/// The name of the asset path.
		/// </summary>
		protected string assetPath;
		
		/// <summary>
		/// The type of the asset.
		/// </summary>
		protected System.Type assetType;

		/// <summary>
		/// The request.
		/// </summary>
		protected ResourceRequest request;

		/// <summary>
		/// Initializes a new instance of the <see cref="AsyncController.ResourceLoadOperation"/> class.
		/// </summary>
		/// <param name="assetPath">Asset name.</param>
		/// <param name="assetType">Asset type.</param>
		public ResourceLoadOperation(string assetPath, System.Type assetType) {
			this.assetPath = assetPath;
			this.assetType = assetType;
		}
		
		/// <summary>
		/// Gets a value indicating whether this <see cref="AsyncController.ResourceLoadOperation"/> is done.
		/// </summary>
		/// <value><c>true</c> if is done; otherwise, <c>false</c>.</value>
        public override bool IsDone
        {
			// False until Update has run once, because no request exists before then.
			get { return request != null && request.isDone; }
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents the current <see cref="AsyncController.ResourceLoadOperation"/>.
		/// </summary>
		/// <returns>A <see cref="System.String"/> that represents the current <see cref="AsyncController.ResourceLoadOperation"/>.</returns>
		/// <filterpriority>2</filterpriority>
		public override string ToString() {
			return string.Format("(ResourceLoadOperation assetPath=\"{0}\")", assetPath);
		}
		
		/// <summary>
		/// Update this instance.
		/// </summary>
        public override bool Update()
        {
			// Starts the request and returns false, so the controller drops the operation after
			// the first frame while the request keeps running; IsDone tracks it afterwards.
			request = Resources.LoadAsync(assetPath, assetType);
			return false;
		}

        /// <summary>
        /// Get asset.
        /// </summary>
        /// <typeparam name="T">The type of asset.</typeparam>
        public T GetAsset<T>() where T : Object
        {
            if (request != null && request.isDone)
            {
                return request.asset as T;
            }
            return null;
        }
    }

    #endregion Resoruces Load Operation Class
	
	#region Wait All Operation Class

	/// <summary>
	/// Waits for all operation.
	/// </summary>
	public class WaitAllOperation : BaseOperation {
		
		/// <summary>
		/// The operations.
		/// </summary>
		protected List<BaseOperation> operationList;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="AsyncController.WaitAllOperation"/> class.
		/// </summary>
		/// <param name="operations">Operations.</param>
		public WaitAllOperation(params BaseOperation[] operations) {
			operationList = new List<BaseOperation> (operations);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AsyncController.WaitAllOperation"/> class.
		/// </summary>
		/// <param name="operations">Operations.</param>
        public WaitAllOperation(IEnumerable<BaseOperation> operations)
        {
			operationList = new List<BaseOperation>(operations);
		}
		
		/// <summary>
		/// Gets a value indicating whether this <see cref="AsyncController.WaitAllOperation"/> is done.
		/// </summary>
		/// <value><c>true</c> if is done; otherwise, <c>false</c>.</value>
        public override bool IsDone
        {
			// True for an empty list; each listed operation has to be updated elsewhere, as Update
			// here does nothing.
			get {
                foreach (var item in operationList)
                {
                    if (!item.IsDone)
					{
						return false;
                    }
				}
				return true;
			}
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents the current <see cref="AsyncController.WaitAllOperation"/>.
		/// </summary>
		/// <returns>A <see cref="System.String"/> that represents the current <see cref="AsyncController.WaitAllOperation"/>.</returns>
		/// <filterpriority>2</filterpriority>
		public override string ToString() {
			return string.Format("(WaitAllOperation operationCount={0})", operationList.Count);
		}

		/// <summary>
		/// Update this instance.
		/// </summary>
        public override bool Update()
        {
			return false;
		}
	}

    #endregion Wait All Operation Class
}
