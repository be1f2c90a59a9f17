using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class MapScratch
{
    readonly ITestOutputHelper o;
    public MapScratch(ITestOutputHelper o) { this.o = o; }

    static void LaunchPastOnboarding()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Play.NewDataDir());
        StickPlayerPrefs.SetInt("OnBoardingProgress", (int)OnBoardingProgress.OnBoarding_Completed);
        for (int i = 0; i < 10; i++) StickPlayerPrefs.SetInt("ExtraOnBoardingSteps_" + i, i + 1);
        StickPlayerPrefs.SetInt("SprintTileLoc_Type_-1_6", 1); StickPlayerPrefs.SetInt("SprintTileLoc_Surf_-1_6", 1);
        StickPlayerPrefs.SetInt("SprintTileLoc_Type_0_8", 6); StickPlayerPrefs.SetInt("SprintTileLoc_Surf_0_8", 2);
        StickPlayerPrefs.SetInt("SprintTileLoc_Type_4_8", 13); StickPlayerPrefs.SetInt("SprintTileLoc_Surf_4_8", 2);
        StickPlayerPrefs.SetInt("SprintTileLoc_Type_6_9", 3); StickPlayerPrefs.SetInt("SprintTileLoc_Surf_6_9", 1);
        StickPlayerPrefs.Save();
        Host.Start();
    }

    [Fact]
    public void Dump()
    {
        var sw = new System.IO.StringWriter(); var old = Console.Out; Console.SetOut(sw);
        try {
        LaunchPastOnboarding();
        Play.Until(() => MetaMapManager.Instance != null && !MetaMapManager.Instance.inLoading, 30);
        EngineLoop.RunFor(2);
        var mb = MetaMapManager.Instance.metaTileBuilder;
        foreach (var c in mb.allCitySpawns)
            Console.WriteLine($"{c.cityBaseID} main={c.isMainBase} conn={c.isConnectedToMainBase} was={c.wasConnectedToMainBase} conns={c.cityBaseConnections.Count} -> {string.Join(",", c.cityBaseConnections.Select(x => x.connectedBase == null ? "null" : x.connectedBase.cityBaseID))} cur={(c.currentSprint==null?"null":c.currentSprint.SprintID.ToString())} pos={c.transform.position}");
        var cam = MetaMapManager.Instance.metaCam.cam;
        foreach (var c in mb.allCitySpawns) Console.WriteLine(c.cityBaseID + " screen " + cam.WorldToScreenPoint(c.transform.position));
        Console.WriteLine("cam pos " + cam.transform.position + " rot " + cam.transform.eulerAngles + " fov " + cam.fieldOfView);
        var city = mb.GetCityWithID("c_st_13");
        Vector3 sp = cam.WorldToScreenPoint(city.transform.position);
        Console.WriteLine("tap " + sp + " canClick " + MetaMapManager.Instance.baseClickHandler.canClickOnBase);
        var ray = cam.ScreenPointToRay(sp);
        foreach (var col in HostDevice.AllObjects().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Collider>()).Where(c => c != null)) { RaycastHit h; if (col.Raycast(ray, out h, 1000f)) Console.WriteLine(" hit " + HostDevice.PathOf(col.gameObject) + " d=" + h.distance); }
        Host.Execute("tap " + (int)sp.x + " " + (int)sp.y);
        EngineLoop.RunFor(1);
        var ui = MetaMapManager.Instance.mapUIMan;
        Console.WriteLine("cityUI active " + ui.cityUIPanel.gameObject.activeInHierarchy + " cur=" + (ui.cityUIPanel.currentCityRef == null ? "null" : ui.cityUIPanel.currentCityRef.cityBaseID));
        Console.WriteLine("cam pos " + cam.transform.position + " rot " + cam.transform.eulerAngles + " fov " + cam.fieldOfView);
        for (Transform t = ui.cityUIPanel.transform; t != null; t = t.parent) Console.WriteLine("  " + t.name + " self=" + t.gameObject.activeSelf);
        Host.Execute("show MapUI/cityUIPanel");
        Host.Execute("click MapUI/cityUIPanel/playPanel/raceButton");
        Play.Until(() => SprintGameplayManager.Instance != null, 20);
        Console.WriteLine("race: " + (SprintGameplayManager.Instance != null) + " scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        } finally { Console.SetOut(old); }
        o.WriteLine(sw.ToString());
    }
}
