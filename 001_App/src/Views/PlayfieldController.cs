/*
 * Runs a placement mode on an isometric playfield. When a map item with a tile object is selected,
 * the object gets a placement material and the HUD shows only the buttons for that item's allowed
 * actions. Pointer drags then move the object tile by tile, snapping to placeable tiles, while
 * yellow and red overlay quads mark free and blocked tiles under the footprint. DragState carries
 * the moving object, its saved material and skin, its snapped tile and its orientation:
 * SelectTileObject fills it, OnEscapeKey updates it on each input, and EndPlacement restores the
 * object and clears it. The three materials are null until AssignMaterials receives them, so
 * placement and region building rely on that load having completed.
 */
using System.Collections.Generic;
using System.Linq;
using Algorithms;
using App.Actions;
using App.Core;
using App.Scenes;
using App.Threading;
using App.Views;
using Archive;
using Common2;
using Configuration;
using Game2;
using Life.Unity.Application;
using Life.Unity.Utility;
using static LifeViewMonoBehaviour;
using Nodes;
using TutorialSteps;
using UnityEngine;

namespace Views
{
    public sealed class PlayfieldController : WidgetBase
    {
        /// <summary>
        /// mesh playfield
        /// </summary>
        private const string GridMaterialPath = "Misc/playfield_grid_material";
        /// <summary>
        /// tile playfield
        /// </summary>
        private const string TileGridMaterialPath = "Misc/playfield_tilegrid_material";
        /// <summary>
        /// Material put on the tile object while it is being dragged; SelectTileObject copies the
        /// object's own texture onto it.
        /// </summary>
        private const string TileObjectMaterialPath = "Misc/playfield_tileobject_material";
        /// <summary>
        /// HUD view loaded by the constructor through LoadView.
        /// </summary>
        private const string HudViewName = "UI/hud_move_interact_functions";

        private readonly ToggleHandler screen;
        private readonly WidgetWindow hudWindow;
        private readonly string uiPrefabName;
        /// <summary>
        /// BuildRegionMeshes takes its value at 1 as the z depth of every region mesh.
        /// </summary>
        private readonly FloatRange uiMeterConverter;
        private readonly IAnimationSink playfieldMesh;
        /// <summary>
        /// Yellow vertex colour for the quads that mark free tiles under the footprint.
        /// </summary>
        private readonly UnityEngine.Color validColor = new UnityEngine.Color(1f, 1f, 0f, 1f);
        /// <summary>
        /// Red vertex colour for the quads that mark blocked tiles.
        /// </summary>
        private readonly UnityEngine.Color invalidColor = new UnityEngine.Color(1f, 0f, 0f, 1f);
        /// <summary>
        /// Z position given to every highlight quad each time it is placed.
        /// </summary>
        private readonly float tileDepth = -0.25f;
        /// <summary>
        /// Pool of free-tile quads. Element 0 is the template that is cloned when more are needed.
        /// The pool grows but never shrinks, and unused quads are deactivated rather than
        /// destroyed.
        /// </summary>
        private readonly List<GameObject> validTiles = new List<GameObject>();
        /// <summary>
        /// Pool of blocked-tile quads, handled the same way as validTiles.
        /// </summary>
        private readonly List<GameObject> invalidTiles = new List<GameObject>();
        private Material gridMaterial;
        private Material tileGridMaterial;
        private Material tileObjectMaterial;
        /// <summary>
        /// One overlay mesh per placement. BuildRegionMeshes only adds entries, so each placement's
        /// mesh is built once and after that only toggled.
        /// </summary>
        private Dictionary<Placement, GameObject> regionMeshes = new Dictionary<Placement, GameObject>();
        /// <summary>
        /// Written by SetActive2 after the show or hide work; read by View.
        /// </summary>
        private bool isPlacing;
        /// <summary>
        /// Filled by NotifyReady and keyed by OnClickEvent. Each value holds every button whose
        /// Event matches the Event of the first button seen for that key.
        /// </summary>
        private Dictionary<ButtonAction, IEnumerable<ButtonCustomEventBase>> buttonsByAction = new Dictionary<ButtonAction, IEnumerable<ButtonCustomEventBase>>();
        /// <summary>
        /// Null until SelectItem receives a non-null item, which is why HasRotateAction checks for
        /// null.
        /// </summary>
        private ButtonAction[] allowedActions;
        private MapItem selectedItem;

