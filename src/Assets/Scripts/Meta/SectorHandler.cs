using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The sectors of the meta map (the Sectors data table). A sector opens once the player's level reaches its
/// unlock level; the camera is kept inside the open sectors and cities in closed sectors are greyed out.
/// </summary>
public class SectorHandler
{
    MetaMapManager metaMapMan;
    List<SectorHolder> allSectorHolders = new List<SectorHolder>();
    bool cheatAllSectors;
    bool cheatOpen;

    // Sector holder objects still to be static batched by the MetaMapManager.
    public Stack<GameObject> k_StaticSectorHolder = new Stack<GameObject>();

    public SectorHandler(MetaMapManager mapManager)
    {
        metaMapMan = mapManager;
    }

    public void GenerateSectorHolder()
    {
        allSectorHolders.Clear();
        k_StaticSectorHolder.Clear();

        for (int i = 0; i < StickJsonData.Sectors.DataCount; i++)
        {
            ResourceSectorData sectorData = StickJsonData.Sectors.GetData<ResourceSectorData>(i);

            GameObject holder = new GameObject("Sector " + sectorData.ID);
            holder.transform.SetParent(metaMapMan.metaTileBuilder.transform, false);

            allSectorHolders.Add(new SectorHolder(sectorData, holder));
            k_StaticSectorHolder.Push(holder);
        }
    }

    public SectorHolder GetSectorHolderIndex(int index)
    {
        return allSectorHolders[index];
    }

    /// <summary>The index of the sector holding grid square x, y; -1 when none does.</summary>
    public int GetSectorIndexForCoords(int x, int y)
    {
        for (int i = 0; i < allSectorHolders.Count; i++)
        {
            if (allSectorHolders[i].Contains(x, y))
            {
                return i;
            }
        }
        return -1;
    }

    public bool IsSectorOpen(int sector)
    {
        if (sector < 0 || sector >= allSectorHolders.Count)
        {
            return false;
        }
        return allSectorHolders[sector].SectorOpen;
    }

    /// <summary>True when the sector is the next one to open and the city lies in it.</summary>
    public bool IsCityInNextPossibleArea(int sector, string cityID)
    {
        int nextSector = -1;
        for (int i = 0; i < allSectorHolders.Count; i++)
        {
            if (!allSectorHolders[i].SectorOpen)
            {
                nextSector = i;
                break;
            }
        }

        if (sector != nextSector)
        {
            return false;
        }

        ResourceCityData cityData = StickJsonData.Cities.GetData<ResourceCityData>(cityID);
        return cityData != null && allSectorHolders[sector].Contains(cityData.x, cityData.y);
    }

    /// <summary>Opens the sectors that the player's level has reached.</summary>
    public void UpdateSectors(bool instant)
    {
        int playerLevel = SpeedwayGameManager.Instance.sprintPlayerProfile.currentLevel;
        bool changed = false;

        for (int i = 0; i < allSectorHolders.Count; i++)
        {
            bool open;
            if (cheatAllSectors)
            {
                open = cheatOpen;
            }
            else
            {
                open = i == 0 || playerLevel >= allSectorHolders[i].sectorData.UnlockLevel;
            }

            if (open != allSectorHolders[i].SectorOpen)
            {
                allSectorHolders[i].SetOpen(open);
                changed = true;
            }
        }

        if (changed && !instant && !metaMapMan.metaCam.inEditMode)
        {
            metaMapMan.metaCam.AdjustBounds();

            for (int i = 0; i < metaMapMan.metaTileBuilder.allCitySpawns.Length; i++)
            {
                metaMapMan.metaTileBuilder.allCitySpawns[i].SwapToMapMode();
            }
        }
    }

    /// <summary>Shows every sector open (true) or closed (false) whatever the level, as the onboarding's map
    /// fly-over needs; false also ends the cheat, so the next UpdateSectors goes by the level again.</summary>
    public void CheatUpdateAllSectors(bool open)
    {
        cheatAllSectors = open;
        cheatOpen = open;

        for (int i = 0; i < allSectorHolders.Count; i++)
        {
            allSectorHolders[i].SetOpen(open);
        }

        if (!open)
        {
            cheatAllSectors = false;
        }
    }
}
