/*
 * Turns pointer and keyboard input over the map into cursor highlights, selection and inspection
 * commands, and camera movement and zoom. Each frame, Update ray-casts from the primary pointer
 * into the map and works out which hex, hex side, hex vertex or player counter lies under it. It
 * moves the matching cursors on the map view, and on a left or right click it sends a named
 * command through the game object reached via the input manager. It then reads WASD, the zoom
 * keys, right-drag and the scroll wheel to update cameraMove and cameraZoom, and pushes them to
 * the map view. SetInputManager, SetMapAndView and SetGameInput must all be called before the
 * first Update, since it uses each reference without checking for null.
 */
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.EventSystems;
using Newtonsoft.Json;

public class MapInput : MonoBehaviour, InputInterface {

    // Nonpublic member variables

    private InputManager iM;
    private MapView mapView;
    private GameInput gameInput;

    /// <summary>
    /// Per-frame camera step in world units; WASD key-down sets it, key-up clears it axis by axis,
    /// and it resets to zero whenever no key or button is held.
    /// </summary>
    private Vector3 cameraMove;
    /// <summary>
    /// Target orthographic size, kept between 50 and 500 by every clamp; the view is only told to
    /// zoom when this differs from the camera's current size.
    /// </summary>
    private float cameraZoom;

    private Vector2 lastMouseDownPosition;
    private bool isMouseDown;

    // Speeds and limits for camera controls

    private static float SCROLL_SPEED = 0.025f;
    /// <summary>
    /// Zoom step per frame while Y, Z or X is held; for example, at size 100 holding X gives 102 on
    /// the next frame.
    /// </summary>
    private static float ZOOM_SPEED = 2f;
    /// <summary>
    /// Zoom step per scroll event; only the sign of the wheel delta is used, so any scroll up from
    /// 100 gives 104.
    /// </summary>
    private static float ZOOM_SPEED_MOUSE = 4f;
    /// <summary>
    /// These are the clamp bounds. The smaller value is passed as the lower bound to Mathf.Clamp,
    /// so 50 is the lowest size and 500 the highest.
    /// </summary>
    private static float CAMERA_MIN_ZOOM = 500f;
    private static float CAMERA_MAX_ZOOM = 50f;

    // Layer masks for raytracing

    private static int MASK_WITH_COUNTERS = 1 << Game.LAYER_MASK_MAP_TERRAIN | 1 << Game.LAYER_MASK_PLAYER_COUNTER | 1 << Game.LAYER_MASK_MAP_COLLIDER | 1 << Game.LAYER_MASK_REPORT_BUTTONS;
    /// <summary>
    /// Used when counters are hidden, so the ray skips counters and report buttons and reaches the
    /// terrain and collider layers.
    /// </summary>
    private static int MASK_WITHOUT_COUNTERS = 1 << Game.LAYER_MASK_MAP_TERRAIN | 1 << Game.LAYER_MASK_MAP_COLLIDER;

    public void SetInputManager(InputManager iM_) {
        this.iM = iM_;
    }

    public void SetMapAndView(Map m, MapView mV) {
        this.mapView = mV;
	// Seeding cameraZoom from the camera keeps the size comparison in Update from triggering a
	// zoom on the first frame.
	this.cameraZoom = this.mapView.mapCamera.orthographicSize;
	this.cameraMove = Vector3.zero;
    }

    public void SetGameInput(GameInput gI) {
	this.gameInput = gI;
    }

