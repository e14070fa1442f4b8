using System;
using System.Collections.Generic;

/// <summary>
/// The parts of the lesson being learnt and how far their downloads have got.
/// </summary>
public class LessonAndPartIdentity
{
    public static List<PartResourcesStatus> partIdentity = new List<PartResourcesStatus>();

    /// <summary>
    /// Game id -> true once that game's files are in the pool.
    /// </summary>
    public static Dictionary<int, bool> statusDownloadStep = new Dictionary<int, bool>();
}

[Serializable]
public class PartResourcesStatus
{
    public int partIdentity;
    public string currentPartCode;
    public int currentGender;
    public int currentFlow;
    public bool statusDoneResources;
    /// <summary>
    /// The part's game ids in play order.
    /// </summary>
    public List<int> listStepsId = new List<int>();
}
