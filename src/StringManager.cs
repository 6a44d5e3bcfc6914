/*
 * Saved keys named in code: each constant's value is its own name, the same key other scripts
 * read as a plain string.
 */
using UnityEngine;

public static class StringManager
{
}

/// <summary>
/// Changing a value changes the saved key, so progress saved under the old string is no longer
/// found. Where a value serves as an OperationBase's m_OperationName, it is also the name of the
/// mission method called by reflection, with and without "Pre" in front. If no public method has
/// that exact name, nothing is called and no error is raised.
/// </summary>
public static class OpreationName
{
    public const string DrawM2Paint = "DrawM2Paint";
    public const string GetM1XuanPaper = "GetM1XuanPaper";
    public const string GetM2Table2Paper = "GetM2Table2Paper";
    public const string GetM2YanTai = "GetM2YanTai";
    public const string GetM3InkStick = "GetM3InkStick";
    public const string OpenM2Table2 = "OpenM2Table2";
    public const string SetM1XuanPaper = "SetM1XuanPaper";
    public const string SetM2Bow = "SetM2Bow";
    public const string SetM2YanTai = "SetM2YanTai";
    public const string ShotM2Bird = "ShotM2Bird";
    public const string WatchCh1 = "WatchCh1";
    public const string WatchChat15 = "WatchChat15";
    public const string WatchChat7 = "WatchChat7";
    public const string WatchChat9 = "WatchChat9";
    public const string WatchMeet = "WatchMeet";
}

/// <summary>
/// Item keys are compared as exact strings, for example by ItemData's GetItemInfo lookup and
/// OperationBase's IsSelect check. A value that differs from the bag data's key by any character
/// finds no item.
/// </summary>
public static class ItemName
{
    public const string M1XuanPaper = "M1XuanPaper";
    public const string M1YanTai = "M1YanTai";
    public const string M2Table2Paper = "M2Table2Paper";
    public const string M2YanTai = "M2YanTai";
    public const string M3BlackChess = "M3BlackChess";
    public const string M3WhiteChess = "M3WhiteChess";
    public const string M6Bow = "M6Bow";
}

public static class MissionMapName
{
    public const string ScriptChapter = "ScriptChapter";
    public const string SetM2Table2Chess = "SetM2Table2Chess";
}