        /// <summary>
        /// A struct held in a field, so assignments through this.dragState change the field in
        /// place, while passing it to UpdateTileHighlights hands over a copy.
        /// </summary>
        private DragState dragState;

        /// <summary>
        /// Initializes a new instance of the <see cref="PlayfieldController"/> class.
        /// </summary>
        /// <param name="screen">The screen that is this widget's parent.</param>
        /// <param name="manager">The HUD window shown while an object is being placed.</param>
        /// <param name="uiPrefabName">The name of the window to load using the UIPrefab Loader.</param>
        /// <param name="playfieldMesh">The playfield Mesh to add tile objects too.</param>
        /// <param name="uiMeterConverter">Converts UI pixels to Unity meters.</param>
        public PlayfieldController(ToggleHandler screen, WidgetWindow manager, string uiPrefabName, IAnimationSink playfieldMesh, FloatRange uiMeterConverter) : base(((ViewMediator<ToggleHandler>)screen).GetName())
        {
            this.screen = screen;
            this.hudWindow = manager;
            this.uiPrefabName = uiPrefabName;
            this.playfieldMesh = playfieldMesh;
            this.uiMeterConverter = uiMeterConverter;

            // Loads the three placement materials. AssignMaterials receives them keyed by path and
            // stores each one in its field.
            this.scope.Store().LoadAssets<Material>(new[] { GridMaterialPath, TileGridMaterialPath, TileObjectMaterialPath }, new Callback<Material>(this.AssignMaterials), null, true);
            base.LoadView(HudViewName);
        }


		#region --- POSITION PLACEMENT ---


        /// <summary>
        /// Gets a value indicating whether placement mode is active.
        /// </summary>
        internal new bool View()
        {
            return this.isPlacing;
        }

        internal new void SetActive2(bool active)
        {
            // Turning on only shows the region meshes and builds any that are missing. Turning off
            // hides them and also tears down any placement in progress.
            if (active)
                {
                this.ShowRegionMeshes(true);
                }
                else
                {
                this.ShowRegionMeshes(false);
                this.EndPlacement();
                }
            this.isPlacing = active;
        }

        /// <summary>
        /// Gets the currently selected map item.
        /// </summary>
        internal new MapItem Root()
        {
            return this.selectedItem;
        }

        /// <summary>
        /// Selects the map item to place and the actions available for it.
        /// </summary>
        /// <param name="item">The map item.</param>
        /// <param name="actions">The available actions.</param>
        internal void SelectItem(MapItem item, ButtonAction[] actions)
        {
            // Clears the pending flag so that TradeClick can submit the new selection.
            this.dragState.isPending = false;
            if (null != item)
                {
                this.allowedActions = actions;
				
                // When the new item's footprint differs from the current one, EndPlacement tears
                // down the old drag and nulls selectedItem, so the check below then selects the
                // new item. With the same footprint the item is swapped in place, the drag keeps
                // its object and tile, and only the highlights are refreshed.
                if (null != this.selectedItem)
                    {
                    if (this.selectedItem.GetFootprint() != item.GetFootprint())
                        {
                        this.EndPlacement();
                        }
                        else
                        {
                        this.selectedItem = item;
                        this.UpdateTileHighlights(this.selectedItem, this.dragState); // update TileObject
                        }
                    }
                // True when nothing was selected before, including right after EndPlacement has
                // nulled selectedItem above.
                if (null == this.selectedItem || this.selectedItem.GetFootprint() != item.GetFootprint())
                    {
                    this.selectedItem = item;
                    // Only items the context knows about get a tile object and HUD. Otherwise
                    // selectedItem is set but DragState.TileObject stays null, so OnEscapeKey
                    // ignores input.
                    if (this.scope.Context().Contains(item))
                        {
                        this.SelectTileObject(this.scope.Context().Fetch(item));
                        }
                    }
                }
                else
                {
                this.EndPlacement();
                }
        }

        #endregion


		#region --- WINDOW SETUP ---

