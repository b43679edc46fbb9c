/*
 * Draws the game state on the map as Unity sprites: one sprite per counter, four hover cursors,
 * and marker sprites stored under string keys. IsInitialized has to run first, because it creates
 * the counter root, the cursors and the MapInput that the other methods use. Most counter calls
 * end in RefreshCounter, which creates, moves, hides or destroys the sprite for one counter id.
 * Marker keys are a kind prefix followed by ids, so RemoveMarkers can clear a whole group by
 * prefix. Per-actor selection markers also record their actor in markerActors, so SwitchPlayer can
 * show only the current GUI actor's markers.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapView : AbstractView
{
    public Camera mapCamera;
    /// <summary>
    /// Toggled by ShowHideCounters and kept equal to the active state of countersRoot.
    /// </summary>
    public bool areCountersVisible = true;

    private MapInput mapInput;
    private Transform countersRoot;
    /// <summary>
    /// Sprite per counter id. RefreshCounter creates an entry the first time it sees a counter, and
    /// destroys and removes it once the counter is removed.
    /// </summary>
    private Dictionary<int, GameObject> counters = new Dictionary<int, GameObject>();
    /// <summary>
    /// Marker sprites by key, such as "Target 12" or "Source Hex 12 " plus the actor. SetMarker
    /// reuses a key rather than making a second sprite.
    /// </summary>
    private Dictionary<string, GameObject> markers = new Dictionary<string, GameObject>();
    /// <summary>
    /// Holds only keys created through Select, each mapped to the actor that owns that marker.
    /// RemoveMarker keeps these keys a subset of markers.
    /// </summary>
    private Dictionary<string, string> markerActors = new Dictionary<string, string>();
    private GameObject hexCursor;
    private GameObject hexSideCursor;
    private GameObject hexVertexCursor;
    private GameObject counterCursor;
    private bool isWatchingOpponent;
    private bool areObjectivesVisible;
    /// <summary>
    /// Running suffix for line-of-sight marker keys, so each ShowLOS call makes a new marker
    /// instead of moving the previous one. ClearLineOfSights resets it.
    /// </summary>
    private int lineOfSights;

    /// <summary>
    /// Counters go under one "Counters" root so ShowHideCounters can hide all of them by toggling
    /// that root. The cursors start inactive because CreateSprite deactivates them. The MapInput is
    /// registered with the input manager and is then given the game input, the map and this view.
    /// </summary>
    public override void IsInitialized()
    {
        countersRoot = new GameObject("Counters").transform;
        countersRoot.SetParent(transform, false);
        hexCursor = CreateSprite("Hex Cursor", "Hex Cursor", transform);
        hexSideCursor = CreateSprite("Hex Side Cursor", "Hex Side Cursor", transform);
        hexVertexCursor = CreateSprite("Hex Vertex Cursor", "Hex Vertex Cursor", transform);
        counterCursor = CreateSprite("Counter Cursor", "Counter Cursor", transform);
        mapInput = vM.game.CreateMapInput();
        vM.game.iM.AddInput(mapInput);
        mapInput.SetGameInput(vM.game.gameInput);
        mapInput.SetMapAndView(vM.game.ww2t.map, this);
    }

    /// <summary>
    /// The MapInput created in IsInitialized is a separate GameObject, so it is destroyed here
    /// together with the view.
    /// </summary>
    private void OnDestroy()
    {
        Destroy(mapInput.gameObject);
    }

    /// <summary>
    /// Adds the delta to all three axes, z included.
    /// </summary>
    public void MoveCamera(Vector3 delta)
    {
        mapCamera.transform.position += delta;
    }

    /// <summary>
    /// Keeps the current z so the camera's depth does not change.
    /// </summary>
    public void MoveCameraTo(Vector2 position)
    {
        mapCamera.transform.position = new Vector3(position.x, position.y, mapCamera.transform.position.z);
    }

    /// <summary>
    /// Sets an absolute orthographic size, not a step; the mouse-wheel version below does the same.
    /// </summary>
    public void ZoomCameraKeyboard(float zoom)
    {
        mapCamera.orthographicSize = zoom;
    }

    public void ZoomCameraMouseWheel(float zoom)
    {
        mapCamera.orthographicSize = zoom;
    }

    public void SetHexCursorPosition(Hex hex)
    {
        ShowCursor(hexCursor, hex.worldPos);
    }

    public void HideHexCursorPosition()
    {
        hexCursor.SetActive(false);
    }

    public void ShowHexSideCursor(HexSide hexSide)
    {
        ShowCursor(hexSideCursor, GetWorldPos(hexSide));
    }

    public void HideHexSideCursor()
    {
        hexSideCursor.SetActive(false);
    }

    public void ShowHexVertexCursor(HexVertex hexVertex)
    {
        ShowCursor(hexVertexCursor, hexVertex.worldPos);
    }

    public void HideHexVertexCursor()
    {
        hexVertexCursor.SetActive(false);
    }

    public void ShowCounterCursor(Counter counter)
    {
        ShowCursor(counterCursor, GetWorldPos(counter));
    }

    public void HideCounterCursor()
    {
        counterCursor.SetActive(false);
    }

    /// <summary>
    /// Gathers the not yet reported events of every player counter in the same hex as the given
    /// counter, each prefixed "#" plus the counter id. For example, lastReportedEventID 2 with 4
    /// events gives lines for indices 2 and 3. RefreshLastReportedEventID is called on each counter
    /// after its lines are collected.
    /// </summary>
    public void ShowMapViewStackReport(int counterID)
    {
        Counter counter = vM.game.ww2t.GetCounterByID(counterID);
        List<string> lines = new List<string>();
        foreach (PlayerCounter playerCounter in counter.hex.GetPlayerCounters())
        {
            for (int i = playerCounter.lastReportedEventID; i < playerCounter.reportedEvents.Count; i++)
            {
                lines.Add("#" + playerCounter.id + " " + playerCounter.reportedEvents[i]);
            }
            playerCounter.RefreshLastReportedEventID();
        }
        vM.ShowCounterReport(GetWorldPos(counter), lines);
    }

    /// <summary>
    /// Toggles following the opponent. While it is on, RefreshCounter moves the camera to each
    /// opponent counter it refreshes that is shown.
    /// </summary>
    public void WatchOpponent(string item)
    {
        isWatchingOpponent = !isWatchingOpponent;
    }

    public void WatchOpponentOff(string item)
    {
        isWatchingOpponent = false;
    }

    public void ShowHideCounters(string item)
    {
        areCountersVisible = !areCountersVisible;
        countersRoot.gameObject.SetActive(areCountersVisible);
    }

    /// <summary>
    /// Existing objective markers are always removed first, so toggling off clears them and
    /// toggling on does not duplicate them. Markers appear only when the scenario exists and its
    /// victory condition is a VictoryConditionControlLocations.
    /// </summary>
    public void ShowHideVictoryConditions(string item)
    {
        areObjectivesVisible = !areObjectivesVisible;
        RemoveMarkers("Objective ");
        VictoryConditionControlLocations victoryCondition = vM.game.ww2t.scenario == null ? null : vM.game.ww2t.scenario.victoryCondition as VictoryConditionControlLocations;
        if (areObjectivesVisible && victoryCondition != null)
        {
            foreach (int id in victoryCondition.locationIDs)
            {
                SetMarker("Objective " + id, vM.game.ww2t.map.GetLocationByID(id).hex.worldPos);
            }
        }
    }

    /// <summary>
    /// Only markers made through Select are listed in markerActors, so markers set directly by
    /// SetMarker keep their current state.
    /// </summary>
    public void SwitchPlayer()
    {
        foreach (KeyValuePair<string, string> pair in markerActors)
        {
            markers[pair.Key].SetActive(pair.Value == vM.game.ww2t.guiActor);
        }
    }

    public void ShowCounter(Counter counter)
    {
        RefreshCounter(counter);
    }

    /// <summary>
    /// Deactivates the sprite but keeps it. A later RefreshCounter sets it active again according
    /// to IsShown.
    /// </summary>
    public void HideCounter(Counter counter)
    {
        if (counters.ContainsKey(counter.id))
        {
            counters[counter.id].SetActive(false);
        }
    }

    /// <summary>
    /// A removed counter has its sprite destroyed and dropped. Otherwise the sprite is created if
    /// missing, then positioned, sorted and shown or hidden through IsShown. Player counters also
    /// update their "Selected" and "Report" children, which reads scenario.defender, so a scenario
    /// must be loaded for them.
    /// </summary>
    public void RefreshCounter(Counter counter)
    {
        if (counter.isRemoved)
        {
            if (counters.ContainsKey(counter.id))
            {
                Destroy(counters[counter.id]);
                counters.Remove(counter.id);
            }
            return;
        }
        if (!counters.ContainsKey(counter.id))
        {
            counters.Add(counter.id, CreateCounter(counter));
        }
        GameObject counterObject = counters[counter.id];
        counterObject.transform.position = GetWorldPos(counter);
        counterObject.GetComponent<SpriteRenderer>().sortingOrder = counter.GetSorting();
        counterObject.SetActive(IsShown(counter));
        if (counter.Is(typeof(PlayerCounter)))
        {
            PlayerCounter playerCounter = (PlayerCounter)counter;
            bool isDefender = vM.game.ww2t.guiActor == vM.game.ww2t.scenario.defender;
            // The "Selected" child shows the defender's selection flag when the GUI actor is the
            // defender, and the attacker's flag otherwise. The child names come from
            // CreateCounter.
            counterObject.transform.Find("Selected").gameObject.SetActive(isDefender ? playerCounter.isSelectedByDefender : playerCounter.isSelectedByAttacker);
            counterObject.transform.Find("Report").gameObject.SetActive(playerCounter.HasUnreportedEvents());
            // Only opponent counters that IsShown allows move the camera, so following never goes
            // to a unit the GUI actor cannot see.
            if (isWatchingOpponent && playerCounter.owner != vM.game.ww2t.guiActor && IsShown(counter))
            {
                MoveCameraTo(GetWorldPos(counter));
            }
        }
    }

    /// <summary>
    /// The selection flag is read from the counter in RefreshCounter, so a redraw is enough here.
    /// </summary>
    public void SelectCounter(PlayerCounter counter, string actor)
    {
        RefreshCounter(counter);
    }

    public void DeselectCounter(PlayerCounter counter, string actor)
    {
        RefreshCounter(counter);
    }

    public void RefreshHex(Hex hex)
    {
        foreach (Counter counter in hex.GetCounters())
        {
            RefreshCounter(counter);
        }
    }

    public void RefreshHexRoutTarget(Hex hex)
    {
        RefreshTarget(hex);
    }

    /// <summary>
    /// Target marker key is "Target " plus the hex id. The rout-target refresh above uses the same
    /// key.
    /// </summary>
    public void RefreshTarget(Hex hex)
    {
        if (hex.isTarget)
        {
            SetMarker("Target " + hex.id, hex.worldPos);
        }
        else
        {
            RemoveMarker("Target " + hex.id);
        }
    }

    /// <summary>
    /// Select appends the actor to the key, so each actor gets its own marker for the same hex.
    /// Deselect has to rebuild that full key.
    /// </summary>
    public void SelectSourceHex(Hex hex, string actor)
    {
        Select("Source Hex " + hex.id, actor, hex.worldPos);
    }

    public void DeselectSourceHex(Hex hex, string actor)
    {
        RemoveMarker("Source Hex " + hex.id + " " + actor);
    }

    public void RefreshHexLocation(Location location)
    {
        RefreshHex(location.hex);
    }

    /// <summary>
    /// Removes every actor's marker for this location. The trailing space keeps location 1 from
    /// matching "Location 12 ...".
    /// </summary>
    public void RemoveLocation(Location location)
    {
        RemoveMarkers("Location " + location.id + " ");
    }

    public void SelectLocation(Location location, string actor)
    {
        Select("Location " + location.id, actor, location.hex.worldPos);
    }

    public void DeselectLocation(Location location, string actor)
    {
        RemoveMarker("Location " + location.id + " " + actor);
    }

    /// <summary>
    /// Key holds the hex id and the side direction, so each side of a hex has its own marker.
    /// </summary>
    public void SelectHexSide(HexSide hexSide, string actor)
    {
        Select("Hex Side " + hexSide.hex.id + " " + hexSide.direction, actor, GetWorldPos(hexSide));
    }

    public void DeselectHexSide(HexSide hexSide, string actor)
    {
        RemoveMarker("Hex Side " + hexSide.hex.id + " " + hexSide.direction + " " + actor);
    }

    public void SelectHexVertex(HexVertex hexVertex, string actor)
    {
        Select("Hex Vertex " + hexVertex.hex.id + " " + hexVertex.direction, actor, hexVertex.worldPos);
    }

    public void DeselectHexVertex(HexVertex hexVertex, string actor)
    {
        RemoveMarker("Hex Vertex " + hexVertex.hex.id + " " + hexVertex.direction + " " + actor);
    }

    /// <summary>
    /// One marker per hex of the area, keyed by area id and hex id plus the actor.
    /// </summary>
    public void SelectSetupArea(SetupArea setupArea, string actor)
    {
        foreach (Hex hex in setupArea.hexes)
        {
            Select("Setup Area " + setupArea.id + " " + hex.id, actor, hex.worldPos);
        }
    }

    public void DeselectSetupArea(SetupArea setupArea, string actor)
    {
        foreach (Hex hex in setupArea.hexes)
        {
            RemoveMarker("Setup Area " + setupArea.id + " " + hex.id + " " + actor);
        }
    }

    /// <summary>
    /// Keys carry no actor, so these markers are not switched by SwitchPlayer. Each key is "Covered
    /// Arc " plus the weapon id and the hex id.
    /// </summary>
    public void ShowCoveredArc(string actor, SWCoveredArc coveredArc)
    {
        foreach (Hex hex in coveredArc.hexes)
        {
            SetMarker("Covered Arc " + coveredArc.sw.id + " " + hex.id, hex.worldPos);
        }
    }

    /// <summary>
    /// Removes every marker of this weapon's arc by prefix, as HideTurnCoveredArc does.
    /// </summary>
    public void HideCoveredArc(string actor, SWCoveredArc coveredArc, bool isRemoved)
    {
        RemoveMarkers("Covered Arc " + coveredArc.sw.id + " ");
    }

    public void HideTurnCoveredArc(string actor, SWCoveredArc coveredArc)
    {
        RemoveMarkers("Covered Arc " + coveredArc.sw.id + " ");
    }

    /// <summary>
    /// Puts one marker at the midpoint, rotated to the from→to angle and stretched along x by the
    /// distance. For example, (0,0)→(3,4) gives a midpoint (1.5,2), about 53.13° and an x scale of
    /// 5. The marker is green when hasLOS is set and red otherwise.
    /// </summary>
    public void ShowLOS(LineOfSight los)
    {
        GameObject line = SetMarker("Line Of Sight " + lineOfSights++, Vector2.Lerp(los.fromWorldPos, los.toWorldPos, 0.5f));
        Vector2 delta = los.toWorldPos - los.fromWorldPos;
        line.transform.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(delta.y, delta.x) * 180f / Mathf.PI);
        line.transform.localScale = new Vector3(delta.magnitude, 1, 1);
        line.GetComponent<SpriteRenderer>().color = los.hasLOS ? Color.green : Color.red;
    }

    /// <summary>
    /// The suffix is reset only after all line markers are gone, so new keys cannot collide with
    /// live ones.
    /// </summary>
    public void ClearLineOfSights()
    {
        RemoveMarkers("Line Of Sight ");
        lineOfSights = 0;
    }

    /// <summary>
    /// Old markers are cleared first, so a shorter new path leaves no stale steps. The object's
    /// hash code in the key keeps each stack's path separate.
    /// </summary>
    public void ShowMovingStackPath(MovingStack movingStack)
    {
        ClearMovingStackPath(movingStack);
        List<Location> path = movingStack.GetPath();
        for (int i = 0; i < path.Count; i++)
        {
            SetMarker("Path " + movingStack.GetHashCode() + " " + i, path[i].hex.worldPos);
        }
    }

    public void ClearMovingStackPath(MovingStack movingStack)
    {
        RemoveMarkers("Path " + movingStack.GetHashCode() + " ");
    }

    /// <summary>
    /// Every call replaces all rout path markers. Keys are the dictionary key plus the step index.
    /// </summary>
    public void RefreshRoutPaths(Dictionary<int, List<Location>> paths)
    {
        RemoveMarkers("Rout Path ");
        foreach (KeyValuePair<int, List<Location>> pair in paths)
        {
            for (int i = 0; i < pair.Value.Count; i++)
            {
                SetMarker("Rout Path " + pair.Key + " " + i, pair.Value[i].hex.worldPos);
            }
        }
    }

    /// <summary>
    /// Returns an inactive sprite; callers activate it when they place it.
    /// </summary>
    private GameObject CreateSprite(string name, string spriteName, Transform parent)
    {
        GameObject sprite = Instantiate(vM.game.spritePrefab, parent);
        sprite.name = name;
        sprite.GetComponent<SpriteRenderer>().sprite = vM.spriteManager.GetSprite(spriteName);
        sprite.SetActive(false);
        return sprite;
    }

    /// <summary>
    /// Picks the prefab by type in order: Leader, SupportWeapon, otherwise MMC for player counters;
    /// SetupArea, SmokeGrenade, otherwise residual firepower for the rest. Player counters get the
    /// "Selected" and "Report" children that RefreshCounter looks up, and both raycast identifiers
    /// carry the counter id. The sprite is chosen by the runtime type name.
    /// </summary>
    private GameObject CreateCounter(Counter counter)
    {
        GameObject counterObject;
        if (counter.Is(typeof(PlayerCounter)))
        {
            GameObject prefab = counter.Is(typeof(Leader)) ? vM.game.leaderPrefab : counter.Is(typeof(SupportWeapon)) ? vM.game.supportWeaponPrefab : vM.game.mmcPrefab;
            counterObject = Instantiate(prefab, countersRoot);
            counterObject.GetComponent<CounterRaycastIdentifier>().counterID = counter.id;
            CreateSprite("Selected", "Selected", counterObject.transform);
            GameObject report = Instantiate(vM.game.counterFlagPrefab, counterObject.transform);
            report.name = "Report";
            report.transform.localPosition = new Vector3(21, 21, 0);
            report.GetComponent<CounterRaycastIdentifier>().counterID = counter.id;
        }
        else
        {
            GameObject prefab = counter.Is(typeof(SetupArea)) ? vM.game.setupAreaPrefab : counter.Is(typeof(SmokeGrenade)) ? vM.game.smokeGrenadePrefab : vM.game.residualFirepowerPrefab;
            counterObject = Instantiate(prefab, countersRoot);
        }
        counterObject.name = "Counter " + counter.id;
        counterObject.GetComponent<SpriteRenderer>().sprite = vM.spriteManager.GetSprite(counter.GetType().ToString());
        return counterObject;
    }

    /// <summary>
    /// Counters that are not units are always shown. A unit is shown when it is not hidden, or when
    /// the GUI actor is its owner.
    /// </summary>
    private bool IsShown(Counter counter)
    {
        return !counter.Is(typeof(Unit)) || !((Unit)counter).IsHidden() || ((Unit)counter).owner == vM.game.ww2t.guiActor;
    }

    private Vector2 GetWorldPos(Counter counter)
    {
        return counter.GetPositionInHex() * Map.SCALE;
    }

    /// <summary>
    /// Midpoint of the two vertices that bound this side.
    /// </summary>
    private Vector2 GetWorldPos(HexSide hexSide)
    {
        List<VertexDirection> vertexDirections = HexSide.GetVertexDirections((int)hexSide.direction);
        return Vector2.Lerp(hexSide.hex.GetWorldPositionOfVertex(vertexDirections[0]), hexSide.hex.GetWorldPositionOfVertex(vertexDirections[1]), 0.5f);
    }

    private void ShowCursor(GameObject cursor, Vector2 position)
    {
        cursor.transform.position = position;
        cursor.SetActive(true);
    }

    /// <summary>
    /// The marker is active only for the GUI actor. Its actor is recorded so SwitchPlayer can flip
    /// it later.
    /// </summary>
    private void Select(string key, string actor, Vector2 position)
    {
        SetMarker(key + " " + actor, position).SetActive(actor == vM.game.ww2t.guiActor);
        markerActors[key + " " + actor] = actor;
    }

    /// <summary>
    /// Repeat calls move and reactivate the existing sprite instead of adding another.
    /// </summary>
    private GameObject SetMarker(string key, Vector2 position)
    {
        if (!markers.ContainsKey(key))
        {
            markers.Add(key, CreateSprite(key, "Marker", transform));
        }
        markers[key].transform.position = position;
        markers[key].SetActive(true);
        return markers[key];
    }

    /// <summary>
    /// Also drops the actor entry, because SwitchPlayer indexes markers by every key in
    /// markerActors without checking.
    /// </summary>
    private void RemoveMarker(string key)
    {
        if (markers.ContainsKey(key))
        {
            Destroy(markers[key]);
            markers.Remove(key);
            markerActors.Remove(key);
        }
    }

    private void RemoveMarkers(string prefix)
    {
        // Keys are copied first because RemoveMarker changes the dictionary, and changing it
        // during enumeration would throw.
        foreach (string key in new List<string>(markers.Keys))
        {
            if (key.StartsWith(prefix))
            {
                RemoveMarker(key);
            }
        }
    }
}
