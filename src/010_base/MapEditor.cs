using System;
using UnityEngine;

public class MapEditor : AbstractFact {

    public static Vector2 GetWorldPos(int x, int y) {
        return new Vector2(x * 0.75f, -(y + (Mathf.Abs(x) % 2) * 0.5f) * 0.8660254f);
    }

    public void Command_NewMap(string actor, string dimX_, string dimY_) {
        throw new NotImplementedException("issue 7");
    }

    public void Command_SelectMap(string actor) {
        throw new NotImplementedException("issue 7");
    }

    public void Command_CloseMap(string actor) {
        throw new NotImplementedException("issue 7");
    }

    public void Command_SaveMap(string actor) {
        throw new NotImplementedException("issue 7");
    }

    public void Command_AddRoad(string actor, string roadType_, string rotation_) {
        throw new NotImplementedException("issue 7");
    }

    public void Command_AddBuilding(string actor, string buildingType_, string spriteName_, string height_, string rotation_) {
        throw new NotImplementedException("issue 7");
    }

    public void Command_RotateTerrainDefault(string actor) {
        throw new NotImplementedException("issue 7");
    }

    public void Command_RemoveLocation(string actor) {
        throw new NotImplementedException("issue 7");
    }

    public void Command_RemoveTerrain(string actor) {
        throw new NotImplementedException("issue 7");
    }

    public void Command_CloseMapEditor(string actor) {
        throw new NotImplementedException("issue 7");
    }
}