        /// <summary>
        /// Constructs the screen.
        /// </summary>
        protected override void NotifyReady()
        {
            base.View().WindowComponent().A(this.scope);

            // Passing true includes inactive buttons, so buttons hidden by an earlier selection
            // are still wired and grouped.
            var buttons = ((Table<WidgetWindow, WidgetWindowBase>)base.View()).B().GetComponentsInChildren<ButtonCustomEventBase>(true);
            foreach (var buttonDelegate in buttons)
                {
                // Every button, whatever its action, reports to OnButtonTriggered.
                buttonDelegate.OnTriggerEvent += this.OnButtonTriggered;
                }
            foreach (var button in buttons)
                {
                // The first button seen for each OnClickEvent decides the group, and later buttons
                // with the same key are skipped.
                if (!this.buttonsByAction.ContainsKey(button.OnClickEvent))
                    {
                    var matching = buttons.Where(x => x.Event == button.Event).ToList().AsReadOnly();
                    this.buttonsByAction.Add(button.OnClickEvent, matching);
                    }
                }
            // Attaches to the screen only after all buttons are wired.
            this.screen.Attach(this);
        }

        /// <summary>
        /// Assigns materials from the shared resources.
        /// </summary>
        /// <param name="materials">Materials.</param>
        /// <param name="parameters">Parameters</param>
        private void AssignMaterials(Dictionary<string, Material> materials, object[] parameters)
        {
            // Keys are matched against the path constants, and unknown keys are ignored.
            foreach (var material in materials)
                {
                switch (material.Key)
                    {
                    case GridMaterialPath:
                        this.gridMaterial = material.Value;
                        break;
                    case TileGridMaterialPath:
                        this.tileGridMaterial = material.Value;
                        break;
                    case TileObjectMaterialPath:
                        this.tileObjectMaterial = material.Value;
                        break;
                    }
                }
        }

        /// <summary>
        /// Starts moving the given tile object and shows the HUD with its available actions.
        /// </summary>
        /// <param name="obj">The tile object.</param>
        private void SelectTileObject(ButterflyBody obj)
        {
            var displayObject = obj as TileObjectDisplayObjectBase;

            // Seeds the unsnapped drag position from the object's current transform, so drag
            // offsets accumulate from where it stands.
            this.dragState.WorldPosition = displayObject.transform.position;
            this.dragState.Orientation = this.selectedItem.GetLevel();
            // The item's X becomes the tile column and Y the layer, passed through the x and z
            // components.
            this.dragState.Tile = UnityConversionHelper.CommonToTile(new ClientConfig(this.selectedItem.GetX(), 0f, this.selectedItem.GetY()));
            this.dragState.TileObject = obj;
            // Kept so that EndPlacement can put it back. In Unity, reading renderer.material
            // yields a per-renderer instance, and that instance is the one EndPlacement later
            // destroys.
            this.dragState.OriginalMaterial = obj.C().renderer.material;
            this.dragState.TileObject.C().renderer.material = this.tileObjectMaterial;
            // Copies the object's texture so it keeps its look under the placement material.
            this.dragState.TileObject.C().renderer.material.mainTexture = this.dragState.OriginalMaterial.mainTexture;
            // Saved so that EndPlacement can restore it.
            this.dragState.Skin = obj.c();
            this.dragState.TileObject.A(this.playfieldMesh);
			
            this.UpdateTileHighlights(this.selectedItem, this.dragState);
			
            // Adds the HUD and this widget's view as child widgets before enabling both.
            this.scope.Catalog().AddChildWidget(this.hudWindow, this.uiPrefabName);
            this.scope.Catalog().AddChildWidget(base.View(), ((Table<WidgetWindow, WidgetWindowBase>)base.View()).B().TargetParent);
			
            this.hudWindow.SetEnabled(true);
            base.View().SetEnabled(true);
			
            // Hides the buttons for disallowed actions first and shows the allowed ones second. A
            // button grouped under both an allowed and a disallowed key therefore ends up active.
            var hiddenButtons = this.buttonsByAction.Where(x => !this.allowedActions.Contains(x.Key)).Select(x => x.Value);
            foreach (var buttonDelegate in hiddenButtons.SelectMany(group => group))
                {
                UnityUIHelper.SetActive(buttonDelegate.gameObject, false);
                }
            var shownButtons = this.buttonsByAction.Where(x => this.allowedActions.Contains(x.Key)).Select(x => x.Value);
            foreach (var buttonDelegate in shownButtons.SelectMany(group => group))
                {
                UnityUIHelper.SetActive(buttonDelegate.gameObject, true);
                }
            // Places the HUD over the object straight away rather than waiting for the first
            // input.
            this.UpdateHudPosition();
        }

