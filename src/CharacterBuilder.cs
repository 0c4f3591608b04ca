/*
 * Assembles a character from one prefab per element type under a rigged root, and can merge the
 * skinned parts into one mesh. Build, or BuildAsync after loading every asset through
 * AsyncController, destroys parts the config no longer names, then changes models and materials
 * element by element. The public change methods load from Resources and hand off to DoChangeModel
 * and DoChangeMaterial, which do the scene work. instanceDictionary keeps, per element type, the
 * live model, its loaded names and the material captured before the first swap. Combine replaces
 * non-skipCombine parts with one SkinnedMeshRenderer on combinedNode, and each build undoes that
 * first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Gravity;
using Debug = UnityEngine.Debug;

// 캐릭터 모델링 빌드
// 	기본 구조는 NPC모델링 처럼, 뼈대에 각각의 프리팹 연결하여 처리 하나
// 	동적으로 프리팹을 교체할 수 있는 구조
// 	(ex: 캐릭터 변신, 아바타 교체 등)
public class CharacterBuilder : MonoBehaviour
{
	// Hierarchy에 포함된 Transform
	public Transform rootNode;			// Animator 있는 Scale 1.0
	public Transform modelNode;  		// 프리팹 로드 위치, Yaw 180.0
	public Transform combinedNode; 		// BakeMesh를 통해 통합된 메쉬, Yaw 180.0

	/// <summary>
	/// Passed with each element type to CharacterElementMeta.Get when choosing the parent node and
	/// combine flag.
	/// </summary>
	public bool isFemale;
	/// <summary>
	/// Handed to AnimationClipOverrider.ReplaceAnimationClip whenever a newly instantiated model
	/// carries that component.
	/// </summary>
	public BuilderAnimatorType builderAnimatorType;
	/// <summary>
	/// Searched by GetNode for the first entry whose name equals an element's modelParentNode, such
	/// as "HatNode".
	/// </summary>
	public List<NodeConfig> nodeConfigs;

	// debug options
	public bool enableDebug;

	private bool isCombined; // 통합된 메쉬 여부
	private Dictionary<CharacterElementType, ElementInstance> instanceDictionary; // element instance dictionary

	public bool IsCombined
	{
		get { return isCombined; }
	}

	void Awake()
	{
		// Entries are added only by DoChangeModel and removed only by Clear; destroying a part
		// keeps its entry, with loadedModelName set to null.
		instanceDictionary = new Dictionary<CharacterElementType, ElementInstance>();
	}

	// clear all objects
	public void Clear()
	{
		if( enableDebug )
		{
			Debug.Log( "Clear" );
		}

		// Only entries whose model object still exists are destroyed; every entry is then dropped,
		// so later builds start with fresh ElementInstance objects.
		foreach( var item in instanceDictionary )
		{
			var instance = item.Value;
			if( instance.model != null )
			{
				instance.DestroyInstance();
			}
		}

		instanceDictionary.Clear();

		// Parts absorbed by Combine were already destroyed, so the merged renderer must also go or
		// it would stay visible after Clear.
		ClearCombined();
	}

	// clear combined
	public void ClearCombined()
	{
		isCombined = false;

		// Destroys the generated Mesh asset as well as the renderer component, and Combine later
		// adds a fresh renderer; combinedNode must be assigned.
		var mesh = combinedNode.GetComponent<SkinnedMeshRenderer>();
		if( mesh != null )
		{
			if( mesh.sharedMesh != null )
			{
				GameObject.Destroy( mesh.sharedMesh );
			}
			GameObject.DestroyImmediate( mesh );
		}
	}

	// combine models
	public void Combine()
	{
		// Merged parts were destroyed and now have loadedModelName null, so a second run would
		// only find skipCombine parts; it is refused until ClearCombined resets the flag.
		if( isCombined )
		{
			Debug.LogWarning( "Already combined" );
			return;
		}

		if( enableDebug )
		{
			Debug.Log( "Start Combine" );
		}

		var sw = Stopwatch.StartNew();

		var combine = new List<CombineInstance>();
		var materials = new List<Material>();
		var bones = new List<Transform>();
		var instances = new List<ElementInstance>();

		// ----- execute BakeMesh -----
		// 인스턴스별로 Mesh를 BakeMesh하여
		// combine 리스트에 넣은 다음
		//  CombineMeshes()시 Mesh 통합한다

		foreach( var item in instanceDictionary )
		{
			// Parts flagged skipCombine (Hat, Bag and the weapon types in CharacterElementMeta)
			// stay as separate objects on their own nodes.
			var meta = CharacterElementMeta.Get( item.Key, isFemale );
			if( meta.skipCombine )
			{
				continue;
			}

			var instance = item.Value;
			// An entry emptied by RemoveModel or RemoveUnused has no live model and is skipped.
			if( instance.model == null || instance.loadedModelName == null )
			{
				continue;
			}
			// Only the first SkinnedMeshRenderer under each part is merged; a part without one is
			// left in place and not destroyed.
			var smr = instance.model.GetComponentInChildren<SkinnedMeshRenderer>();
			if( smr == null )
			{
				continue;
			}

			instances.Add( instance );
			materials.AddRange( smr.materials );

			// One CombineInstance per submesh, in the same order as the part's materials, so
			// combined submesh N uses materials[N] as long as each renderer has one material per
			// submesh. For example, a body with 2 submeshes followed by feet with 1 gives
			// submeshes 0 and 1 with the body materials and submesh 2 with the feet material.
			for( int i = 0 ; i < smr.sharedMesh.subMeshCount ; ++i )
			{
				var ci = new CombineInstance {
					mesh = smr.sharedMesh,
					subMeshIndex = i
				};
				combine.Add( ci );
			}

			// 이 instance에서 사용된 본들도 모두 추가
			bones.AddRange( smr.bones );
		}

		var combinedRenderer = combinedNode.GetComponent<SkinnedMeshRenderer>();
		if( combinedRenderer == null )
		{
			combinedRenderer = combinedNode.gameObject.AddComponent<SkinnedMeshRenderer>();
		}

		combinedRenderer.sharedMesh = new Mesh();
		// mergeSubMeshes false keeps every source submesh separate for that material mapping, and
		// useMatrices false ignores the CombineInstance transforms, which are left unset.
		combinedRenderer.sharedMesh.CombineMeshes( combine.ToArray(), false, false );

		combinedRenderer.bones = bones.ToArray();
		combinedRenderer.materials = materials.ToArray();

		// ----- Destory Instances -----
		// 통합된 인스턴스는 삭제

		foreach( var instance in instances )
		{
			instance.DestroyInstance();
		}

		isCombined = true;

		sw.Stop();

		if( enableDebug )
		{
			Debug.LogFormat( "End Combine, elapsed={0}ms", sw.ElapsedMilliseconds );
		}
	}

	// 캐릭터를 빌드한다
	public void Build( CharacterConfig config )
	{
		if( enableDebug )
		{
			Debug.LogFormat( "Build config={0}", config.ToJson() );
		}

		var sw = Stopwatch.StartNew();

		// The merged mesh is removed before any part changes; otherwise it would stay visible
		// alongside the parts re-instantiated below.
		if( isCombined )
		{
			ClearCombined();
		}

		// Runs before the loop, so elements the config drops or leaves without a model name are
		// destroyed first.
		RemoveUnused( config );

		foreach( var item in config.dictionary )
		{
			var ce = item.Value;

			// When the model is unchanged, ChangeModel restores the captured default material. An
			// element with no material name in the config therefore returns to its prefab's look,
			// and one with a name has that material reapplied by ChangeMaterial.
			if( !String.IsNullOrEmpty( ce.modelName ) )
			{
				ChangeModel( ce );
			}

			if( !String.IsNullOrEmpty( ce.materialName ) )
			{
				ChangeMaterial( ce );
			}
		}

		sw.Stop();

		if( enableDebug )
		{
			Debug.LogFormat( "End Build, elapsed={0}ms", sw.ElapsedMilliseconds );
		}
	}

	// 캐릭터를 빌드한다 (coroutine use asyncController)
	public IEnumerator BuildAsync( CharacterConfig config )
	{
		if( enableDebug )
		{
			Debug.LogFormat( "BuildAsync config={0}", config.ToJson() );
		}

		var sw = Stopwatch.StartNew();

		// collecting async operations from AsyncController

		var asyncDictionary = new Dictionary<string, AsyncController.ResourceLoadOperation>();

		foreach( var item in config.dictionary )
		{
			var ce = item.Value;

			if( !String.IsNullOrEmpty( ce.modelName ) )
			{
				var assetPath = GetResourcePath( ce.elementType, ce.modelName );
				var request = LoadAssetAsync<GameObject>( assetPath );
				asyncDictionary.Add( assetPath, request );
			}

			if( !String.IsNullOrEmpty( ce.materialName ) )
			{
				var assetPath = GetResourcePath( ce.elementType, ce.materialName );
				var request = LoadAssetAsync<Material>( assetPath );
				asyncDictionary.Add( assetPath, request );
			}
		}

		var asyncList = new List<AsyncController.BaseOperation>();

		foreach( var item in asyncDictionary )
		{
			asyncList.Add( item.Value );
		}

		// wait until all operations are finished
		var waitAll = new AsyncController.WaitAllOperation( asyncList );
		// Every load is started and awaited before the scene is touched, so the old character
		// stays intact while loading.
		AsyncController.Instance.Add( waitAll );
		yield return StartCoroutine( waitAll );

		// From here the steps mirror Build, but DoChangeModel and DoChangeMaterial are called
		// directly, so models are re-instantiated and materials reapplied even when names are
		// unchanged.
		if( isCombined )
		{
			ClearCombined();
		}

		RemoveUnused( config );

		foreach( var item in config.dictionary )
		{
			var ce = item.Value;

			if( !String.IsNullOrEmpty( ce.modelName ) )
			{
				var assetPath = GetResourcePath( ce.elementType, ce.modelName );
				// Uses the path computed before the wait, so the config must not gain new names
				// during loading or this lookup throws.
				var request = asyncDictionary[ assetPath ];
				var prefab = request.GetAsset<GameObject>();
				DoChangeModel( ce, prefab );
			}

			if( !String.IsNullOrEmpty( ce.materialName ) )
			{
				var assetPath = GetResourcePath( ce.elementType, ce.materialName );
				var request = asyncDictionary[ assetPath ];
				var mat = request.GetAsset<Material>();
				DoChangeMaterial( ce, mat );
			}
		}

		sw.Stop();

		if( enableDebug )
		{
			Debug.LogFormat( "End BuildAsync, elapsed={0}ms", sw.ElapsedMilliseconds );
		}
	}

	// change model
	public void ChangeModel( CharacterElement ce )
	{
		if( enableDebug )
		{
			Debug.LogFormat( "ChangeModel ce={0}", ce.ToJson() );
		}

		if( String.IsNullOrEmpty( ce.modelName ) )
		{
			Debug.LogWarning( "model name is null" );
			return;
		}

		var instance = GetInstance( ce.elementType ); // 생성된 인스턴스가 있나

		// A name match means the part is live, because DestroyInstance clears loadedModelName;
		// then only the material is reset to its captured default and nothing is reloaded.
		if( instance != null && instance.loadedModelName == ce.modelName )
		{
			instance.RestoreMaterial();

			if( enableDebug )
			{
				Debug.LogFormat( "Model {0} is already loaded", ce.modelName );
			}
			return;
		}

		// 	resource로부터 동기로드 하고 생성한다
		// 	- resource path 작성 필요
		string assetPath = GetResourcePath( ce.elementType, ce.modelName );

		// 리소스 경로로 라이브로드
		var prefab = Resources.Load<GameObject>( assetPath );

		// Resources.Load returns null when no asset exists at the path, and DoChangeModel needs a
		// non-null prefab.
		DoChangeModel( ce, prefab );
	}

	// change model
	public IEnumerator ChangeModelAsync( CharacterElement ce )
	{
		if( enableDebug )
		{
			Debug.LogFormat( "ChangeModelAsync ce={0}", ce.ToJson() );
		}

		if( String.IsNullOrEmpty( ce.modelName ) )
		{
			Debug.LogWarning( "model name is null" );
			yield break;
		}

		var instance = GetInstance( ce.elementType ); // 생성된 인스턴스가 있나

		if( instance != null && instance.loadedModelName == ce.modelName )
		{
			instance.RestoreMaterial();
			if( enableDebug )
			{
				Debug.LogFormat( "Model {0} is already loaded", ce.modelName );
			}
			yield break;
		}

		string assetPath = GetResourcePath( ce.elementType, ce.modelName );

		var request = LoadAssetAsync<GameObject>( assetPath );
		yield return StartCoroutine( request );

		var prefab = request.GetAsset<GameObject>();
		DoChangeModel( ce, prefab );
	}

	// remove model
	public void RemoveModel( CharacterElement ce )
	{
		if( enableDebug )
		{
			Debug.LogFormat( "RemoveModel ce={0}", ce.ToJson() );
		}

		// Only the part is destroyed; its ElementInstance stays in the dictionary with its names
		// cleared.
		var instance = GetInstance( ce.elementType );
		if( instance == null || instance.model == null )
		{
			return;
		}

		instance.DestroyInstance();
	}

	// activate or deactivate the model's parent node
	public void ActiveModel( CharacterElement ce, bool isActive )
	{
		if( enableDebug )
		{
			Debug.LogFormat( "RemoveModel ce={0}", ce.ToJson() );
		}

		var instance = GetInstance( ce.elementType );
		if( instance == null || instance.model == null )
		{
			return;
		}

		if( instance.model )
		{
			var meta = CharacterElementMeta.Get( ce.elementType, isFemale );
			// Body, Feet and Head have no parent node name, so this resolves to modelNode and
			// toggles every part placed under it, not just this element.
			var parentNode = GetNode( meta.modelParentNode );

			parentNode.gameObject.SetActive(isActive);
		}
	}

	// change material
	public void ChangeMaterial( CharacterElement ce )
	{
		if( enableDebug )
		{
			Debug.LogFormat( "ChangeMaterial ce={0}", ce.ToJson() );
		}

		if( String.IsNullOrEmpty( ce.materialName ) )
		{
			Debug.LogWarning( "material name is null" );
			return;
		}

		var instance = GetInstance( ce.elementType ); // 생성된 인스턴스가 있나
		// A material needs a live model to apply to, so ChangeMaterial must run after ChangeModel
		// for the same element.
		if( instance == null || instance.model == null )
		{
			Debug.LogWarning ( "Model is not loaded" );
			return;
		}

		// Skips reloading when the same material is already applied; an unchanged ChangeModel
		// clears this name through RestoreMaterial, so Build reapplies it.
		if( instance.loadedMaterialName == ce.materialName )
		{
			if( enableDebug )
			{
				Debug.LogFormat( "Material {0} is already loaded", ce.materialName );
			}
			return;
		}

		// 	resource로부터 동기로드 하고 생성한다
		// 	- resource path 작성 필요
		string assetPath = GetResourcePath( ce.elementType, ce.materialName );

		// 리소스 경로로 라이브로드
		var mat = Resources.Load<Material>( assetPath );

		DoChangeMaterial( ce, mat );
	}

	// change material
	public IEnumerator ChangeMaterialAsync( CharacterElement ce )
	{
		if( enableDebug )
		{
			Debug.LogFormat( "ChangeMaterialAsync ce={0}", ce.ToJson() );
		}

		if( String.IsNullOrEmpty( ce.materialName ) )
		{
			Debug.LogWarning( "material name is null" );
			yield break;
		}

		var instance = GetInstance( ce.elementType ); // 생성된 인스턴스가 있나
		if( instance == null || instance.model == null )
		{
			Debug.LogWarning( "Model is not loaded" );
			yield break;
		}

		if( instance.loadedMaterialName == ce.materialName )
		{
			if( enableDebug )
			{
				Debug.LogFormat( "Material {0} is already loaded", ce.materialName );
			}
			yield break;
		}

		string assetPath = GetResourcePath( ce.elementType, ce.materialName );

		var request = LoadAssetAsync<Material>( assetPath );
		yield return StartCoroutine( request );

		var mat = request.GetAsset<Material>();
		DoChangeMaterial( ce, mat );
	}

	// nodeConfigs에서 이름으로 노드를 찾는다
	public Transform GetNode( string name )
	{
		// An empty name places the element directly under modelNode; an unknown name is logged and
		// also falls back to modelNode.
		if( String.IsNullOrEmpty( name ) )
		{
			return modelNode;
		}

		var c = nodeConfigs.Find( x => x.name == name );
		if( c == null )
		{
			Debug.LogErrorFormat( "Invalid node name {0}", name );
			return modelNode;
		}

		return c.node;
	}

	// returns ElementInstance for given element type
	public ElementInstance GetInstance( CharacterElementType elementType )
	{
		ElementInstance instance = null;
		// Returns null when the type has no entry; a non-null result may still hold a destroyed
		// model, so callers also check model or loadedModelName.
		instanceDictionary.TryGetValue( elementType, out instance );
		return instance;
	}

	#region PRIVATE

	// CharacterConfig config에 없는 instance는 삭제
	private void RemoveUnused( CharacterConfig config )
	{
		var unusedList = new List<ElementInstance>();

		foreach( var item in instanceDictionary )
		{
			// An element is unused when the config has no entry for its type, or its model name is
			// null or empty; a material name alone does not keep it.
			var ce = config.Get( item.Key );
			if( ce == null || String.IsNullOrEmpty( ce.modelName ) )
			{
				unusedList.Add( item.Value );
			}
		}

		foreach( var instance in unusedList )
		{
			instance.DestroyInstance();
		}
	}

	// change model, asset loaded
	private void DoChangeModel( CharacterElement ce, GameObject prefab )
	{
		if( enableDebug )
		{
			Debug.LogFormat( "DoChangeModel prefab={0}", prefab );
		}

		var instance = GetInstance( ce.elementType );
		// The entry is created on first use and reused afterwards, so a reference from GetInstance
		// stays the same across model changes.
		if( instance == null )
		{
			instance = new ElementInstance();
			instanceDictionary.Add( ce.elementType, instance );
		}

		// 원본(resource)에서 복사하고 (Clone)
		if( instance.model != null )
		{
			// DestroyInstance also clears the old names and the captured default material.
			instance.DestroyInstance();
		}

		// 모델 생성
		var model = GameObject.Instantiate( prefab );

		// 부모 노드 얻어오고
		var meta = CharacterElementMeta.Get( ce.elementType, isFemale );
		var parentNode = GetNode( meta.modelParentNode );

		// 부모 설정
		model.transform.SetParent( parentNode, false );
		// SetParent with worldPositionStays false, followed by zero position, identity rotation
		// and unit scale, puts the model exactly on the parent's frame whatever the prefab's root
		// transform was.
		model.transform.localPosition = Vector3.zero;
		model.transform.localRotation = Quaternion.identity;
		model.transform.localScale = Vector3.one;


		// Model에 BoneData Component를 붙여ㅙ
		// 스켈레톤 계층 구조를 자동으로 연결되도록 설정
		var boneDataArray = model.GetComponentsInChildren<BoneData>();
		foreach( var bone in boneDataArray )
		{
			bone.Apply( rootNode );
		}

		instance.model = model;
		instance.loadedModelName = ce.modelName;
		// Reset because the new model has its own materials: the next DoChangeMaterial captures
		// its default, and ChangeMaterial will not skip on a stale name.
		instance.loadedMaterialName = null;
		instance.defaultMaterial = null;

		// AnimatorType에 따라 Animation Clip을 갈아끼운다
		var overrider = model.GetComponent<AnimationClipOverrider>();
		if( overrider )
		{
			// The Animator is taken from rootNode, so rootNode must carry one whenever a part has
			// an overrider.
			var animator = rootNode.GetComponent<Animator>();
			overrider.ReplaceAnimationClip( animator, builderAnimatorType );
		}
	}

	// change material, asset loaded on main
	private void DoChangeMaterial( CharacterElement ce, Material mat )
	{
		if( enableDebug )
		{
			Debug.LogFormat( "DoChangeMaterial mat={0}", mat );
		}

		// 어짜피 hierarchy 기본 material만 가지고 있게 된다
		var instance = GetInstance( ce.elementType ); // 생성된 인스턴스가 있나
		if( instance == null || instance.model == null )
		{
			Debug.LogWarning( "Model is not loaded" );
			return;
		}

		// model에 있는 Material component를 얻고
		var materialData = instance.model.GetComponentInChildren<MaterialData>();
		// Only the first MaterialData under the model is used; a part without one cannot take a
		// material.
		if( materialData == null )
		{
			Debug.LogError( "MaterialData is null" );
			return;
		}

		// model의 기본 material로 저장한다
		if( instance.defaultMaterial == null )
		{
			instance.defaultMaterial = materialData.GetMaterial();
		}

		materialData.Apply( mat );

		instance.loadedMaterialName = ce.materialName;
	}
	#endregion // PRIVATE

	#region AsyncSupport

	// load with resource path
	private AsyncController.ResourceLoadOperation LoadAssetAsync<T>( string path ) where T : UnityEngine.Object
	{
		// The operation is registered with AsyncController.Instance here, and callers then wait on
		// it with StartCoroutine.
		var request = new AsyncController.ResourceLoadOperation( path, typeof( T ) );
		AsyncController.Instance.Add( request );
		return request;
	}

	// create resource path with ce.elementType, ce.modelName
	private string GetResourcePath( CharacterElementType elementType, string name )
	{
		// Joins the enum name and the asset name with a slash, relative to a Resources folder; for
		// example, Hat and "Cap01" give "Hat/Cap01".
		return string.Format( "{0}/{1}", elementType, name );
	}

	#endregion // AsyncSupport

	// CLASS

	// node name and transform
	[Serializable]
	public class NodeConfig
	{
		public string name;
		public Transform node;
	}

	// element prefab instance
	public class ElementInstance
	{
		public GameObject model; // model object
		public Material defaultMaterial; // default material
		public string loadedModelName; // loaded name
		public string loadedMaterialName;

		// destroy model instance
		public void DestroyInstance()
		{
			// model is not set to null, and Unity defers destruction to the end of the frame, so
			// the cleared loadedModelName is what marks the entry empty straight away.
			GameObject.Destroy( model );
			defaultMaterial = null;
			loadedModelName = null;
			loadedMaterialName = null;
		}

		// restore default material
		public void RestoreMaterial()
		{
			// Does nothing until DoChangeMaterial has captured a default; when it does apply,
			// clearing loadedMaterialName lets a later ChangeMaterial go through.
			if( defaultMaterial == null )
			{
				return;
			}

			var materialData = model.GetComponentInChildren<MaterialData>();
			if( materialData == null )
			{
				return;
			}

			materialData.Apply( defaultMaterial );
			loadedMaterialName = null;
		}
	}

	// bulder animator type
	public enum BuilderAnimatorType
	{
		MainMenu,
		SkillPreview,
		InGame
	}
}
