/*
 * Draws a draggable IMGUI window that drives the CharacterBuilder on the same GameObject for
 * testing. It keeps one editable CharacterConfig with Body, Feet, Head, Bag and Hat entries.
 * Per-element buttons edit that config and immediately call the builder's synchronous or coroutine
 * method, depending on the Async Mode toggle. Rebuild, Random and loaded configs pass the whole
 * config to Build or BuildAsync, and saved configs live only in memory as hash-labelled buttons.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Gravity;


public class CharacterBuilderDebug : MonoBehaviour
{
	[Serializable]
	public class PrefabConfig
	{
		[Serializable]
		public class Item
		{
			public CharacterElementType elementType;
			public string[] models;
			public string[] materials;
		}

		/// <summary>
		/// Each item lists the model and material names selectable for one element type; several
		/// items may share a type, and GetConfigs returns them all.
		/// </summary>
		public List<Item> list;

		public List<Item> GetConfigs( CharacterElementType elementType )
		{
			return list.FindAll( x => x.elementType == elementType );
		}
	}

	public PrefabConfig prefabConfig;

	public Rect windowRect = new Rect( 10 , 10 , 500 , 500 );
	public int windowID;

	private List<CharacterConfig> configList;
	private bool asyncMode;
	private CharacterBuilder builder;
	private CharacterConfig currentCharacter;

	private void Awake() 
	{
		builder = GetComponent<CharacterBuilder>();
		configList = new List<CharacterConfig>();

		currentCharacter = CreateCharacterConfig();
	}

	private void OnGUI()
	{
		// GUILayout.Window returns the moved rectangle, and storing it keeps the drag position
		// between GUI events.
		windowRect = GUILayout.Window( windowID , windowRect , DebugWindow , "CharacterBuilder Debug" );
	}

	private void DebugWindow( int id )
	{
		GUILayout.BeginHorizontal();
		GUILayout.Label( "Mode" , GUILayout.Width( 160 ) );
		asyncMode = GUILayout.Toggle( asyncMode , "Async Mode" );
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		GUILayout.Label( "Config" , GUILayout.Width( 160 ) );
		if ( GUILayout.Button( "Save Current" ) ){
			SaveCurrentConfig();
		}
		if ( GUILayout.Button( "Clear Saved" ) ){
			ClearSavedConfig();
		}
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		GUILayout.Label( "Load Config" , GUILayout.Width( 160 ) );
		foreach ( var config in configList )
		{
			// The label is the hash code as eight hex digits; for example, 255 shows as 000000FF.
			string s = string.Format( "{0:X8}" , config.GetHashCode() );

			if ( GUILayout.Button( s ) )
			{
				LoadConfig( config );
			}
		}
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		GUILayout.Label( "Commands" , GUILayout.Width( 160 ) );
		if ( GUILayout.Button( "Clear" ) ){
			ClearCharacter();
		}
		if ( GUILayout.Button( "Random" ) ){
			currentCharacter = CreateRandomConfig();
			Rebuild();
		}
		if ( GUILayout.Button( "Combine" ) ){
			Combine();
		}
		if ( GUILayout.Button( "Rebuild" ) ){
			Rebuild();
		}
		GUILayout.EndHorizontal();

		foreach ( var configItem in prefabConfig.list )
		{
			DrawPrefabConfigItem( configItem );
		}

		// Make the window draggable
		GUI.DragWindow();
	}

	private void DrawPrefabConfigItem( PrefabConfig.Item configItem )
	{
		// Rows appear only for non-empty arrays, so an item with no models also gets no Remove
		// button.
		if ( configItem.models.Length > 0 )
		{
			GUILayout.BeginHorizontal();
			GUILayout.Label( string.Format( "{0} Models" , configItem.elementType ) , GUILayout.Width( 160 ) );
			for ( int i = 0 ; i < configItem.models.Length ; ++i )
			{
				string modelName = configItem.models[ i ];

				if ( GUILayout.Button( modelName ) )
				{
					ChangeModel( configItem.elementType , modelName );
				}
			}

			Color c = GUI.contentColor;
			GUI.contentColor = Color.red;
			if ( GUILayout.Button( "Remove" ) )
			{
				RemoveModel( configItem.elementType );
			}
			// Restores the previous content color so later buttons are not drawn red.
			GUI.contentColor = c;

			GUILayout.EndHorizontal();
		}

		if ( configItem.materials.Length > 0 )
		{
			GUILayout.BeginHorizontal();
			GUILayout.Label( string.Format( "{0} Materials" , configItem.elementType ) , GUILayout.Width( 160 ) );
			for ( int i = 0 ; i < configItem.materials.Length ; ++i )
			{
				string mtrName = configItem.materials[ i ];

				if ( GUILayout.Button( mtrName ) )
				{
					ChangeMaterial( configItem.elementType , mtrName );
				}
			}
			GUILayout.EndHorizontal();
		}
	}

	private void LoadConfig( CharacterConfig item )
	{
		currentCharacter = item.Clone();

		Rebuild();
	}

	private void ClearSavedConfig()
	{
		configList.Clear();
	}

	private void SaveCurrentConfig()
	{
		var item = currentCharacter.Clone();
		configList.Add( item );
	}

	/// <summary>
	/// Every element starts with null model and material names, so building this config straight
	/// away removes all parts.
	/// </summary>
	private CharacterConfig CreateCharacterConfig()
	{
		var config = new CharacterConfig();

		var ceBody = new CharacterElement() {
			elementType = CharacterElementType.Body
		};
		config.dictionary.Add( ceBody.elementType , ceBody );

		var ceFeet = new CharacterElement() {
			elementType = CharacterElementType.Feet
		};
		config.dictionary.Add( ceFeet.elementType , ceFeet );

		var ceHead = new CharacterElement() {
			elementType = CharacterElementType.Head
		};
		config.dictionary.Add( ceHead.elementType , ceHead );

		var ceBag = new CharacterElement() {
			elementType = CharacterElementType.Bag
		};
		config.dictionary.Add( ceBag.elementType , ceBag );
		
		var ceHat = new CharacterElement() {
			elementType = CharacterElementType.Hat
		};
		config.dictionary.Add( ceHat.elementType , ceHat );


		return config;
	}

	private CharacterConfig CreateRandomConfig()
	{
		var config = CreateCharacterConfig();

		foreach ( var item in config.dictionary )
		{
			var ce = item.Value;

			// This local configList hides the saved-config field and holds only prefab items for
			// this element type; with none, the element keeps null names and Build removes it.
			var configList = prefabConfig.GetConfigs( item.Key );
			if ( configList.Count == 0 ){
				continue;
			}

			// Integer Random.Range excludes the maximum, so with 3 items r is 0, 1 or 2.
			int r = UnityEngine.Random.Range( 0 , configList.Count );
			var itemConfig = configList[ r ];

			if ( itemConfig.models.Length > 0 )
			{
				int r2 = UnityEngine.Random.Range( 0 , itemConfig.models.Length );
				ce.modelName = itemConfig.models[ r2 ];
			}
			else
			{
				ce.modelName = null;
			}

			if ( itemConfig.materials.Length > 0 )
			{
				int r2 = UnityEngine.Random.Range( 0 , itemConfig.materials.Length );
				ce.materialName = itemConfig.materials[ r2 ];
			}
			else
			{
				ce.materialName = null;
			}

			// Bag over random
			if ( itemConfig.elementType == CharacterElementType.Bag || itemConfig.elementType == CharacterElementType.Hat)
			{
				// Range(0, 2) yields 0 or 1, so a Bag or Hat is left empty about half the time
				// even after a pick.
				int r2 = UnityEngine.Random.Range( 0 , 2 );
				if ( r2 == 0 )
				{
					ce.modelName = null;
					ce.materialName = null;
				}
			}
		}

		return config;
	}

	private void ClearCharacter()
	{
		builder.Clear();
	}

	private void Combine()
	{
		builder.Combine();
	}

	private void Rebuild()
	{
		// Async mode runs BuildAsync as a coroutine on this component, so the call returns before
		// the character changes.
		if ( asyncMode )
		{
			StartCoroutine( builder.BuildAsync( currentCharacter ) );
		}
		else
		{
			builder.Build( currentCharacter );
		}
	}

	private void ChangeModel( CharacterElementType elementType , string name )
	{
		// Get returns null for types CreateCharacterConfig did not add, so prefab items must use
		// one of its five types.
		var ce = currentCharacter.Get( elementType );
		ce.modelName = name;

		if ( asyncMode )
		{
			StartCoroutine( builder.ChangeModelAsync( ce ) );
		}
		else
		{
			builder.ChangeModel( ce );
		}
	}

	private void RemoveModel( CharacterElementType elementType )
	{
		var ce = currentCharacter.Get( elementType );
		// Clearing the name first keeps the config in step, so a later Rebuild does not bring the
		// part back; the material name is kept.
		ce.modelName = null;

		builder.RemoveModel( ce );
	}

	private void ChangeMaterial( CharacterElementType elementType , string name )
	{
		var ce = currentCharacter.Get( elementType );
		// The name is stored in the config either way, but the builder applies it only if that
		// element's model is loaded.
		ce.materialName = name;

		if ( asyncMode )
		{
			StartCoroutine( builder.ChangeMaterialAsync( ce ) );
		}
		else
		{
			builder.ChangeMaterial( ce );
		}
	}
}