        /// <summary>
        /// Event fired when a control button is fired.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="args">Event arguments.</param>
        private void OnButtonTriggered(object sender, PayloadEventArgs args)
        {
			
            switch (args.GetSource())
                {
					case ButtonAction.TradeClick:
                    // Checks the item against the tracked playfield items at the current snapped
                    // tile.
                    bool canPlace = this.selectedItem.FitsAmongNeighbors(((Context<ToggleHandler>)this.screen).a().A<TrackedItems>().Root(), this.dragState.Tile.Column, this.dragState.Tile.Layer);
                    // Sends the tile and orientation only when no submission is pending and the
                    // item fits there.
                    if (!this.dragState.isPending && canPlace)
                        {
                        this.screen.SendProgress(this.dragState.Tile, this.dragState.Orientation);
                        }
                    break;
					case ButtonAction.TY:
                    this.screen.GetTag();
                    break;
					case ButtonAction.Tz:
                    this.screen.GetTransform();
                    break;
					case ButtonAction.tA:
                    this.screen.GetName();
                    break;
					case ButtonAction.TZ:
                    // Toggles between 0 and 1: 0 becomes 1 and 1 becomes 0, and a starting level
                    // of 2 gives (2 + 1) % 2 = 1.
                    this.dragState.Orientation = (byte)((this.dragState.Orientation + 1) % 2);
                    // Turns the displayed object to the heading for the new orientation.
                    this.dragState.TileObject.A(TileObjectDisplayObjectBase.FacingToHeading(this.dragState.Orientation));
                    break;
            }
        }

		#endregion


		#region --- TOUCH INPUT ---


        /// <summary>
        /// Handles pointer input: drags the selected object and moves the camera.
        /// </summary>
        /// <param name="o">Sender.</param>
        /// <param name="e">Input arguments.</param>
        protected override void OnEscapeKey(object o, WidgetWindow.WindowInputEventArgs e)
        {
            // Input is handled only while an object is being dragged.
            if (null != this.dragState.TileObject)
                {
                // Dragging the object is allowed only when the TZ action is among the allowed
                // actions. Without it, only the camera and HUD respond.
                if (this.HasRotateAction())
                    {
                    ViewportTransform isometric = UnityConfig.IsometricTransform;
                    if (this.IsPanning(e.Input()))
                        {
                        var previousTile = this.dragState.Tile;
                        // Accumulates the pointer offset into the free world position, which can
                        // drift off-grid while the object itself stays snapped.
                        this.dragState.WorldPosition += this.GetDragOffset(e.Input());
                        // Converts the free position to common space through the isometric
                        // transform. Component A gives the column and B the layer.
                        var commonPosition = isometric.Transform(UnityConversionHelper.UnityToCommon(this.dragState.WorldPosition));
                        GridCoord targetTile = UnityConversionHelper.FloatToTile(commonPosition.A(), 0f, commonPosition.B());
                        if (this.CanPlaceAt(targetTile.Column, targetTile.Layer))
                            {
                            this.dragState.Tile = targetTile;
                            // Moves the object to the snapped tile's common position.
                            this.dragState.TileObject.A(UnityConversionHelper.TileToCommon(this.dragState.Tile));
                            this.dragState.TileObject.A(this.playfieldMesh);
                            // Highlights are rebuilt only when the snapped tile actually changed,
                            // not on every input.
                            if (previousTile != this.dragState.Tile)
                                {
                                this.UpdateTileHighlights(this.selectedItem, this.dragState);
                                }
                            }
                            else
                            {
                            // The target tile is blocked, so the object slides along one axis if
                            // it can, or stays where it is.
                            var point = this.FindNearestValidTile();
                            this.dragState.Tile = point;
                            this.dragState.TileObject.A(UnityConversionHelper.TileToCommon(this.dragState.Tile));
                            this.dragState.TileObject.A(this.playfieldMesh);
                            if (previousTile != this.dragState.Tile)
                                {
                                this.UpdateTileHighlights(this.selectedItem, this.dragState);
                                }
                            }
                        }
                        else
                        {
                        // When not dragging, resets the free position to the object's snapped
                        // spot, so the next drag starts from the tile and not from an off-grid
                        // point.
                        var commonPosition = isometric.InverseTransform(this.dragState.TileObject.A());
                        this.dragState.WorldPosition = UnityConversionHelper.CommonToUnity(commonPosition);
                        }
                    }
                // Runs whether or not the object moved, so dragging near a screen edge also
                // scrolls the camera.
                this.HandleCameraInput(e.Input(), e.Value());
                this.UpdateHudPosition();

                }
        }

