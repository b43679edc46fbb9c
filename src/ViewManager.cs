/*
 * Routes calls from the model to registered view objects by method name, and manages the shared
 * canvas pieces: the map view, dialogs, the file explorer, the scenario description dialog and the
 * counter report popup. AddView reflects over a view's public methods and files a ViewDispatcher
 * for each one under its name. Display then looks up a name and invokes every dispatcher filed
 * there with the given arguments. Dialogs and the file explorer share modeBeforeDialog: opening
 * one saves the game mode and switches to Dialog, and closing restores that mode once.
 * ShowCounterReport relies on mapCamera, which CreateMapView sets.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Reflection;


public class ViewManager
{
    public delegate void DialogCallbackDelegate(int id);

    public Game game;
    public GameObject closeCombatInspector;
    public GameObject fileExplorer;
    public GameObject createMatch;
    public GameObject webService;
    public GameObject mapToolBar;
    public GameObject eventPanel;
    public GameObject counterReport;
    private GameObject dialog;

    public SpriteManager spriteManager;

    public AspectRatioFitter aspectRatioFitter;
    private List<View> views = new List<View>();
    /// <summary>
    /// Maps method names to dispatchers across all registered views. Keys are names only, so
    /// overloads and same-named methods of different views share one list.
    /// </summary>
    private Dictionary<string, List<ViewDispatcher>> methods = new Dictionary<string, List<ViewDispatcher>>();
    public Camera mapCamera;
    public Camera uiCamera;

    /// <summary>
    /// Game mode saved when a dialog or the file explorer opens; Undetermined means nothing is
    /// saved.
    /// </summary>
    WW2TMode modeBeforeDialog;
    MapView mapView2D;
    ScenarioDescriptionDialogView scenarioDescriptionDialogView;
    private Canvas canvas;
    private RectTransform canvasRect;
    private Transform counterReportContent;
    private Button counterReportCloseButton;
    
    public ViewManager(Game g)
    {
        game = g;

        uiCamera = GameObject.Find("/UICamera").GetComponent<Camera>();

        spriteManager = new SpriteManager(game);


        aspectRatioFitter = GameObject.Find("Canvas/Layout").GetComponent<AspectRatioFitter>();
        // The aspect ratio is taken from the screen size once, at construction; for example,
        // 1920x1080 gives about 1.78.
        aspectRatioFitter.aspectRatio = (float)Screen.width / (float)Screen.height;

        counterReport = GameObject.Find("Canvas/Counter Report");
        counterReportCloseButton = GameObject.Find("Canvas/Counter Report/Headline/Counter Report Dismiss").GetComponent<Button>();
        counterReportContent = GameObject.Find("Canvas/Counter Report/Counter Report Divider/Scroll Rect Counter Report/Scroll Rect Counter Report Content").transform;
        counterReportCloseButton.onClick.AddListener(() => { OnCounterReportDismissedButtonClicked(); });
        // The close button's listener is wired before the panel is hidden, and the panel stays
        // hidden until ShowCounterReport.
        counterReport.SetActive(false);

        canvas = GameObject.Find("Canvas").GetComponent<Canvas>();
        canvasRect = canvas.GetComponent<RectTransform>();
        modeBeforeDialog = WW2TMode.Undetermined;
    }

    public void AddView(View v)
    {
        // The view is initialized with this manager before its methods become reachable through
        // Display.
        v.Initialize(this);
        views.Add(v);
        // GetMethods returns public instance and static methods, inherited ones included, so every
        // public method name of the view becomes a dispatch key.
        MethodInfo[] mis = v.GetType().GetMethods();
        foreach (MethodInfo mi in mis)
        {
            List<ViewDispatcher> list;
            if (methods.ContainsKey(mi.Name))
            {
                list = methods[mi.Name];
            }
            else
            {
                list = new List<ViewDispatcher>();
                methods.Add(mi.Name, list);
            }
            list.Add(new ViewDispatcher(v, mi));
        }
    }

    public void RemoveView(View v)
    {
        views.Remove(v);
        MethodInfo[] mis = v.GetType().GetMethods();
        foreach (MethodInfo mi in mis)
        {
            if (methods.ContainsKey(mi.Name))
            {
                List<ViewDispatcher> list = methods[mi.Name];
                // Dispatchers of other views are kept. The name stays as a key even if its list
                // becomes empty, so Display then calls nothing instead of logging.
                List<ViewDispatcher> filteredList = new List<ViewDispatcher>();
                foreach (ViewDispatcher vd in list)
                {
                    if (vd.GetViewInterface() != v)
                    {
                        filteredList.Add(vd);
                    }
                }
                methods[mi.Name] = filteredList;
            }
        }
    }

    // Relay to views
    public void Log(string output)
    {
        foreach (View v in views)
        {
            v.Log(output);
        }
    }

    // Relay to views
    public void Log(string output, int logType)
    {
        foreach (View v in views)
        {
            v.Log(output, logType);
        }
    }

    // The model uses this function to display UI information in the view
    public void Display(string method, params object[] paras)
    {
        try
        {
            // Only this lookup raises KeyNotFoundException here; exceptions thrown inside a view
            // method reach the caller wrapped by Invoke in TargetInvocationException.
            List<ViewDispatcher> dispatchers = methods[method];
            foreach (ViewDispatcher d in dispatchers)
            {
                d.Call(paras);
            }
        }
        catch (KeyNotFoundException e)
        {
            Debug.Log("View method " + method + " not defined by any view " + e);
        }
    }

    public MapView CreateMapView()
    {
        mapView2D = game.CreateMapView();
        // The map view is registered before Display so it can receive ShowMapToolBar. Passing null
        // leaves paras null, which Invoke accepts for a parameterless method.
        AddView(mapView2D);
        mapCamera = mapView2D.mapCamera;
        mapToolBar.SetActive(true);
        eventPanel.SetActive(true);

        Display("ShowMapToolBar", null);

        return mapView2D;
    }

    public void DestroyMapView()
    {
        if (mapView2D != null)
        {
            RemoveView(mapView2D);
            game.DestroyMapView(mapView2D);
        }

        mapToolBar.SetActive(false);
        eventPanel.SetActive(false);

        counterReport.SetActive(false);
    }

    // Provide as many buttons as buttonLabels and a delegate callback for each button
    public void ShowDialog(string title, string dialogText, string[] buttonLabels, DialogCallbackDelegate[] delegates)
    {
        // The mode is saved only when not already in Dialog, so a second dialog opened over the
        // first keeps the original mode for restoring.
        if (game.ww2t.ww2tmode != WW2TMode.Dialog)
        {
            modeBeforeDialog = game.ww2t.ww2tmode;
        }
        game.ww2t.ww2tmode = WW2TMode.Dialog;

        // dialog holds only the latest instance, and CancelDialog destroys that one.
        dialog = game.CreateDialog();

        Text dialogTitle = dialog.transform.Find("Panel/Dialog Headline/Text").GetComponent<Text>();
        Text dialogBody = dialog.transform.Find("Panel/Vert Divider/Text").GetComponent<Text>();

        dialogTitle.text = title;
        dialogBody.text = dialogText;

        dialog.transform.SetParent(canvasRect.transform, false);

        Transform horizDivider = dialog.transform.Find("Panel/Vert Divider/Horiz Divider").transform;
        int ix = 0;
        foreach (string conf in buttonLabels)
        {
            GameObject button = game.CreateButton();
            Button b = button.GetComponent<Button>();
            button.transform.SetParent(horizDivider, false);
            button.GetComponentInChildren<Text>().text = conf;

            // j is copied on each iteration because the lambda would otherwise capture ix, which
            // ends at the label count. With two labels, button 1 calls delegates[1](1), so
            // delegates needs at least as many entries as buttonLabels.
            int j = ix;
            b.onClick.AddListener(() => { delegates[j](j); });
            ix++;
        }

        canvas.sortingLayerName = "DialogUI";
    }

    /// <summary>
    /// Matches DialogCallbackDelegate, so it can be handed to ShowDialog as a button callback.
    /// </summary>
    public void CancelDialog(int id)
    {
        GameObject.Destroy(dialog);

        SetWW2TMode();

        canvas.sortingLayerID = Game.SORTING_LAYER_UI;
    }

    public void ShowFileExplorer()
    {
        // Unlike ShowDialog, the current mode is saved unconditionally.
        modeBeforeDialog = game.ww2t.ww2tmode;
        game.ww2t.ww2tmode = WW2TMode.Dialog;
        fileExplorer.SetActive(true);
    }

    public void HideFileExplorer()
    {
        SetWW2TMode();
        fileExplorer.SetActive(false);
    }

    private void SetWW2TMode()
    {
        // Resetting to Undetermined makes a second restore a no-op, so a later close does not
        // overwrite a mode changed in between.
        if (modeBeforeDialog != WW2TMode.Undetermined)
        {
            game.ww2t.ww2tmode = modeBeforeDialog;
            modeBeforeDialog = WW2TMode.Undetermined;
        }
    }

    public void CreateScenarioDescriptionDialog()
    {
        // The dialog is only built in Scenario or ScenarioEditor mode; otherwise nothing happens.
        if (game.ww2t.ww2tmode == WW2TMode.Scenario || game.ww2t.ww2tmode == WW2TMode.ScenarioEditor)
        {
            GameObject scenarioDescriptionDialog = game.CreateScenarioDescriptionDialog();

            scenarioDescriptionDialogView = scenarioDescriptionDialog.GetComponent<ScenarioDescriptionDialogView>();

            ScenarioDescriptionDialogInput input = scenarioDescriptionDialog.GetComponent<ScenarioDescriptionDialogInput>();

            // View and input are linked both ways, then registered with the view and input
            // managers. This lets the Display call below reach the new view's
            // EnableScenarioDescriptionDialogView with the scenario description and victory
            // conditions.
            scenarioDescriptionDialogView.SetInput(input);

            input.SetView(scenarioDescriptionDialogView);

            AddView(scenarioDescriptionDialogView);

            game.iM.AddInput(input);

            Display("EnableScenarioDescriptionDialogView", new object[] { game.ww2t.scenario.description, game.ww2t.scenario.descriptionVictoryConditions });
        }
    }

    public void DestroyScenarioDescriptionDialog()
    {
        if (scenarioDescriptionDialogView != null)
        {
            RemoveView(scenarioDescriptionDialogView);
            game.DestroyScenarioDescriptionDialog(scenarioDescriptionDialogView);
            // Clearing the field makes a repeated destroy a no-op.
            scenarioDescriptionDialogView = null;
        }
    }

    public void ShowCounterReport(Vector3 worldPos, List<string> lines)
    {
        // An already open report is cleared first so that old lines are not mixed with the new
        // ones.
        if (counterReport.GetActive())
        {
            OnCounterReportDismissedButtonClicked();
        }

        counterReport.SetActive(true);
        
        // Viewport coordinates run 0..1 from the bottom left. x is scaled to the canvas width and
        // y is turned into a downward offset from the top. For example, viewport (0.5, 0.75) on an
        // 800x600 canvas gives (400, -150).
        Vector2 viewportCoord1 = (Vector2)mapCamera.WorldToViewportPoint(worldPos); 
        viewportCoord1.x *= canvasRect.sizeDelta.x;
        viewportCoord1.y = -((1.0f - viewportCoord1.y) * canvasRect.sizeDelta.y);

        counterReport.GetComponent<RectTransform>().anchoredPosition = viewportCoord1;

        foreach (string line in lines)
        {
            // Each line is a new instance of the game's report line prefab, parented under the
            // scroll content.
            Text reportEventLine = UnityEngine.Object.Instantiate<GameObject>(game.reportEventLinePrefab).GetComponent<Text>();
            reportEventLine.text = line;
            reportEventLine.GetComponent<RectTransform>().SetParent(counterReportContent, false);
        }
    }

    public void OnCounterReportDismissedButtonClicked()
    {
        // Destroy is deferred to the end of the frame, so childCount does not shrink during the
        // loop and every child is visited.
        for (int i = 0; i < counterReportContent.childCount; i++)
        {
            GameObject.Destroy(counterReportContent.GetChild(i).gameObject);
        }

        counterReport.SetActive(false);
    }
}
