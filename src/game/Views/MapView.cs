using System;
using System.Collections.Generic;
using UnityEngine;

public class MapView : AbstractView
{
    public Camera mapCamera;
    public bool areCountersVisible = true;

    public void MoveCamera(Vector3 delta)
    {
        mapCamera.transform.position += delta;
    }

    public void MoveCameraTo(Vector2 position)
    {
        mapCamera.transform.position = new Vector3(position.x, position.y, mapCamera.transform.position.z);
    }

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
        throw new NotImplementedException("issue 5");
    }

    public void HideHexCursorPosition()
    {
        throw new NotImplementedException("issue 5");
    }

    public void ShowHexSideCursor(HexSide hexSide)
    {
        throw new NotImplementedException("issue 5");
    }

    public void HideHexSideCursor()
    {
        throw new NotImplementedException("issue 5");
    }

    public void ShowHexVertexCursor(HexVertex hexVertex)
    {
        throw new NotImplementedException("issue 5");
    }

    public void HideHexVertexCursor()
    {
        throw new NotImplementedException("issue 5");
    }

    public void ShowCounterCursor(Counter counter)
    {
        throw new NotImplementedException("issue 5");
    }

    public void HideCounterCursor()
    {
        throw new NotImplementedException("issue 5");
    }

    public void ShowMapViewStackReport(int counterID)
    {
        throw new NotImplementedException("issue 5");
    }

    public void WatchOpponent(string item)
    {
        throw new NotImplementedException("issue 5");
    }

    public void WatchOpponentOff(string item)
    {
        throw new NotImplementedException("issue 5");
    }

    public void ShowHideCounters(string item)
    {
        throw new NotImplementedException("issue 5");
    }

    public void SwitchPlayer()
    {
        throw new NotImplementedException("issue 5");
    }

    public void ShowCounter(Counter counter)
    {
        throw new NotImplementedException("issue 5");
    }

    public void HideCounter(Counter counter)
    {
        throw new NotImplementedException("issue 5");
    }

    public void RefreshCounter(Counter counter)
    {
        throw new NotImplementedException("issue 5");
    }

    public void SelectCounter(PlayerCounter counter, string actor)
    {
        throw new NotImplementedException("issue 5");
    }

    public void DeselectCounter(PlayerCounter counter, string actor)
    {
        throw new NotImplementedException("issue 5");
    }

    public void RefreshHex(Hex hex)
    {
        throw new NotImplementedException("issue 5");
    }

    public void RefreshHexRoutTarget(Hex hex)
    {
        throw new NotImplementedException("issue 5");
    }

    public void RefreshTarget(Hex hex)
    {
        throw new NotImplementedException("issue 5");
    }

    public void SelectSourceHex(Hex hex, string actor)
    {
        throw new NotImplementedException("issue 5");
    }

    public void DeselectSourceHex(Hex hex, string actor)
    {
        throw new NotImplementedException("issue 5");
    }

    public void RefreshHexLocation(Location location)
    {
        throw new NotImplementedException("issue 5");
    }

    public void RemoveLocation(Location location)
    {
        throw new NotImplementedException("issue 5");
    }

    public void SelectLocation(Location location, string actor)
    {
        throw new NotImplementedException("issue 5");
    }

    public void DeselectLocation(Location location, string actor)
    {
        throw new NotImplementedException("issue 5");
    }

    public void SelectHexSide(HexSide hexSide, string actor)
    {
        throw new NotImplementedException("issue 5");
    }

    public void DeselectHexSide(HexSide hexSide, string actor)
    {
        throw new NotImplementedException("issue 5");
    }

    public void SelectHexVertex(HexVertex hexVertex, string actor)
    {
        throw new NotImplementedException("issue 5");
    }

    public void DeselectHexVertex(HexVertex hexVertex, string actor)
    {
        throw new NotImplementedException("issue 5");
    }

    public void SelectSetupArea(SetupArea setupArea, string actor)
    {
        throw new NotImplementedException("issue 5");
    }

    public void DeselectSetupArea(SetupArea setupArea, string actor)
    {
        throw new NotImplementedException("issue 5");
    }

    public void ShowCoveredArc(string actor, SWCoveredArc coveredArc)
    {
        throw new NotImplementedException("issue 5");
    }

    public void HideCoveredArc(string actor, SWCoveredArc coveredArc, bool isRemoved)
    {
        throw new NotImplementedException("issue 5");
    }

    public void HideTurnCoveredArc(string actor, SWCoveredArc coveredArc)
    {
        throw new NotImplementedException("issue 5");
    }

    public void ShowLOS(LineOfSight los)
    {
        throw new NotImplementedException("issue 5");
    }

    public void ClearLineOfSights()
    {
        throw new NotImplementedException("issue 5");
    }

    public void ShowMovingStackPath(MovingStack movingStack)
    {
        throw new NotImplementedException("issue 5");
    }

    public void ClearMovingStackPath(MovingStack movingStack)
    {
        throw new NotImplementedException("issue 5");
    }

    public void RefreshRoutPaths(Dictionary<int, List<Location>> paths)
    {
        throw new NotImplementedException("issue 5");
    }
}