		private void BuildRegionMeshes()
        {
            // Takes only the placements that have no mesh yet.
            var placements = (from Placement n in ((TrackerBase)this.scope).Context().Queues()
                       where !this.regionMeshes.ContainsKey(n)
                       select n);
            foreach (var n in placements)
                {
                // Each placement's node label is parsed as an SVG path, and its points outline a
                // flat overlay drawn with gridMaterial.
                var path = SvgPathParser.ParsePath(n.GetNode().Label);
                var layerValue = ClientConfig.Zero;
                ICollection<ClientConfig> points = PathBuilder.BuildPath(path);
                var mesh = MeshFactory.CreateOverlayMesh(points, layerValue, this.gridMaterial, ClientConfig.FR);
				
                // Pushes the overlay to the converter's depth at 1.
                this.SetDepth(mesh.transform, this.uiMeterConverter.Lerp(1f));
                this.regionMeshes.Add(n, mesh);
                }
				
        }

        /// <summary>
        /// Shows which tiles under the selected object are free and which are blocked.
        /// </summary>
        /// <param name="item">The map item being placed.</param>
        /// <param name="placementData">The current drag state.</param>
        private void UpdateTileHighlights(MapItem item, DragState placementData)
        {
            // The current playfield of tracked items, used for the overlap test.
            var playfield = ((Context<ToggleHandler>)this.screen).a().A<TrackedItems>().Root();
			
            // Finds the items that collide with the selected item's footprint at the drag tile.
            // The loops below test only against these.
            var overlapping = this.selectedItem.FindOverlapping(Enumerables.B<MapItem>(playfield.Describe()), placementData.Tile.Column, placementData.Tile.Layer);
			
            // The first call creates one yellow and one red template quad. Unity requires the
            // colours array to match the mesh's vertex count, so the four entries assume a
            // four-vertex mesh.
            if (this.validTiles.Count == 0)
                {
                // The quad spans negative x and positive z from the origin.
                var right = new ClientConfig(-1f, 0f, 0f);
                var forward = new ClientConfig(0f, 0f, 1f);
                var colors = new List<Color>();
                colors.Add(this.validColor);
                colors.Add(this.validColor);
                colors.Add(this.validColor);
                colors.Add(this.validColor);
                GameObject positive = MeshFactory.CreateRegionMesh(right, forward, ClientConfig.Zero, this.tileGridMaterial, ClientConfig.FR);
                positive.GetComponent<MeshFilter>().mesh.colors = colors.ToArray();
                this.validTiles.Add(positive);
                colors.Clear();
                colors.Add(this.invalidColor);
                colors.Add(this.invalidColor);
                colors.Add(this.invalidColor);
                colors.Add(this.invalidColor);
                GameObject negative = MeshFactory.CreateRegionMesh(right, forward, ClientConfig.Zero, this.tileGridMaterial, ClientConfig.FR);
                negative.GetComponent<MeshFilter>().mesh.colors = colors.ToArray();
                this.invalidTiles.Add(negative);
                }
            // Hides every pooled quad, then reactivates only as many as the footprint needs,
            // counted by the two indices.
            foreach (var go in this.validTiles)
                {
                go.SetActive(false);
                }
            foreach (var go in this.invalidTiles)
                {
                go.SetActive(false);
                }
            var validIndex = 0;
            var invalidIndex = 0;
            // The footprint extends from the anchor tile toward lower columns and higher layers.
            // For an anchor at column 5, layer 2 with LeftExtent = 3 and RightExtent = 2, columns 3..5 and layers
            // 2..3 are covered, six tiles in all. Mathf.Max keeps a zero LeftExtent to the anchor column
            // alone.
            for (var v = placementData.Tile.Layer; v < placementData.Tile.Layer + (long)item.GetFootprint().RightExtent; v++)
                {
                for (var u = placementData.Tile.Column - Mathf.Max(0, (int)item.GetFootprint().LeftExtent - 1); u <= placementData.Tile.Column; u++)
                    {
                    // A tile is blocked when it lies inside an overlapping item's footprint under
                    // the same convention: columns (X - LeftExtent, X] and layers [Y, Y + RightExtent).
                    var q = !Enumerables.a<MapItem>(overlapping, x => u > x.GetX() - (long)x.GetFootprint().LeftExtent
                            && u <= x.GetX()
                            && v >= x.GetY()
                            && v < x.GetY() + (long)x.GetFootprint().RightExtent);
                    // Maps tile (u, v) back through the inverse isometric transform into Unity
                    // space.
                    var position = UnityConversionHelper.CommonToUnity(UnityConfig.IsometricTransform.InverseTransform(new ClientConfig(u, 0f, v)));
                    if (q)
                        {
                        // The pool is exhausted, so another quad is cloned from the template at
                        // index 0.
                        if (validIndex == this.validTiles.Count)
                            {
                            this.validTiles.Add(UnityEngine.Object.Instantiate(this.validTiles[0]) as GameObject);
                            }
                        this.validTiles[validIndex].transform.position = position;
                        this.validTiles[validIndex].SetActive(true);
                        // The post-increment moves on to the next pooled quad only after this one
                        // is placed.
                        this.SetDepth(this.validTiles[validIndex++].transform, this.tileDepth);
                        }
                        else
                        {
                        if (invalidIndex == this.invalidTiles.Count)
                            {
                            this.invalidTiles.Add(UnityEngine.Object.Instantiate(this.invalidTiles[0]) as GameObject);
                            }
                        this.invalidTiles[invalidIndex].transform.position = position;
                        this.invalidTiles[invalidIndex].SetActive(true);
                        this.SetDepth(this.invalidTiles[invalidIndex++].transform, this.tileDepth);
                        }

                    }
                }
        }

