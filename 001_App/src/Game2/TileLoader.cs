/*
 * Loads map tiles and thumbnail textures for level objects in stages that may run asynchronously,
 * and caches every parsed tilemap, tile prefab and texture in static dictionaries shared across
 * calls. Load and LoadEntries build a LoadRequest. LoadTilemaps then fetches and parses any
 * tilemap text not yet cached, LoadTileObjects picks a level entry for each object and fetches
 * missing prefabs, and InstantiateTiles clones the cached prefabs with their sprite layers and
 * passes them to the caller's callback. LoadTextures runs the same tilemap stage, then gathers
 * each block's thumbnail texture and finishes through a poolable request that Release can silence.
 * Each stage either starts an asset load and resumes in that load's callback, or moves straight on
 * when everything it needs is already cached.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using Algorithms;
using App.Scenes;
using App.Views;
using Behaviors;
using Handlers;
using Nodes;
using Text2;

namespace Game2
{
	/// <summary>
	/// Mono 可控制 Asset（Pool & Uncache）
	/// </summary>
	public static class TileLoader
	{ 
#region 替换

		/// <summary>
		/// Optional name remapping, checked before a tilemap path is formatted; null means no
		/// remapping.
		/// </summary>
		private static Dictionary<string, string> dictionaryReplaceAssetPath;

		/// <summary>
		/// Replaces the whole table by reference, and passing null turns remapping off.
		/// </summary>
		public static void SetNameOverrides( Dictionary<string, string> dict ) 
		{
			dictionaryReplaceAssetPath = dict;
		}

		/// <summary>
		/// Returns the mapped value when the key is present and the input unchanged otherwise; with
		/// a table mapping a to b, a gives b and c gives c.
		/// </summary>
		private static string ResolveAssetPath(string assetPath)
		{
			if( null != dictionaryReplaceAssetPath && dictionaryReplaceAssetPath.ContainsKey( assetPath ) ) {
				assetPath = dictionaryReplaceAssetPath[ assetPath ];
			}

			return assetPath;
		}

#endregion

#region 地图

		/// <summary>
		/// One parser shared by the map and texture stages.
		/// </summary>
		private static readonly Serializer serializer = new Serializer( null );

		/// <summary>
		/// Parent of every tile that InstantiateTiles builds; it is created once, when the class is
		/// first initialized.
		/// </summary>
		private readonly static GameObject container = new GameObject(Messages2.JS());

		/// <summary>
		/// Created lazily, then moved far upward and made inactive, so the cached prefab clones it
		/// holds stay hidden.
		/// </summary>
		private static GameObject cacheContainer;
		
		/// <summary>
		/// Parsed tilemaps keyed by the name the request used: the resolved path for maps and the
		/// raw DisplayName for textures. Entries are never removed.
		/// </summary>
		private static Dictionary<string, LevelSet> mapTilemaps = new Dictionary<string, LevelSet>();
		
		/// <summary>
		/// Cached templates under two kinds of key: the formatted object URI for main tiles and the
		/// bare file name for sprite layers.
		/// </summary>
		private static Dictionary<string, GameObject> mapTiles = new Dictionary<string, GameObject>();

		/// <summary>
		/// Loaded textures keyed by thumbnail URI, shared by all texture requests.
		/// </summary>
		private static Dictionary<string, Texture2D> dictionaryTextureObject = new Dictionary<string, Texture2D>();
		
		/// <summary>
		/// Format string for a tilemap URI, taking the name and the loader's prefab suffix.
		/// </summary>
		private static string pathMapTilemap = Messages2.Js();
		/// <summary>
		/// Format string for an object or texture URI, taking one asset name.
		/// </summary>
		private static string pathMapToileObject = Messages2.JT();

		/// <summary>
		/// State carried between the asynchronous stages. Sources, Names, Levels and Results are
		/// parallel arrays aligned by index.
		/// </summary>
		private class LoadRequest
		{
			public MapItem[] Sources;
			public string[] Names;
			public ushort[] Levels;
			public LevelInfo[] Results;
			public Callback<GameObject> OnComplete;
			public object[] CompleteState;
			public AssetLoader loader;
		}
		
		/// <summary>
		/// Takes the name and level from each object's footprint, so the arrays stay index-aligned
		/// with roomObjects.
		/// </summary>
		public static void Load( MapItem[] roomObjects, Callback<GameObject> onSuccess, object[] values, AssetLoader p ) 
		{
			List<string> listTilePath = new List<string>();
			List<ushort> listTileId = new List<ushort>();

			foreach ( MapItem ro in roomObjects ) 
			{
				listTilePath.Add( ro.GetFootprint().DisplayName );
				listTileId.Add( ro.GetFootprint().Level );
			}
			
			LoadEntries( roomObjects, listTilePath.ToArray(), listTileId.ToArray(), onSuccess, values, p );
		}
		
		/// <summary>
		/// Rewrites tilePaths in place through the remap table, so the caller's array is changed as
		/// well.
		/// </summary>
		public static void LoadEntries( MapItem[] roomObjects, string[] tilePaths, ushort[] tileIds, Callback<GameObject> onSuccess, object[] values, AssetLoader p)
		{
			for ( int i = 0; i < tilePaths.Length; i++ ) 
			{
				tilePaths[ i ] = ResolveAssetPath( tilePaths[ i ] );
			}
			
			var resource = new LoadRequest
			{
				Sources = roomObjects,
				Names = tilePaths,
				Levels = tileIds,
				OnComplete = onSuccess,
				CompleteState = values,
				loader = p,
			};
			
			LoadTilemaps( resource );
		}
		
		private static void LoadTilemaps( LoadRequest resource )
		{
			// 加载 tilemap
			List<string> listTilemapPath = new List<string>();
			List<string> listTilemapUri = new List<string>();
			
			for ( int i = 0; i < resource.Names.Length; i++ )
			{
				// Only names not yet parsed are requested, each once. When all are cached, loading
				// skips straight to the tile objects.
				if ( !listTilemapPath.Contains( resource.Names[ i ] ) && !mapTilemaps.ContainsKey( resource.Names[ i ] ) ) {
					listTilemapPath.Add( resource.Names[ i ] );
					listTilemapUri.Add( string.Format( pathMapTilemap, resource.Names[ i ], resource.loader.PrefabSuffix() ) );
				}
			}
			
			if ( 0 < listTilemapPath.Count ) {
				// The requested names travel with the request, so the callback can key each parsed
				// tilemap by its name.
				object[] values = { resource, listTilemapPath.ToArray() };
				resource.loader.LoadAssets<TextAsset>( listTilemapUri.ToArray(), OnTilemapsLoaded, values, true );
				
				return;
			}
			
			LoadTileObjects( resource );
		}

		/// <summary>
		/// Pairs each loaded text with listTilemapPathB by enumeration position, so the loader's
		/// dictionary must yield the assets in request order. A name cached in the meantime is
		/// skipped but still advances j.
		/// </summary>
		private static void OnTilemapsLoaded( Dictionary<string, TextAsset> dict, object[] vls )
		{
			LoadRequest thisResource = vls[ 0 ] as LoadRequest;
			string[] listTilemapPathB = vls[ 1 ] as string[];
			
			thisResource.Results = new LevelInfo[ thisResource.Sources.Length ];

			int j = 0;
			foreach ( TextAsset item in dict.Values )
			{
				if ( !mapTilemaps.ContainsKey( listTilemapPathB[ j ] ) ) 
				{
					var tilemap = serializer.DeserializeTyped<LevelSet>( item.text, null );
					mapTilemaps.Add( listTilemapPathB[ j ], tilemap );
				}
				
				j++;
			}
			
			LoadTileObjects( thisResource );
		}
		
		/// <summary>
		/// For each name, the predicate keeps level entries whose Key is at most the requested
		/// level. The chosen entry is recorded in Results at the same index, and its main prefab
		/// URI and every sprite layer are queued unless already queued or cached.
		/// </summary>
		private static void LoadTileObjects( LoadRequest resource )
		{
			// 加载 tileobject
			resource.Results = new LevelInfo[ resource.Sources.Length ];
			
			List<string> listTileObjectUri = new List<string>();
			
			for ( int i = 0; i < resource.Names.Length; i++ ) 
			{
				// Throws if the name was never parsed, so every name must be cached by the earlier
				// stage.
				var to = mapTilemaps[ resource.Names[ i ] ];
				var item = Enumerables.D( to.Levels, ( obj ) => {
					return resource.Levels[ i ] >= obj.Key;
				} );
				
				// 标记一下关系
				resource.Results[ i ] = item.Value;
				
				// 加到加载列表中
				var uri = string.Format( pathMapToileObject, item.Value.AssetName );
				
				if ( !listTileObjectUri.Contains( uri ) && !mapTiles.ContainsKey( uri ) ) {
					listTileObjectUri.Add( uri );
				}
				
				// 加载关联图层
				foreach ( SpriteRef tileLayer in item.Value.Sprites ) 
				{
					// 特殊资源带有工程的子路径
					if( tileLayer.Asset.StartsWith( Messages2.JR() ) )
					{
						// Layers with the special prefix are loaded from their own sub-path, with
						// the first two characters dropped.
						string pathLayer = tileLayer.Asset.Remove( 0, 2 );
						if ( !listTileObjectUri.Contains( pathLayer ) && !mapTiles.ContainsKey( pathLayer ) ) {
							listTileObjectUri.Add (  pathLayer );
						}
					}
					else 
					{
						// 其余只用文件名
						string pathLayer = string.Format( pathMapToileObject, Path.GetFileName( tileLayer.Asset ) );
						if ( !listTileObjectUri.Contains( pathLayer ) && !mapTiles.ContainsKey( pathLayer ) ) {
							listTileObjectUri.Add (  pathLayer );
						}
					}
				}
			}

			if ( 0 < listTileObjectUri.Count ) {
				resource.loader.LoadAssetsWithCallback<GameObject>( listTileObjectUri.ToArray(), OnTileObjectsLoaded, new object[] { resource }, false );
				return;
			}

			InstantiateTiles( resource );
		}
		
		/// <summary>
		/// Clones each newly loaded main prefab into the hidden cache container. Sprite-layer
		/// assets are cached under their bare file name, and InstantiateTiles later looks them up
		/// by that name.
		/// </summary>
		private static void OnTileObjectsLoaded( Dictionary<string, GameObject> dict, object[] value )
		{
			LoadRequest resource = value[ 0 ] as LoadRequest;

			for ( int i = 0; i < resource.Results.Length; i++ )
			{
				var item = resource.Results[i];
				var uri = string.Format( pathMapToileObject, item.AssetName );
				
				if ( !mapTiles.ContainsKey( uri ) ) {
					if( null == cacheContainer ) {
						cacheContainer = new GameObject( Messages2.Jr() );
						cacheContainer.transform.position = Vector3.up * 10000f;
						cacheContainer.SetActive( false );
					}
					
					var go = UnityEngine.Object.Instantiate( dict[ uri ] ) as GameObject;
				
					// Each clone is initialised once, with an empty argument array, before it is
					// cached.
					Life.Unity.Utility.UnityGameObjectHelper.Init( go, new object[0] );
					
					go.transform.parent = cacheContainer.transform;
					
					mapTiles.Add( uri, go );
				}
				
				// 貌似子图层要强制按顺序添加, 不然遮罩会乱
				// 这个坑爹问题找了几天.
				foreach (SpriteRef tileLayer in item.Sprites) 
				{
					// 缓存子图层
					string fileName = Path.GetFileName( tileLayer.Asset );
					// Finds the loaded entry whose URI contains the layer's file name.
					var dictLayers = Enumerables.C( dict, ( pair ) => {
						return pair.Key.Contains( fileName );
					} );

					var goTileLayer = dictLayers.Value;
					
					if( !mapTiles.ContainsKey( fileName ) )
					{
						// Deactivates the loaded asset itself rather than a clone, so the copies
						// built from it must be reactivated.
						goTileLayer.SetActive( false );
						
						mapTiles.Add( fileName, goTileLayer );
					}
				}
			}
			
			InstantiateTiles( resource );
		}

		/// <summary>
		/// Builds one live object per result from the cached templates.
		/// </summary>
		private static void InstantiateTiles( LoadRequest resource )
		{
			// 开始, 生成
			Dictionary<string, GameObject> dict2 = new Dictionary<string, GameObject>();
			
			for ( int i = 0; i < resource.Results.Length; i++ ) 
			{
				var item = resource.Results[i];
				var uri = string.Format( pathMapToileObject, item.AssetName );
				
				// 贴主图层
				var goMap = UnityEngine.Object.Instantiate( mapTiles[ uri ] ) as GameObject;
				goMap.SetActive( true );
					
				// Two results with the same asset name are both built; the callback gets the later
				// one under that key.
				dict2[ uri ] = goMap;
	
				// Model and controller come from the same index, pairing each source object with
				// the level entry chosen for it.
				var tileObject = Life.Unity.Utility.UnityGameObjectHelper.FindComponent< LifeViewMonoBehaviour.TileObjectDisplayObjectBase >( goMap, true );
				
				tileObject.SetModel ( resource.Sources[i] );
				tileObject.SetController ( resource.Results[i] );
				
				// 再添加子图层
				float layer = 1.0f;
				
				foreach (SpriteRef tileLayer in item.Sprites) 
				{
					var uriChild = Path.GetFileName( tileLayer.Asset );
					
					var goMapChild = UnityEngine.Object.Instantiate( mapTiles[ uriChild ] ) as GameObject;
					// Templates are cached inactive, so each copy is switched on.
					goMapChild.SetActive( true );
					
					goMapChild.transform.parent = tileObject.transform;
					goMapChild.transform.localPosition = new Vector3( tileLayer.GetLocalPosition().A(), tileLayer.GetLocalPosition().a(), -( layer / (item.Sprites.Length + 1) ) );
					
					layer++;
				}
				
				// 绑定父级
				goMap.transform.parent = container.transform;
			}
			
			resource.OnComplete( dict2, resource.CompleteState );
		}
		
#endregion
#region Texture

		/// <summary>
		/// A poolable handle for a texture load. Once Release has locked it, Complete no longer
		/// fires the callback.
		/// </summary>
		private class TextureRequest : IPoolable
		{
			public Block[] Sources;
			public LevelInfo[] Definitions;
			public AssetLoader host;
			public Dictionary<string, Texture2D> Textures;

			private Callback<Texture2D> onSuccess;
			private object[] values;
			private bool active;
			private bool locked;

			public bool IsActive()
			{
				return active;
			}

			private void SetActive( bool value )
			{
				active = value;
			}

			public bool IsLocked()
			{
				return locked;
			}

			private void SetLocked( bool value )
			{
				locked = value;
			}

			internal TextureRequest( Callback<Texture2D> onSuccess, object[] values )
			{
				this.onSuccess = onSuccess;
				this.values = values;
				SetActive( true );
				SetLocked( false );
			}

			/// <summary>
			/// Does nothing after Release. Otherwise it marks the request inactive and passes the
			/// textures, along with the caller's values, to the callback.
			/// </summary>
			public void Complete( Dictionary<string, Texture2D> dict )
			{
				if ( !IsLocked() ) {
					SetActive( false );
					onSuccess( dict, values );
				}
			}

			public void Release()
			{
				SetActive( false );
				SetLocked( true );
			}
		}

		/// <summary>
		/// Returns the handle as soon as loading has started. When everything is already cached,
		/// the callback has already run before the method returns.
		/// </summary>
		public static IPoolable LoadTextures( Block[] statusConditions, Callback<Texture2D> onSuccess, object[] values, AssetLoader p )
		{
			var resource = new TextureRequest( onSuccess, values )
			{
				Sources = statusConditions,
				host = p,
			};
			
			LoadTextureTilemaps( resource );
			
			return resource;
		}
		
		private static void LoadTextureTilemaps( TextureRequest resource )
		{
			// 加载 tilemap
			Block[] reduceStatusConditions = Enumerables.I( Enumerables.H( resource.Sources, ( statusCondition ) => {
				// Keeps only the blocks whose tilemap is not yet parsed.
				return !mapTilemaps.ContainsKey( statusCondition.DisplayName );
			} ) );
		
			List<string> listStatusConditionUri = new List<string>();
			
			foreach ( Block statusCondition in reduceStatusConditions )
			{
				// Skips null blocks and blank names when building the URIs.
				if( statusCondition != null && !string.IsNullOrEmpty( statusCondition.DisplayName ) ) {
					// The URI uses the resolved path, but the cache key stays the raw DisplayName.
					listStatusConditionUri.Add( string.Format( pathMapTilemap, ResolveAssetPath( statusCondition.DisplayName ), resource.host.PrefabSuffix() ) );
				}
			}
			
			if ( 0 < reduceStatusConditions.Length ) {
				
				object[] values = { resource, reduceStatusConditions };
				
				resource.host.LoadAssets<TextAsset>( listStatusConditionUri.ToArray(), OnTextureTilemapsLoaded, values, true );
				
				return;
			}
			
			LoadTextureFiles( resource );
		}

		/// <summary>
		/// Null assets are skipped without advancing j, and the remaining texts are paired with
		/// reduceStatusConditionsB by position.
		/// </summary>
		private static void OnTextureTilemapsLoaded( Dictionary<string, TextAsset> dict, object[] vls )
		{
			TextureRequest thisResource = vls[ 0 ] as TextureRequest;
			Block[] reduceStatusConditionsB = vls[ 1 ] as Block[];
			
			thisResource.Definitions = new LevelInfo[ thisResource.Sources.Length ];
			
			int j = 0;
			foreach ( KeyValuePair<string, TextAsset> item in dict )
			{
				if( item.Value == null )
					continue;
				
				if ( !mapTilemaps.ContainsKey( reduceStatusConditionsB[ j ].DisplayName ) ) 
				{
					var tilemap = serializer.DeserializeTyped<LevelSet>( item.Value.text, null );
					mapTilemaps.Add( reduceStatusConditionsB[ j ].DisplayName, tilemap );
				}
				
				j++;
			}
			
			LoadTextureFiles( thisResource );
		}
		
		/// <summary>
		/// Finds each block's thumbnail by the same level-entry rule that LoadTileObjects uses, and
		/// requests only the textures that are not yet cached.
		/// </summary>
		private static void LoadTextureFiles( TextureRequest resource )
		{
			resource.Textures = new Dictionary<string, Texture2D>( resource.Sources.Length );
			
			var listUri = new List<string>( resource.Sources.Length );
			foreach ( Block statusCondition in resource.Sources )
			{
				var to = mapTilemaps[ statusCondition.DisplayName ];
				var item = Enumerables.D( to.Levels, ( obj ) => {
					return statusCondition.Level >= obj.Key;
				} );
				
				// 加到加载列表中
				var uri = string.Format( pathMapToileObject, Path.GetFileName( item.Value.Thumbnail ) );
				
				if( !dictionaryTextureObject.ContainsKey( uri ) ) {
					listUri.Add( uri );
				}
				
				// Seeds every needed key with null, merging repeats, so FillTextures knows which
				// cached textures to copy in.
				resource.Textures[ uri ] = null;
			}

			if ( 0 < listUri.Count ) {
				resource.host.LoadAssetsWithCallback<Texture2D>( listUri.ToArray(), OnTexturesLoaded, new object[] { resource }, true );
				return;
			}
			
			FillTextures( resource );
		}

		/// <summary>
		/// Keeps whichever texture was cached first under each key.
		/// </summary>
		private static void OnTexturesLoaded( Dictionary<string, Texture2D> dict, object[] vls )
		{
			TextureRequest thisResource = vls[ 0 ] as TextureRequest;
			
			foreach ( KeyValuePair<string, Texture2D> item in dict ) {

				if( !dictionaryTextureObject.ContainsKey( item.Key ) ) {
					dictionaryTextureObject.Add(item.Key, item.Value);
				}
			}
			
			FillTextures( thisResource );
		}
		
		/// <summary>
		/// Fills every seeded key from the shared texture cache, where a missing key throws, then
		/// completes the request.
		/// </summary>
		private static void FillTextures( TextureRequest resource )
		{
			foreach ( string key in Enumerables.I( resource.Textures.Keys ) ) {
				resource.Textures[ key ] = dictionaryTextureObject[ key ];
			}
			
			resource.Complete( resource.Textures );
		}
		
#endregion
	}
}