    // Raytrace events
    private void Update()
    {	    
	// Check if user hovers over a view element in Map View
	if (!EventSystem.current.IsPointerOverGameObject() && this.iM.ww2t.ww2tmode != WW2TMode.Dialog)
        {   
	    // A zero direction makes this a point query at the world position under the primary
	    // pointer; the mask decides which layers can be hit.
	    RaycastHit2D hit = Physics2D.Raycast(
		this.mapView.mapCamera.ScreenToWorldPoint(this.gameInput.touchPosition[0]),
		Vector2.zero, 500f,
	        mapView.areCountersVisible ? MASK_WITH_COUNTERS : MASK_WITHOUT_COUNTERS);
	    if (hit) {
		// Check if user hovers over a map terrain tile
		Hex mouseOverHex = null;
		// A hit has one layer, so at most one of the terrain, collider and counter branches below
		// fills mouseOverHex.
		if (hit.transform.gameObject.layer == Game.LAYER_MASK_MAP_TERRAIN)  
		{
		    mouseOverHex = hit.transform.GetComponent<TerrainLinecastIdentifier>().location.hex;
		    this.mapView.SetHexCursorPosition(mouseOverHex);
		}

		// Check if user hovers over a collider overlay tile
		HexSide mouseOverHexSide = null;
		HexVertex mouseOverHexVertex = null;
		if (hit.transform.gameObject.layer == Game.LAYER_MASK_MAP_COLLIDER)
		{
		    TerrainLinecastIdentifier tli = hit.transform.GetComponent<TerrainLinecastIdentifier>();
		    // Vertex and side are exclusive: showing one cursor hides the other, and the plain hex
		    // cursor is hidden either way at the end of this branch.
		    if (tli.type == TerrainLinecastIdentifierType.HexVertex) {
			mouseOverHexVertex = tli.hexVertex;
			mouseOverHex = mouseOverHexVertex.hex;
			this.mapView.ShowHexVertexCursor(mouseOverHexVertex);
			this.mapView.HideHexSideCursor();
		    } else if (tli.type == TerrainLinecastIdentifierType.HexSide) {
			mouseOverHexSide = tli.hexSide;
			mouseOverHex = mouseOverHexSide.hex;
			this.mapView.ShowHexSideCursor(mouseOverHexSide);
			this.mapView.HideHexVertexCursor();
		    }
		    this.mapView.HideHexCursorPosition();
		} else {
		    this.mapView.HideHexSideCursor();
		    this.mapView.HideHexVertexCursor();
		}

		// Check if user hovers over a player counter
		Counter mouseOverPlayerCounter = null;
		if (hit.transform.gameObject.layer == Game.LAYER_MASK_PLAYER_COUNTER)
		{
		    int id = hit.transform.GetComponent<CounterRaycastIdentifier>().counterID;
		    // Looks up the live counter by the identifier stored on the hit object.
		    mouseOverPlayerCounter = this.iM.ww2t.GetCounterByID(id);
		    // The counter's own hex becomes the hovered hex, which the click branches below
		    // require to be non-null.
		    mouseOverHex = mouseOverPlayerCounter.hex;

		    this.mapView.ShowCounterCursor(mouseOverPlayerCounter);
		    this.mapView.HideHexCursorPosition();
		} else {
		    this.mapView.HideCounterCursor();
		}

		// Check if the user left clicks on a report button
		if (this.gameInput.isTouchDown[0])
		{
		    // Report buttons are tested first, so a click on one opens the stack report and never
		    // selects.
		    if (hit.transform.gameObject.layer == Game.LAYER_MASK_REPORT_BUTTONS)
		    {
			int counterID = hit.transform.GetComponent<CounterRaycastIdentifier>().counterID;
			this.mapView.ShowMapViewStackReport(counterID);

		    // Check if user left clicks on a player counter, then create select command
		    } else if (hit.transform.gameObject.layer == Game.LAYER_MASK_PLAYER_COUNTER && mouseOverHex != null) {
			// Holding left Shift adds to the current selection; otherwise a new selection replaces
			// it. The same pattern repeats for hexes, sides and vertices.
			if (Input.GetKey(KeyCode.LeftShift)) {
			    this.iM.ww2t.Do(
				WW2T.SELECT_COMMAND_INDEX, this.iM.ww2t.guiActor, "SelectPlayerCountersAdd",
				new object[] { mouseOverPlayerCounter.id.ToString() }, true, true, false);
			} else {
			    this.iM.ww2t.Do(
				WW2T.SELECT_COMMAND_INDEX, this.iM.ww2t.guiActor, "SelectPlayerCountersNew",
				new object[] { mouseOverPlayerCounter.id.ToString() }, true, true, false);
			}
		    // Check if user left clicks on terrain, then create select command
		    } else if (hit.transform.gameObject.layer == Game.LAYER_MASK_MAP_TERRAIN && mouseOverHex != null) {
			if (Input.GetKey(KeyCode.LeftShift)) {
			    this.iM.ww2t.Do(
				WW2T.SELECT_COMMAND_INDEX, this.iM.ww2t.guiActor, "SelectHexAdd",
				new object[] { mouseOverHex.x.ToString(), mouseOverHex.y.ToString() }, true, true, false);
			} else {
			    this.iM.ww2t.Do(
				WW2T.SELECT_COMMAND_INDEX, this.iM.ww2t.guiActor, "SelectHex",
				new object[] { mouseOverHex.x.ToString(), mouseOverHex.y.ToString() }, true, true, false);
			}
		    // Check if the user left clicks on collider overlay, then create select command
		    } else if (hit.transform.gameObject.layer == Game.LAYER_MASK_MAP_COLLIDER && mouseOverHex != null) {
			// The side or vertex direction is sent as its integer value after the hex coordinates;
			// for example, hex (3,4) with side 2 gives the arguments "3", "4", "2".
			if (mouseOverHexSide != null) {
			    if (Input.GetKey(KeyCode.LeftShift)) {
				this.iM.ww2t.Do(
				    WW2T.SELECT_COMMAND_INDEX, this.iM.ww2t.guiActor, "SelectHexSideAdd",
				    new object[] { mouseOverHex.x.ToString(), mouseOverHex.y.ToString(), ((int) mouseOverHexSide.direction).ToString() }, true, true, false);
			    } else {
				this.iM.ww2t.Do(
				    WW2T.SELECT_COMMAND_INDEX, this.iM.ww2t.guiActor, "SelectHexSide",
				    new object[] { mouseOverHex.x.ToString(), mouseOverHex.y.ToString(), ((int) mouseOverHexSide.direction).ToString() }, true, true, false);
			    }
			} else if (mouseOverHexVertex != null) {
			    if (Input.GetKey(KeyCode.LeftShift)) {
				this.iM.ww2t.Do(
				    WW2T.SELECT_COMMAND_INDEX, this.iM.ww2t.guiActor, "SelectHexVertexAdd",
				    new object[] { mouseOverHex.x.ToString(), mouseOverHex.y.ToString(), ((int) mouseOverHexVertex.direction).ToString() }, true, true, false);
			    } else {
				this.iM.ww2t.Do(
				    WW2T.SELECT_COMMAND_INDEX, this.iM.ww2t.guiActor, "SelectHexVertex",
				    new object[] { mouseOverHex.x.ToString(), mouseOverHex.y.ToString(), ((int) mouseOverHexVertex.direction).ToString() }, true, true, false);
			    }
			}
		    }
		// Check if user clicks right mouse button
		} else if (this.gameInput.isTouchDown[1]) {

		    // Right click on terrain, inspect hex
		    if (hit.transform.gameObject.layer == Game.LAYER_MASK_MAP_TERRAIN && mouseOverHex != null) {
			// Inspection uses the overload without a command index and passes
			// Net.DONT_SEND_OVER_NETWORK, unlike the select commands above.
			this.iM.ww2t.Do(
			    this.iM.ww2t.guiActor, "InspectHex",
			    new object[] { mouseOverHex.x.ToString(), mouseOverHex.y.ToString() }, false, Net.DONT_SEND_OVER_NETWORK, false);

		    // Right click on player counter, inspect player counters
		    } else if (hit.transform.gameObject.layer == Game.LAYER_MASK_PLAYER_COUNTER && mouseOverHex != null) {
			if (Input.GetKey(KeyCode.LeftShift)) {
			    this.iM.ww2t.Do(
				this.iM.ww2t.guiActor, "InspectPlayerCountersAdd",
				new object[] { mouseOverPlayerCounter.id.ToString() }, false, Net.DONT_SEND_OVER_NETWORK, false);
			} else {
			    this.iM.ww2t.Do(
				this.iM.ww2t.guiActor, "InspectPlayerCountersNew",
				new object[] { mouseOverPlayerCounter.id.ToString() }, false, Net.DONT_SEND_OVER_NETWORK, false);
			}
		    }
		}
	    }

	    // Check if user pressed WASD - north, east, south, west - if so, move camera
	    if (Input.GetKeyDown(KeyCode.A)) {
		// The step scales with zoom, so on-screen speed stays similar at any size; at size 100
		// each frame moves 0.025 × 100 = 2.5 world units.
		this.cameraMove = new Vector3( -(MapInput.SCROLL_SPEED * cameraZoom), cameraMove.y, cameraMove.z);
	    } else if (Input.GetKeyDown(KeyCode.D)) {
		this.cameraMove = new Vector3(  (MapInput.SCROLL_SPEED * cameraZoom), cameraMove.y, cameraMove.z);
	    } else if (Input.GetKeyDown(KeyCode.W)) {
		this.cameraMove = new Vector3( cameraMove.x,  (MapInput.SCROLL_SPEED * cameraZoom), cameraMove.z);
	    } else if (Input.GetKeyDown(KeyCode.S)) {
		this.cameraMove = new Vector3( cameraMove.x, -(MapInput.SCROLL_SPEED * cameraZoom), cameraMove.z);
	    }

	    // Check if user pressed Y/Z or X - if so, zoom camera
	    else if (Input.GetKey(KeyCode.Y) || Input.GetKey(KeyCode.Z)) {
		this.cameraZoom = Mathf.Clamp(cameraZoom - MapInput.ZOOM_SPEED, CAMERA_MAX_ZOOM, CAMERA_MIN_ZOOM);
	    } else if (Input.GetKey(KeyCode.X)) {
		this.cameraZoom = Mathf.Clamp(cameraZoom + MapInput.ZOOM_SPEED, CAMERA_MAX_ZOOM, CAMERA_MIN_ZOOM);
	    }

	    // Stop camera movement if key was released
	    else if (Input.GetKeyUp(KeyCode.A)) {
		// Clears the axis only if it still points this way, so releasing A after D was pressed
		// leaves the rightward move intact.
		if (this.cameraMove.x < 0) {
		    this.cameraMove.x = 0;
		}
	    } else if (Input.GetKeyUp(KeyCode.D)) {
		if (this.cameraMove.x > 0) {
		    this.cameraMove.x = 0;
		}
	    } else if (Input.GetKeyUp(KeyCode.W)) {
		if (this.cameraMove.y > 0) {
		    this.cameraMove.y = 0;
		}
	    } else if (Input.GetKeyUp(KeyCode.S)) {
		if (this.cameraMove.y < 0) {
		    this.cameraMove.y = 0;
		}
	    }

	    // If any key or button is held, stop using console for keyboard input
	    if (Input.anyKey) {
		this.iM.consoleInput.Deactivate();

		// WASD - move
		if (this.cameraMove != Vector3.zero) {
		    // Any keyboard or drag movement turns off opponent watching, passing the same label
		    // the toolbar uses for that button.
		    this.mapView.WatchOpponentOff("Watch opponent [F]");
		    this.mapView.MoveCamera(cameraMove);
		// Right click - drag
                } else if (this.gameInput.wasTouchDown[1]) {
		    this.mapView.WatchOpponentOff("Watch opponent [F]");
		    Vector2 mouseDelta = this.gameInput.touchPositionDelta[1];
		    // Subtracting the world point of the screen origin turns the screen-space drag delta
		    // into a world-space offset; moving by its negation makes the map follow the pointer.
		    Vector2 delta = this.mapView.mapCamera.ScreenToWorldPoint((Vector3) mouseDelta)
			- this.mapView.mapCamera.ScreenToWorldPoint(Vector3.zero);
		    this.mapView.MoveCamera(-delta);
		}
		if (cameraZoom != this.mapView.mapCamera.orthographicSize) {
		    // Keyboard zoom changed the target size, so it is applied through the keyboard zoom
		    // path.
		    this.mapView.ZoomCameraKeyboard(cameraZoom);
		}

	    // If no key or button is held
	    } else {
		// Mouse wheel - zoom
		if (Input.mouseScrollDelta != Vector2.zero) {
		    // Wheel zoom runs only when nothing is held, so it never combines with key zoom in the
		    // same frame.
		    this.cameraZoom = Mathf.Clamp(cameraZoom + MapInput.ZOOM_SPEED_MOUSE * Mathf.Sign(Input.mouseScrollDelta.y), CAMERA_MAX_ZOOM, CAMERA_MIN_ZOOM);
		    this.mapView.ZoomCameraMouseWheel(cameraZoom);
		}
		// With nothing held there is no movement next frame, even if the else-if chain above
		// missed a key-up.
		cameraMove = Vector3.zero;
	    }
	}
    }

    /// <summary>
    /// The map does not use the hover callbacks from InputInterface.
    /// </summary>
    public void OnPointerEnter(string item) { }
    public void OnPointerExit(string item) { }
}