        /// <summary>
        /// Moves the camera by edge scrolling and zooms it by pinch or scroll wheel.
        /// </summary>
        /// <param name="tap">The pointer input.</param>
        /// <param name="deltaSeconds">Deltaseconds.</param>
        private void HandleCameraInput(TapDetector tap, float deltaSeconds)
        {
            // Mobile: a single-touch drag scrolls at the screen edges, and two touches pinch-zoom.
            if (UnityEngine.Application.platform == RuntimePlatform.Android || UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer)
                {
                if (this.IsPanning(tap))
                    {
                    //TouchScreen
                    float threshold = 0.1f;
                    var touch = Input.GetTouch(0);
                    Vector3 offsetEvent = Vector3.zero;
                    offsetEvent.x += touch.position.x < Screen.width * threshold ? -1 : 0;
                    offsetEvent.x += touch.position.x > Screen.width * (1 - threshold) ? 1 : 0;
                    offsetEvent.y += touch.position.y < Screen.height * threshold ? -1 : 0;
                    offsetEvent.y += touch.position.y > Screen.height * (1 - threshold) ? 1 : 0;
                    // Scrolls at 10 units per second in each edge direction, scaled by the frame
                    // time.
                    Camera.main.transform.position += offsetEvent * 10f * Time.deltaTime;
                    }
                    else if (Input.touchCount == 2)
                    {
                    // Current and previous finger separations. Spreading the fingers gives a
                    // positive delta and lowers the zoom value by delta × 3 × deltaSeconds. This
                    // branch runs only when not panning, because panning needs exactly one touch.
                    var touch1 = Input.touches[0].position - Input.touches[1].position;
                    var previousDistance = (Input.touches[0].position - Input.touches[0].deltaPosition) - (Input.touches[1].position - Input.touches[1].deltaPosition);
                    float screenCameraDelta = touch1.magnitude - previousDistance.magnitude;
                    this.scope.Cache().GetCamera().SetZoom(this.scope.Cache().GetCamera().GetZoom() - screenCameraDelta * 3f * deltaSeconds);
                    }

                }
                else
                {
                if (this.IsPanning(tap))
                    {
                    //MouseScreen
                    float threshold = 0.1f;
                    Vector3 offsetEvent = Vector3.zero;
                    offsetEvent.x += Input.mousePosition.x < Screen.width * threshold ? -1 : 0;
                    offsetEvent.x += Input.mousePosition.x > Screen.width * (1 - threshold) ? 1 : 0;
                    offsetEvent.y += Input.mousePosition.y < Screen.height * threshold ? -1 : 0;
                    offsetEvent.y += Input.mousePosition.y > Screen.height * (1 - threshold) ? 1 : 0;
                    Camera.main.transform.position += offsetEvent * 10f * Time.deltaTime;
                    }

                // The scroll wheel is applied on every call, even while panning. A positive scroll
                // raises the zoom value by scroll × 500 × deltaSeconds.
                var scroll = Input.GetAxis("Mouse ScrollWheel");
                this.scope.Cache().GetCamera().SetZoom(this.scope.Cache().GetCamera().GetZoom() + scroll * 500f * deltaSeconds);
                }
        }

