/*
 * Sets up and holds the whole client. Game reads the configuration, creates the WW2T engine, input
 * manager, view manager and network component, then pairs each fixed UI panel's view and input and
 * registers them with the two managers. GameState lives on the same object, counts launches, picks
 * a language code and sets the sound defaults that Game later toggles. SelectionContainer gathers
 * board items in plain lists and in per-side lists, and Game also offers static helpers for UTF-8
 * XML serialization, MD5 hashing, random seeds and sizing sprites to UI rectangles.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityColor = UnityEngine.Color;
using GameAction = ActionsInterface;using System.Collections;using System.Collections.Generic;using System.Text.RegularExpressions;using System;using System.IO;using System.Xml;using System.Xml.Serialization;using System.Text; using System.Net;using System.Runtime.InteropServices;using System.Security.Cryptography;using System.Linq;using ExitGames.Client.Photon;

/// <summary>
/// Collects board items in flat lists plus lists split by scenario side; the constructor creates
/// one empty list per side in each owner dictionary, so a lookup by any side in
/// Scenario.SCENARIO_SIDES finds a list without a key check.
/// </summary>
public class SelectionContainer
{
	public List<Hex> hexes;
	public List<Location> locations;
	public List<PlayerCounter> playerCounters;
	public List<HexSide> hexSides;
	public List<HexVertex> hexVertices;
	public List<SetupArea> setupAreas;
	public Dictionary<string, List<PlayerCounter>> playerCountersByOwner;
	public Dictionary<string, List<Unit>> unitsByOwner;
	public Dictionary<string, List<SupportWeapon>> supportWeaponsByOwner;
	public SelectionContainer(){
		this.playerCountersByOwner = new Dictionary<string, List<PlayerCounter>>();
		this.unitsByOwner = new Dictionary<string, List<Unit>>();
		this.supportWeaponsByOwner = new Dictionary<string, List<SupportWeapon>>();
		// Add throws if a side appears twice in SCENARIO_SIDES.
		foreach(string scenarioSide in Scenario.SCENARIO_SIDES){
			this.playerCountersByOwner.Add(scenarioSide, new List<PlayerCounter>());
			this.unitsByOwner.Add(scenarioSide, new List<Unit>());
			this.supportWeaponsByOwner.Add(scenarioSide, new List<SupportWeapon>());
		}
		this.hexes = new List<Hex>();
		this.locations = new List<Location>();
		this.playerCounters = new List<PlayerCounter>();
		this.hexSides = new List<HexSide>();
		this.hexVertices = new List<HexVertex>();
		this.setupAreas = new List<SetupArea>();
	}
	/// <summary>
	/// Empties every list but keeps the per-side keys and list objects, so references held
	/// elsewhere stay valid and see the empty lists.
	/// </summary>
	public void Clear(){
		this.hexes.Clear();
		this.locations.Clear();
		this.playerCounters.Clear();
		this.hexSides.Clear();
		this.hexVertices.Clear();
		this.setupAreas.Clear();
		foreach(List<PlayerCounter> list in this.playerCountersByOwner.Values){ list.Clear(); }
		foreach(List<Unit> list in this.unitsByOwner.Values){ list.Clear(); }
		foreach(List<SupportWeapon> list in this.supportWeaponsByOwner.Values){ list.Clear(); }
	}
}

public class Game : MonoBehaviour {
	public const string VERSION = "v0.1.65a";
	public static float INSPECTOR_VIEW_Z_POS = 0f;
	public static int SOUND_BELL = 0;
	/// <summary>
	/// Layer and sorting-layer values here and the log types below are plain integers that other
	/// code passes on; the log types go, for instance, to ViewManager.Log.
	/// </summary>
	public static int LAYER_MASK_UI = 5;
	public static int LAYER_MASK_RAYCASTEABLE = 8;
	public static int LAYER_MASK_DIALOG_UI = 9;
	public static int LAYER_MASK_MAP_TERRAIN = 10;
	public static int LAYER_MASK_MAP_COUNTER = 11;
	public static int LAYER_MASK_PLAYER_COUNTER = 12;
	public static int LAYER_MASK_INSPECTOR_COUNTER = 13;
	public static int LAYER_MASK_MAP_COLLIDER = 14;
	public static int LAYER_MASK_REPORT_BUTTONS = 15;
	public static int SORTING_LAYER_DEFAULT = 0;
	public static int SORTING_LAYER_UI = 1;
	public static int SORTING_LAYER_DIALOG_UI = 2;
	public static int LOG_TYPE_COMMAND = 0;
	public static int LOG_TYPE_INFO = 1;
	public static int LOG_TYPE_ERROR = 2;
	public static int LOG_TYPE_MESSAGE_OTHER = 3;
	public static int LOG_TYPE_MESSAGE_MY = 4;
	/// <summary>
	/// Keys read from the config file; CONFIG maps each key, such as scenarios, to a directory.
	/// </summary>
	public static string CONFIG_EMPTY = string.Empty;
	public static string CONFIG_COMMENT = "#";
	public static string CONFIG_DIR = "dir";
	public static string CONFIG_DIR_CHARTS = "charts";
	public static string CONFIG_DIR_SCENARIOS = "scenarios";
	public static string CONFIG_DIR_MAPS = "maps";
	public static string CONFIG_DIR_LOG = "logs";
	public static string CONFIG_DIR_AUTOSAVE = "autosave";
	public static string CONFIG_DIR_MATCHES = "matches";
	public static string PLAYER_PREF_USER_NAME = "username";
	public static string PLAYER_PREF_SESSION_ID = "session_id";	
	public TextAsset configAsset;
	/// <summary>
	/// Channel values are 0-255 shades divided by 255, so 140 becomes about 0.549.
	/// </summary>
	public static UnityColor EVENT_RED = new UnityColor(140 / 255.0f, 30 / 255.0f, 30 / 255.0f);
	public GameObject spritePrefab;
	public GameObject mmcPrefab;
	public GameObject leaderPrefab;
	public GameObject supportWeaponPrefab;
	public GameObject counterFlagPrefab;
	public GameObject mapInputPrefab;
	public GameObject mapViewPrefab;
	public GameObject scenarioDescriptionDialogPrefab;
	public GameObject residualFirepowerPrefab;
	public GameObject smokeGrenadePrefab;
	public GameObject setupAreaPrefab;
	public GameObject reportEventLinePrefab;
	public GameObject dialogPrefab;
	public GameObject buttonPrefab;
	public Material[] spriteMaterials;
	public GameObject[] terrainColliderSpriteBuildingWoodPrefabs;
	public GameObject[] terrainColliderSpriteBuildingStonePrefabs;
	public GameObject[] terrainColliderSpriteGrainPrefabs;
	public GameObject[] terrainColliderSpriteWoodPrefabs;
	public GameObject[] terrainColliderSpriteTerrainPrefabs;
	public bool isSoundOn;
	public bool isMusicOn;
	public AudioClip[] audioClips;
	/// <summary>
	/// Filled by ReadConfigFile during the first Initialize; null until then.
	/// </summary>
	public static Dictionary<string, string> CONFIG;
	/// <summary>
	/// Directory.CreateDirectory also creates missing parent folders and leaves an existing
	/// directory as it is.
	/// </summary>
	public static void GrantDirectoryAccess(string fullPath){Directory.CreateDirectory(fullPath);}	
	public GameState state;
	public GameInput gameInput;
	public bool isInitialized;
	private Image clearBackgroundImage;
	public InputManager iM;
	public ViewManager vM;
	public WW2T ww2t;
	public Net net;
	private AudioSource sounds;
	void Awake () {
		// The object survives scene loads, which is why Initialize guards its one-time setup with
		// isInitialized.
		DontDestroyOnLoad(gameObject);
	}
	/// <summary>
	/// Setup runs only on the first call; later calls just re-enable GameInput and choose the mode.
	/// </summary>
	public void Initialize(GameMode m) {
		if (!isInitialized){
			// CONFIG is read first because panels wired later, such as the create-match panel,
			// look up directories in it.
			CONFIG = new Dictionary<string, string>();
			this.ReadConfigFile();
			this.state = GetComponent<GameState>();
			this.state.Initialize(this);
			this.gameInput = GetComponent<GameInput>();
			// WW2T is created before InputManager because the input manager takes it as an
			// argument, and the web service panel below uses ww2t.webService.
			this.ww2t = new WW2T(this);
			this.iM = new InputManager(this, this.gameInput, this.ww2t);
			this.vM = new ViewManager(this);
			this.ww2t.Add(this.ww2t);
			this.net = GetComponent<Net>();
			this.net.Initialize(this);
			// Each UI panel follows the same steps: find it by its scene path, take its view and
			// input components, link them to each other, then register the input with iM and the
			// view with vM.
			GameObject toolBarGuiObject = GameObject.Find("Canvas/Layout/ToolBarNew");
			ToolBarView toolBarView = toolBarGuiObject.GetComponent<ToolBarView>();
			ToolBarInput toolBarInput = toolBarGuiObject.GetComponent<ToolBarInput>();
			toolBarInput.SetToolBarView(toolBarView);
			toolBarView.SetToolBarInput(toolBarInput);
			this.iM.AddInput(toolBarInput);
			this.vM.AddView(toolBarView);
			GameObject infoBarGuiObject = GameObject.Find("Canvas/Layout/Panel InfoBar/InfoBar");
			InfoBarView infoBarView = infoBarGuiObject.GetComponent<InfoBarView>();
			InfoBarInput infoBarInput = infoBarGuiObject.GetComponent<InfoBarInput>();
			infoBarInput.SetInfoBarView(infoBarView);
			infoBarView.SetInfoBarInput(infoBarInput);
			this.iM.AddInput(infoBarInput);
			this.vM.AddView(infoBarView);
			GameObject gameBarGuiObject = GameObject.Find("Canvas/Layout/GameBar");
			GameBarView gameBarView = gameBarGuiObject.GetComponent<GameBarView>();
			GameBarInput gameBarInput = gameBarGuiObject.GetComponent<GameBarInput>();
			gameBarInput.SetGameBarView(gameBarView);
			gameBarView.SetGameBarInput(gameBarInput);
			this.iM.AddInput(gameBarInput);
			this.vM.AddView(gameBarView);
			GameObject consoleGuiObject = GameObject.Find("Canvas/Layout/Center/Right/Console");
			ConsoleViewNew consoleView = consoleGuiObject.GetComponent<ConsoleViewNew>();
			ConsoleInputNew consoleInput = consoleGuiObject.GetComponent<ConsoleInputNew>();
			consoleInput.SetConsoleView(consoleView);
			consoleView.SetConsoleInput(consoleInput);
			this.iM.AddInput(consoleInput);
			this.vM.AddView(consoleView);
			GameObject fileExplorerGuiObject = GameObject.Find("/Canvas/Layout/Center/Center/Spacer/File Inspector");
			FileExplorerView fileExplorerView = fileExplorerGuiObject.GetComponent<FileExplorerView>();
			FileExplorerInput fileExplorerInput = fileExplorerGuiObject.GetComponent<FileExplorerInput>();
			fileExplorerView.SetFileExplorerInput(fileExplorerInput);
			fileExplorerInput.SetFileExplorerView(fileExplorerView);
			this.iM.AddInput(fileExplorerInput);
			this.vM.AddView(fileExplorerView);
			this.vM.fileExplorer = fileExplorerGuiObject;
			GameObject createMatchGuiObject = GameObject.Find("/Canvas/Layout/Center/Center/Spacer/Create Match");
			CreateMatchView createMatchView = createMatchGuiObject.GetComponent<CreateMatchView>();
			CreateMatchInput createMatchInput = createMatchGuiObject.GetComponent<CreateMatchInput>();
			createMatchView.SetCreateMatchInput(createMatchInput);
			createMatchInput.SetCreateMatchView(createMatchView);
			this.iM.AddInput(createMatchInput);
			this.vM.AddView(createMatchView);
			this.vM.createMatch = createMatchGuiObject;
			GameObject webServiceGuiObject = GameObject.Find("/Canvas/Layout/Center/Center/Spacer/Web Service");
			WebServiceView webServiceView = webServiceGuiObject.GetComponent<WebServiceView>();
			WebServiceInput webServiceInput = webServiceGuiObject.GetComponent<WebServiceInput>();
			webServiceView.SetWebServiceInput(webServiceInput, this.ww2t.webService);
			webServiceInput.SetWebServiceView(webServiceView, this.ww2t.webService);
			this.iM.AddInput(webServiceInput);
			this.vM.AddView(webServiceView);
			this.vM.webService = webServiceGuiObject;
			GameObject inspectorCountersGuiObject = GameObject.Find("Canvas/Layout/Center/Left/Counter Inspector");
			InspectorCountersView inspectorCountersView = inspectorCountersGuiObject.GetComponent<InspectorCountersView>();
			InspectorCountersInput inspectorCountersInput = inspectorCountersGuiObject.GetComponent<InspectorCountersInput>();
			inspectorCountersInput.SetInspectorView(inspectorCountersView);
			inspectorCountersView.SetInspectorInput(inspectorCountersInput);
			this.iM.AddInput(inspectorCountersInput);
			this.vM.AddView(inspectorCountersView);
			GameObject inspectorHexGuiObject = GameObject.Find("Canvas/Layout/Center/Right/Hex Inspector");
			InspectorHexView inspectorHexView = inspectorHexGuiObject.GetComponent<InspectorHexView>();
			InspectorHexInput inspectorHexInput = inspectorHexGuiObject.GetComponent<InspectorHexInput>();
			inspectorHexInput.SetInspectorView(inspectorHexView);
			inspectorHexView.SetInspectorInput(inspectorHexInput);
			this.iM.AddInput(inspectorHexInput);
			this.vM.AddView(inspectorHexView);
			GameObject closeCombatAttackGuiObject = GameObject.Find("Canvas/Layout/Center/Center/Spacer/Close Combat Inspector");
			CloseCombatAttackView closeCombatAttackView = closeCombatAttackGuiObject.GetComponent<CloseCombatAttackView>();
			CloseCombatAttackInput closeCombatAttackInput = closeCombatAttackGuiObject.GetComponent<CloseCombatAttackInput>();
			closeCombatAttackInput.SetView(closeCombatAttackView);
			closeCombatAttackView.SetInput(closeCombatAttackInput);
			this.iM.AddInput(closeCombatAttackInput);
			this.vM.AddView(closeCombatAttackView);
			this.vM.closeCombatInspector = closeCombatAttackGuiObject;
			GameObject eventPanelGuiObject = GameObject.Find("Canvas/Layout/Center/Center/Event Panel");
			EventPanelView eventPanelView = eventPanelGuiObject.GetComponent<EventPanelView>();
			EventPanelInput eventPanelInput = eventPanelGuiObject.GetComponent<EventPanelInput>();
			eventPanelInput.SetEventPanelView(eventPanelView);
			eventPanelView.SetEventPanelInput(eventPanelInput);
			this.iM.AddInput(eventPanelInput);
			this.vM.AddView(eventPanelView);
			this.vM.eventPanel = eventPanelGuiObject;
			// The event panel and the map toolbar start hidden.
			this.vM.eventPanel.SetActive(false);
			GameObject mapToolBarGuiObject = GameObject.Find("Canvas/Layout/Center/Center/Panel MapToolBar");
			MapToolBarView mapToolBarView = mapToolBarGuiObject.GetComponent<MapToolBarView>();
			MapToolBarInput mapToolBarInput = mapToolBarGuiObject.GetComponent<MapToolBarInput>();		
			mapToolBarInput.SetMapToolBarView(mapToolBarView);
			mapToolBarView.SetMapToolBarInput(mapToolBarInput);
			this.iM.AddInput(mapToolBarInput);
			this.vM.AddView(mapToolBarView);
			this.vM.mapToolBar = mapToolBarGuiObject;
			this.vM.mapToolBar.SetActive(false);
			// The Image on the layout root is what ShowBackgroundImage and HideBackgroundImage
			// toggle.
			clearBackgroundImage = GameObject.Find("/Canvas/Layout").GetComponent<Image>();
			Application.targetFrameRate = 60;
			AudioSource[] a = this.GetComponents<AudioSource>();
			// The first AudioSource on this object is the one PlaySound uses.
			this.sounds = a[0];
			if(this.isMusicOn){
			}
			this.isInitialized = true;
		}
		this.gameInput.enabled = true;
		// A mode already stored in GameState wins over m; m is used only while the state still
		// says None.
		if(this.state.gameMode != GameMode.None){
			this.SetGameMode(this.state.gameMode);
		}
		else{
			this.SetGameMode(m);
		}
	}
	/// <summary>
	/// In the editor the values come straight from the configAsset text; in a build only the keys
	/// of ww2t_config.txt in the data folder are used, each becoming a directory under fileassets
	/// that is created at once.
	/// </summary>
	private void ReadConfigFile () {
		if(Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor){
			char[] delimiters = new char[] {'\n'};
			// Each non-comment line must have the form key=value; spaces around both parts are
			// trimmed.
			foreach(string line in this.configAsset.text.Split(delimiters)){
				if(line != string.Empty && !line.StartsWith(Game.CONFIG_COMMENT)){
					string[] entry = this.ParseConfigLine(line.Trim());
					string val = entry[1].Trim();
					// Dictionary.Add throws on a repeated key, so each key may appear once.
					CONFIG.Add(entry[0].Trim(), val);
				}
			}
		}
		else{
			try{
				using(StreamReader sr = new StreamReader(Path.Combine(Application.dataPath, "ww2t_config.txt"))){
					string line;
					while((line = sr.ReadLine()) != null) {
						if(line != string.Empty && !line.StartsWith(Game.CONFIG_COMMENT)){
							string[] entry = this.ParseConfigLine(line.Trim());
							// For key scenarios the value becomes dataPath/fileassets/scenarios
							// with a trailing separator, whatever followed the equals sign.
							string val = Path.Combine(Path.Combine(Application.dataPath, "fileassets"), entry[0].Trim()) + Path.DirectorySeparatorChar;
							CONFIG.Add(entry[0].Trim(), val);
							Game.GrantDirectoryAccess(val);
						}
					}
				}
			}
			catch (FileNotFoundException e){
				DefNull(e);
				Debug.Log("Couldn't find config file");
			}
		}
	}
	/// <summary>
	/// Split breaks at every '=', so entry[0] is the key and entry[1] the text up to any next '='.
	/// </summary>
	private string[] ParseConfigLine(string line){
		char[] delimiters = new char[] {'='};
		string[] entry = line.Split(delimiters);
		return entry;
	}
	/// <summary>
	/// Only MainMenu triggers a display here; other modes are just stored.
	/// </summary>
	public void SetGameMode(GameMode mode){
		this.state.gameMode = mode;
		if(mode == GameMode.MainMenu){
			this.vM.Display("EnableMainMenu", null);
		}
	}
	/// <summary>
	/// Each call instantiates a new map view from the prefab; DestroyMapView removes its whole
	/// GameObject.
	/// </summary>
	public MapView CreateMapView(){
		MapView mapView2D = Instantiate(this.mapViewPrefab).GetComponent<MapView>();
		return mapView2D;
	}
	public void DestroyMapView(MapView mapView2D){
		Destroy(mapView2D.gameObject);
	}
	public MapInput CreateMapInput(){
		MapInput mapInput2D = Instantiate(this.mapInputPrefab).GetComponent<MapInput>();
		return mapInput2D;
	}
	public GameObject CreateScenarioDescriptionDialog(){
		GameObject scenarioDescriptionDialog = Instantiate(scenarioDescriptionDialogPrefab);
		return scenarioDescriptionDialog;
	}
	public GameObject CreateDialog(){
		GameObject dialog = Instantiate(this.dialogPrefab);
		return dialog;
	}
	public GameObject CreateButton(){
		GameObject button = Instantiate(this.buttonPrefab);
		return button;
	}
	public void DestroyScenarioDescriptionDialog(ScenarioDescriptionDialogView view){
		Destroy(view.gameObject);
	}
	public void ShowBackgroundImage () {
		this.clearBackgroundImage.enabled = true;
	}
	public void HideBackgroundImage () {
		this.clearBackgroundImage.enabled = false;
	}
	public static string UTF8ByteArrayToString(byte[] characters) {
		UTF8Encoding encoding = new UTF8Encoding();
		string constructedString = encoding.GetString(characters);
		return constructedString;
	}  
	public static byte[] StringToUTF8ByteArray(string pXmlString) {
	    UTF8Encoding encoding = new UTF8Encoding();
	    byte[] byteArray = encoding.GetBytes(pXmlString);
	    return byteArray;
	} 
	/// <summary>
	/// Writes indented UTF-8 XML into a memory stream and decodes the bytes back to a string;
	/// ToArray returns the whole buffer regardless of the stream position.
	/// </summary>
	public static string SerializeObject(object pObject, XmlSerializer xs) {
		string XmlizedString = null;
		MemoryStream memoryStream = new MemoryStream();
		XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
		xmlTextWriter.Formatting = Formatting.Indented;
		xs.Serialize(xmlTextWriter, pObject);
		memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
		XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());
		return XmlizedString;
	}
	/// <summary>
	/// Same writing steps as SerializeObject but returns the raw UTF-8 bytes.
	/// </summary>
	public static byte[] SerializeObjectGetBytes(object pObject, XmlSerializer xs){
		MemoryStream memoryStream = new MemoryStream();
		XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, System.Text.Encoding.UTF8);
		xmlTextWriter.Formatting = System.Xml.Formatting.Indented;
		xs.Serialize(xmlTextWriter, pObject);
		memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
		return memoryStream.ToArray();
	}
	/// <summary>
	/// Only decodes already serialized UTF-8 bytes into a string.
	/// </summary>
	public static string SerializeObject(byte[] utf8ByteArray){
		string XmlizedString = null;
		XmlizedString = UTF8ByteArrayToString(utf8ByteArray);
		return XmlizedString;
	}
	/// <summary>
	/// Encodes the string back to UTF-8 and lets the given serializer read it; the caller casts the
	/// returned object.
	/// </summary>
	public static object DeserializeObject(string pXmlizedString, XmlSerializer xs) {
		MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(pXmlizedString));
		return xs.Deserialize(memoryStream);
	}
	public static object DeserializeObject(byte[] utf8ByteArray, XmlSerializer xs) {
	    MemoryStream memoryStream = new MemoryStream(utf8ByteArray);
	    return xs.Deserialize(memoryStream);
  	}
	private void OnDestroy(){
		ww2t.CleanUpLogOnDestroy();		
	}
	public static int GetRandomSeed(){
		// Range with integer arguments excludes the upper bound, so seeds run from 1 to
		// 99,999,999.
		int ret = UnityEngine.Random.Range(1, 100000000);// 100 *1000 *1000;
		Debug.Log("randomSeed " + ret);
		return ret;
	}
	/// <summary>
	/// Each byte becomes two lower-case hex digits, so the 16-byte MD5 digest gives a 32-character
	/// string.
	/// </summary>
	public static string GetMD5(byte[] input){
		MD5 md5Hash = MD5.Create();
		byte[] data = md5Hash.ComputeHash(input);
		StringBuilder sBuilder = new StringBuilder();
		for (int i = 0; i < data.Length; i++){
		    sBuilder.Append(data[i].ToString("x2"));
		}
		return sBuilder.ToString();
	}
	/// <summary>
	/// Resizes a rendered object to fill a UI rectangle: the new scale is the old scale times the
	/// ratio of target size to the renderer's current world bounds, times scale. Example: target 4
	/// wide, bounds 2 wide, localScale.x 1 and scale 0.5 give 1 × 2 × 0.5 = 1.
	/// </summary>
	public static void ScaleTransformToRectTransform(Transform t, RectTransform rT, float scale){
		Vector3[] corners = new Vector3[4];
		rT.GetWorldCorners(corners);
		// GetWorldCorners gives the corners clockwise from bottom-left, so corner 2 minus corner 0
		// is the width and height.
		float xSize = corners[2].x - corners[0].x;
		float ySize = corners[2].y - corners[0].y;
		// Z scale is set to 1; the object needs a Renderer with non-zero bounds for the ratios.
		t.localScale = new Vector3(
			t.localScale.x * ( xSize / t.GetComponent<Renderer>().bounds.size.x ) * scale,
			t.localScale.y * ( ySize / t.GetComponent<Renderer>().bounds.size.y ) * scale,
			1.0f
		);
	}
	/// <summary>
	/// Same ratio as ScaleTransformToRectTransform but with a size already in world units, such as
	/// one from GetRTWorldSize.
	/// </summary>
	public static void ScaleTransformToWorldSize(Transform t, Vector2 worldSize, float scale){
		t.localScale = new Vector3(
			t.localScale.x * ( worldSize.x / t.GetComponent<Renderer>().bounds.size.x ) * scale,
			t.localScale.y * ( worldSize.y / t.GetComponent<Renderer>().bounds.size.y ) * scale,
			1.0f
		);
	}
	public static Vector2 GetRTWorldSize(RectTransform rT){
		Vector3[] corners = new Vector3[4];
		rT.GetWorldCorners(corners);
		float xSize = corners[2].x - corners[0].x;
		float ySize = corners[2].y - corners[0].y;
		return new Vector2(xSize, ySize);
	}
	public static void DefNull(object o){
		o = null;
	}
	/// <summary>
	/// Turning sound off also turns music off; turning it on restores sound only. Both flags are
	/// saved to PlayerPrefs as 1 or 0.
	/// </summary>
	public void SwitchSound(){
		if(this.isSoundOn){
			this.isSoundOn = false;
			PlayerPrefs.SetInt("isSoundOn", 0);
			this.isMusicOn = false;
			PlayerPrefs.SetInt("isMusicOn", 0);
			return;
		}
		else{
			this.isSoundOn = true;
			PlayerPrefs.SetInt("isSoundOn", 1);
		}
	}
	/// <summary>
	/// id indexes audioClips, SOUND_BELL being 0; nothing plays while sound is off.
	/// </summary>
	public void PlaySound(int id){
		if(this.isSoundOn){
			sounds.PlayOneShot(this.audioClips[id]);
		}
	}
	
}

/// <summary>
/// Kept across scene loads with the Game object; Awake counts starts in PlayerPrefs and maps the
/// system language to a code that defaults to 0.
/// </summary>
public class GameState : MonoBehaviour {
	public int startupCounter;
	public GameMode gameMode = GameMode.None;
	public int lang;
	public Game game;
	private bool isInitialized;
	void Awake () {
		DontDestroyOnLoad(gameObject);
		if (!isInitialized){
			// Reads the stored count, defaulting to 0, adds one and saves it, so the first launch
			// records 1.
			this.startupCounter = PlayerPrefs.GetInt("startupCounter", 0);
			this.startupCounter = this.startupCounter + 1;
			PlayerPrefs.SetInt("startupCounter", this.startupCounter);
			switch(Application.systemLanguage) {
				case SystemLanguage.Catalan: this.lang = 6; break;
				case SystemLanguage.French: this.lang = 5; break;
				case SystemLanguage.Italian: this.lang = 4; break;
				case SystemLanguage.Japanese: this.lang = 8; break;
				case SystemLanguage.Korean: this.lang = 9; break;
				case SystemLanguage.Portuguese: this.lang = 3; break;
				case SystemLanguage.Russian: this.lang = 7; break;
				case SystemLanguage.Spanish: this.lang = 6; break;
				case SystemLanguage.German: this.lang = 1; break;
				case SystemLanguage.Chinese: this.lang = 2; break;
				default: this.lang = 0; break;
			}
		}
		this.isInitialized = true;
	}
	/// <summary>
	/// Called from Game.Initialize; sets sound on and music off each time, without reading the
	/// PlayerPrefs values SwitchSound saved.
	/// </summary>
	public void Initialize(Game g){
		this.game = g;
		this.game.isSoundOn = true;
		this.game.isMusicOn = false;
	}
}