        /// <summary>
        /// Positions the HUD above the selected tile object.
        /// </summary>
        private void UpdateHudPosition()
        {
            if (null != this.dragState.TileObject && this.dragState.TileObject.D())
                {
                // The anchor is the bounds centre, raised by the renderer's full height and then
                // lowered by half the mesh's local height.
                var anchor = this.dragState.TileObject.C().renderer.bounds.center;
                anchor.y += this.dragState.TileObject.C().renderer.bounds.size.y;
                anchor.y -= this.dragState.TileObject.C().GetComponent<MeshFilter>().mesh.bounds.size.y * 0.5f;
                var screenPosition = this.scope.Cache().GetCamera().WorldToScreen(anchor);
                // Shifts screen coordinates so that the screen centre is the origin, then scales
                // them by the orthographic size into the HUD's local space.
                screenPosition.x -= Screen.width * 0.5f;
                screenPosition.y -= Screen.height * 0.5f;
                screenPosition *= UnityConfig.GetOrtographicSize();
				
                var hudTransform = ((Table<WidgetWindow, WidgetWindowBase>)base.View()).B().transform;
                // Keeps the HUD's existing z so only its on-screen position changes.
                hudTransform.localPosition = new Vector3(screenPosition.x, screenPosition.y, hudTransform.localPosition.z);
                }
        }

        /// <summary>
        /// Sets the z position of a transform.
        /// </summary>
        /// <param name="trm">Transform.</param>
        /// <param name="offset">z-axis value.</param>
        private void SetDepth(UnityEngine.Transform trm, float offset)
        {
            UnityEngine.Vector3 pos = trm.position;
            pos.z = offset;
            trm.position = pos;
        }

        #endregion


        /// <summary>
        /// Deactivates and removes all resources associated with the Design Interface.
        /// </summary>
        private void EndPlacement()
        {
            // Detaches and disables both windows even when no drag was active.
            this.scope.Catalog().DetachWidget(base.View());
            this.scope.Catalog().DetachWidget(this.hudWindow);

            base.View().SetEnabled(false);
            this.hudWindow.SetEnabled(false);

            if (this.dragState.TileObject != null)
                {
                // The placement material instance is read before the original is put back, so it
                // can be destroyed afterwards.
                var placementMaterial = this.dragState.TileObject.C().renderer.material;
                this.dragState.TileObject.C().renderer.material = this.dragState.OriginalMaterial;
                this.dragState.TileObject.A(this.dragState.Skin);
                // Nulling the object stops OnEscapeKey and UpdateHudPosition from acting on it.
                this.dragState.TileObject = null;
                UnityEngine.Object.Destroy(placementMaterial);
                }

            foreach (var go in this.validTiles)
                {
                go.SetActive(false);
                }
            foreach (var go in this.invalidTiles)
                {
                go.SetActive(false);
                }
            // SelectItem relies on this null to select the next item afresh. isPlacing and
            // allowedActions are left unchanged.
            this.selectedItem = null;
        }



        /// <summary>
        /// Displays the region meshes.
        /// </summary>
        /// <param name="visible">If set to <c>true</c> visible.</param>
        private void ShowRegionMeshes(bool visible)
        {


            // Builds meshes only when showing; hiding just deactivates the existing ones.
            if (visible)
                {
                this.BuildRegionMeshes();
                }

            foreach (var kvp in this.regionMeshes)
                {
                kvp.Value.SetActive(visible);
                }
				
        }

        /// <summary>
        /// Returns a value indicating whether or not the current selected asset
        /// can be placed onto a target location of the playfield.
        /// </summary>
        /// <returns><c>true</c> if the selected asset can be placed at u v; otherwise, <c>false</c>.</returns>
        /// <param name="u">The u coordinate.</param>
        /// <param name="v">The v coordinate.</param>
        private bool CanPlaceAt(int u, int v)
        {
            var pf = ((Context<ToggleHandler>)this.screen).a().A<TrackedItems>().Root();
            // Tests the selected item's shape against the tracked playfield at column u and layer
            // v.
            return this.selectedItem.CanPlaceShapeAt(pf, u, v);
        }

        /// <summary>
        /// Get the nearest available placement for the current asset.
        /// </summary>
        /// <returns>The nearest valid tile.</returns>
        private GridCoord FindNearestValidTile()
        {
            var playfield = ((Context<ToggleHandler>)this.screen).a().A<TrackedItems>().Root();
            var isometric = UnityConfig.IsometricTransform;
            // The current tile is the object's last snapped position.
            var currentTile = UnityConversionHelper.CommonToTile(this.dragState.TileObject.A());
            // The target comes from the free, unsnapped drag position.
            var target = isometric.Transform(UnityConversionHelper.UnityToCommon(this.dragState.WorldPosition));
            var targetTile = UnityConversionHelper.FloatToTile(target.A(), 0f, target.B());

            // Tries to keep the column and follow the layer, then to keep the layer and follow the
            // column, and otherwise stays put. For example, with current (4, 2) and target (6, 3)
            // it tries (4, 3), then (6, 2), and falls back to (4, 2) without testing it.
            if (this.selectedItem.CanPlaceShapeAt(playfield, currentTile.Column, targetTile.Layer))
                {
                return UnityConversionHelper.FloatToTile(currentTile.Column, 0f, targetTile.Layer);
                }
                else if (this.selectedItem.CanPlaceShapeAt(playfield, targetTile.Column, currentTile.Layer))
                {
                return UnityConversionHelper.FloatToTile(targetTile.Column, 0f, currentTile.Layer);
                }
                else
                {
                return UnityConversionHelper.FloatToTile(currentTile.Column, 0f, currentTile.Layer);
                }
        }

        #region --- VALIDATION ---


        /// <summary>
        /// Determines whether the rotate action is available for the selected object.
        /// </summary>
        /// <returns><c>true</c> if the rotate action is available; otherwise, <c>false</c>.</returns>
        private bool HasRotateAction()
        {
            // The null check covers the time before any item has been selected.
            return null != this.allowedActions && Enumerables.A(this.allowedActions, ButtonAction.TZ);
        }

        /// <summary>
        /// Converts the key to a valid screen movement
        /// </summary>
        /// <returns>The movement.</returns>
        /// <param name="tap">The pointer input.</param>
        private UnityEngine.Vector3 GetDragOffset(TapDetector tap)
        {
            // On mobile, every touch frame yields the negated pointer-world vector.
            if (UnityEngine.Application.platform == RuntimePlatform.Android || UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer)
                {
                return -tap.GetPointerWorld();
                }

            // On desktop, the offset applies only while the left mouse button is held; otherwise
            // the drag position does not move.
            if (UnityEngine.Input.GetMouseButton(0))
                {
                return -tap.GetPointerWorld();
                }
            return UnityEngine.Vector3.zero;
        }

        /// <summary>
        /// Method predicate to validate if the user is moving the screen (drag).
        /// </summary>
        /// <returns><c>true</c>, if user is panning, <c>false</c> otherwise.</returns>
        /// <param name="tap">The pointer input.</param>
        private bool IsPanning(TapDetector tap)
        {
            if (UnityEngine.Application.platform == RuntimePlatform.Android || UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer)
                {
                // Exactly one touch with no press kind counts as a drag. Two touches fall through
                // to pinch zoom in HandleCameraInput.
                return UnityEngine.Input.touchCount == 1 &&
				tap.GetPressKind() == TapDetector.PressKind.None;

                }

            // On desktop, a held left button with no press kind counts as panning.
            return UnityEngine.Input.GetMouseButton(0) && tap.GetPressKind() == TapDetector.PressKind.None;
        }
		
		#endregion

        /// <summary>
        /// Per-drag state, filled by SelectTileObject and cleared by EndPlacement.
        /// </summary>
        private struct DragState
        {
            /// <summary>
            /// While true, TradeClick does not submit. SelectItem clears it.
            /// </summary>
            public bool isPending;
            public ButterflyBody TileObject;
            public Material OriginalMaterial;
            /// <summary>
            /// Free position fed by pointer offsets, kept apart from the snapped Tile.
            /// </summary>
            public Vector3 WorldPosition;
            public GridCoord Tile;
            /// <summary>
            /// Starts from the item's level and is toggled between 0 and 1 by the TZ action.
            /// </summary>
            public byte Orientation;
            /// <summary>
            /// The object's own skin, given back to it by EndPlacement.
            /// </summary>
            public IAnimationSink Skin;
        }
    }
}
