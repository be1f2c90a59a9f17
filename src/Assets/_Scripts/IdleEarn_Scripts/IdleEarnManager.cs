/*
 * Builds idle earners from the road connections between city bases and other cities, runs them
 * every frame, and moves one helmet marker per active earner. For each base that is connected to
 * the main base, CheckConnectedCities gathers one candidate per connected city into _tooSortList,
 * and setupNewCityForCheck copies the candidates into _sortedList ordered by chain length. The
 * shortest candidates fill the base's docks and become active earners, and the next ones up to the
 * dock ceiling become possible earners. ChainConnections then stamps direction flags on every tile
 * in each chain, first as Possible and then as Earning. Both rebuild methods use HelmetManager,
 * which Start creates.
 */
using FENVETOR.Sprint.Hexa.Map;
using System;
using System.Collections.Generic;
using UnityEngine;

public class IdleEarnManager : MonoBehaviour
{
    #region Fields
    /// <summary>
    /// Earners that are currently earning. Update ticks each of them every frame, and the full
    /// rebuild gives each one a helmet.
    /// </summary>
    public List<BaseIdleEarners> allIdleEarners = new List<BaseIdleEarners>();
    /// <summary>
    /// Candidates beyond a base's dock count but below maxNumberOfDocks. Their chain tiles are
    /// marked Possible, and Update does not tick them.
    /// </summary>
    public List<BaseIdleEarners> allPossibleEarners = new List<BaseIdleEarners>();
    public MetaTileBuilder mtBuilder;

    /// <summary>
    /// Scratch list of candidates for the base being processed. In the setup path it holds at most
    /// one entry per connected city ID.
    /// </summary>
    private List<BaseIdleEarners> _tooSortList = new List<BaseIdleEarners>();
    /// <summary>
    /// The same candidates ordered by ascending chain length. Both lists are emptied after each
    /// base because setupNewCityForCheck only appends to them.
    /// </summary>
    private List<BaseIdleEarners> _sortedList = new List<BaseIdleEarners>();
    /// <summary>
    /// Number of city connections counted by CheckConnectedCities for the current base. It is reset
    /// per base and feeds the largest-connection stat.
    /// </summary>
    private int _connectionCheck;

    public GameObject helmetPrefab;
    /// <summary>
    /// When true, Update stops moving helmets, but the full rebuild still creates them.
    /// </summary>
    public bool hideAllHelmets;

    /// <summary>
    /// 0-1 value to define when Idle Earnings will be collected in the background (usually)
    /// 0.9 = 90% of time
    /// 1 = 100% of time
    /// </summary>
    public float collectThreshold = 0f;
    #endregion

    #region Non-Serialized
    /// <summary>
    /// Kept out of Unity serialization, so the initializer value is used. These four starter docks
    /// line up with dock unlock keys 1 to 4, which are seeded below.
    /// </summary>
    [NonSerialized]
    public int maxNumberOfConnectionsPerBase = 4;

    /// <summary>
    /// Ceiling on a base's docks: four starter docks plus the two unlockable docks stored under
    /// keys 5 and 6. Any sorted candidate at index 6 or higher is dropped.
    /// </summary>
    [NonSerialized]
    public int maxNumberOfDocks = 6;

    /// <summary>
    /// Base flat earn per 5 seconds per % fill
    /// </summary>
    [NonSerialized]
    public float flatEarningAmount = 40f;

    [NonSerialized]
    public float earnTimePerTile_Seconds = 60f;
    [NonSerialized]
    public float earnPerPayload = 1f;
    #endregion

    #region Properties
    public HelmetManager HelmetManager { get; private set; }
    public IdleEarnBaseInfo IdleEarnBasesInfo { get; private set; }
    #endregion

    #region Initialization Functions
    /// <summary>
    /// Creates the helpers only if they are still null, and passes this manager to each. Both
    /// rebuild methods depend on HelmetManager existing.
    /// </summary>
    private void Start()
    {
        if (HelmetManager == null)
        {
            HelmetManager = new HelmetManager(this);
        }

        if (IdleEarnBasesInfo == null)
        {
            IdleEarnBasesInfo = new IdleEarnBaseInfo(this);
        }
    }

    private void Update()
    {
        // Only active earners earn. Possible earners are never ticked.
        for (int i = 0; i < allIdleEarners.Count; i++)
        {
            allIdleEarners[i].DoEarning();
        }

        if (hideAllHelmets == false)
        {
            HelmetManager.MoveAllHelmets();
        }
    }

    public void SetupIdleEarnManager()
    {
        // The constant is stored as a percentage, so a stored value of 90 becomes 0.9.
        collectThreshold = float.Parse(StickJsonData.Constants.Get("collect_threshold").Value) / 100;
        SetupEarnersForConnections();
    }
    #endregion

    #region Setup Based Off of Metaverse Connections
    /// <summary>
    /// Full rebuild. It destroys helmets and empties the global and per-city earner lists, so every
    /// earner is recreated rather than carried over. Dock levels are then applied from saved
    /// unlocks and upgrade data.
    /// </summary>
    public void SetupEarnersForConnections()
    {
        HelmetManager.DestroyAllHelmets();

        allIdleEarners.Clear();
        allPossibleEarners.Clear();

        for (int i = 0; i < mtBuilder.allCitySpawns.Length; i++)
        {
            mtBuilder.allCitySpawns[i].allIdleEarners.Clear();
            mtBuilder.allCitySpawns[i].possibleEarners.Clear();
        }

        // Tracks the largest _connectionCheck seen across the qualifying bases. It is reported as
        // a stat at the end.
        int maxConnections = 0;

        _tooSortList.Clear();
        _sortedList.Clear();

        for (int i = 0; i < mtBuilder.allCitySpawns.Length; i++)
        {
            if (mtBuilder.allCitySpawns[i].isBase && mtBuilder.allCitySpawns[i].isConnectedToMainBase)
            {
                _connectionCheck = 0;
                CheckConnectedCities(mtBuilder.allCitySpawns[i], false);
                mtBuilder.allCitySpawns[i].UpdateBaseFillAmount();

                setupNewCityForCheck(mtBuilder.allCitySpawns[i], ref maxConnections);

                // A base gains one extra active slot for each of docks 5 and 6 that it has
                // unlocked under its cityBaseID. This raises its limit from 4 up to 6.
                int extraDocks = 0;
                if (StickPlayerPrefs.GetInt(mtBuilder.allCitySpawns[i].cityBaseID + "_dock_unlocks_" + (5)) > 0)
                {
                    extraDocks += 1;
                }

                if (StickPlayerPrefs.GetInt(mtBuilder.allCitySpawns[i].cityBaseID + "_dock_unlocks_" + (6)) > 0)
                {
                    extraDocks += 1;
                }

                // The index j is the dock slot. For example, with 7 sorted candidates and
                // extraDocks of 1, slots 0 to 4 become active, slot 5 becomes possible, and slot 6
                // is ignored.
                for (int j = 0; j < _sortedList.Count; j++)
                {
                    //Starter Docks + anyUpgrades the base already has
                    if (j < maxNumberOfConnectionsPerBase + extraDocks)
                    {
                        mtBuilder.allCitySpawns[i].allIdleEarners.Add(_sortedList[j]);
                        allIdleEarners.Add(_sortedList[j]);

                        // The first time a city ID is seen, its unlock keys are seeded: docks 1 to
                        // 4 at level 1, and docks 5 and 6 at 0, which means locked.
                        if (StickPlayerPrefs.HasKey(mtBuilder.allCitySpawns[i].allIdleEarners[j].thisCityID + "_dock_unlocks_" + 1) == false)
                        {
                            for (int k = 1; k < 5; k++) //Base Docks
                            {
                                StickPlayerPrefs.SetInt(mtBuilder.allCitySpawns[i].allIdleEarners[j].thisCityID + "_dock_unlocks_" + k, 1);
                            }

                            StickPlayerPrefs.SetInt(mtBuilder.allCitySpawns[i].allIdleEarners[j].thisCityID + "_dock_unlocks_" + (5), 0);
                            StickPlayerPrefs.SetInt(mtBuilder.allCitySpawns[i].allIdleEarners[j].thisCityID + "_dock_unlocks_" + (6), 0);
                        }

                        // Reads the saved level of dock j+1. A value of 0 leaves the earner with
                        // its default stats, and SetupEarner is not called.
                        int dock_num = StickPlayerPrefs.GetInt(mtBuilder.allCitySpawns[i].allIdleEarners[j].thisCityID + "_dock_unlocks_" + (j + 1), 0);
                        if (dock_num > 0)
                        {
                            // Upgrade rows are grouped per dock, so the row is j times
                            // max_base_levels plus the level minus 1. For example, with 5 levels,
                            // j = 2 and level 3 give row 12.
                            ResourceIdleEarnData upgradeData = StickJsonData.IdleEarns.GetData<ResourceIdleEarnData>((j * int.Parse(StickJsonData.Constants.Get("max_base_levels").Value)) + dock_num - 1);
                            mtBuilder.allCitySpawns[i].allIdleEarners[j].earningCap = upgradeData.Cap;
                            mtBuilder.allCitySpawns[i].allIdleEarners[j].earnTimePerTile_Seconds = upgradeData.Speed;

                            mtBuilder.allCitySpawns[i].allIdleEarners[j].SetupEarner(false, 0);
                        }

                        //Share docks + upgrade ones the base doesn't have
                    }
                    else if (j < maxNumberOfDocks)
                    {
                        // Possible docks always show row 0 stats, whichever slot they occupy.
                        ResourceIdleEarnData upgradeData = StickJsonData.IdleEarns.GetData<ResourceIdleEarnData>(0); //Level 1 on all possible docks

                        _sortedList[j].earningCap = upgradeData.Cap;
                        _sortedList[j].earnTimePerTile_Seconds = upgradeData.Speed;

                        mtBuilder.allCitySpawns[i].possibleEarners.Add(_sortedList[j]);
                        allPossibleEarners.Add(_sortedList[j]);
                    }
                }

                // Must be cleared here, otherwise candidates from this base would leak into the
                // next base's sort.
                _tooSortList.Clear();
                _sortedList.Clear();

                mtBuilder.allCitySpawns[i].UpdateBaseFillAmount();
            }
        }
        // Possible is stamped before Earning, so on tiles shared by both kinds of chain the
        // Earning status overwrites Possible.
        for (int i = 0; i < allPossibleEarners.Count; i++)
        {
            ChainConnections(EarningDirectionStatus.Possible, allPossibleEarners[i]);
        }

        for (int i = 0; i < allIdleEarners.Count; i++)
        {
            // The helmet is parented to this manager and placed at the base's x and z while
            // keeping the prefab's height.
            GameObject helmet = Instantiate(helmetPrefab, transform);
            helmet.SetActive(true);
            allIdleEarners[i].associatedHelmetPrefab = helmet;
            allIdleEarners[i].associatedHelmetPrefab.transform.position =
                new Vector3(allIdleEarners[i].thisBase.transform.position.x,
                allIdleEarners[i].associatedHelmetPrefab.transform.position.y,
                allIdleEarners[i].thisBase.transform.position.z);

            ChainConnections(EarningDirectionStatus.Earning, allIdleEarners[i]);
        }

        // Notification timers are only computed once the permanent onboarding flag is cleared.
        if (SpeedwayGameManager.Instance.onBoardingMan.inOnBoarding_perm == false)
            IdleEarnBasesInfo.CalculateFullTimerForNotifications();

        SpeedwayGameManager.Instance.sprintPlayerProfile.UpdateStatProgress_IfGreater(
            StatTrackingActionType.City_Base_Connection, maxConnections);
    }

    /// <summary>
    /// Lighter rebuild. It resets every chain tile's flags to None first, but does not destroy or
    /// create helmets. It also skips reading saved dock levels, calling SetupEarner, filling
    /// per-city possibleEarners and reporting the stat.
    /// </summary>
    public void LiveUpdateConnectionsForEarners()
    {
        allIdleEarners.Clear();
        allPossibleEarners.Clear();
        resetConnectionChains();

        int maxConnections = 0;

        _tooSortList.Clear();
        _sortedList.Clear();

        for (int i = 0; i < mtBuilder.allCitySpawns.Length; i++)
        {
            if (mtBuilder.allCitySpawns[i].isBase && mtBuilder.allCitySpawns[i].isConnectedToMainBase)
            {
                _connectionCheck = 0;
                CheckConnectedCities(mtBuilder.allCitySpawns[i], true);

                setupNewCityForCheck(mtBuilder.allCitySpawns[i], ref maxConnections);

                int extraDocks = 0;
                if (StickPlayerPrefs.GetInt(mtBuilder.allCitySpawns[i].cityBaseID + "_dock_unlocks_" + (5)) > 0)
                {
                    extraDocks += 1;
                }

                if (StickPlayerPrefs.GetInt(mtBuilder.allCitySpawns[i].cityBaseID + "_dock_unlocks_" + (6)) > 0)
                {
                    extraDocks += 1;
                }

                for (int j = 0; j < _sortedList.Count; j++)
                {
                    //Starter Docks + anyUpgrades the base already has
                    if (j < maxNumberOfConnectionsPerBase + extraDocks)
                    {
                        mtBuilder.allCitySpawns[i].allIdleEarners.Add(_sortedList[j]);
                        allIdleEarners.Add(_sortedList[j]);

                        //Share docks + upgrade ones the base doesn't have
                    }
                    else if (j < maxNumberOfDocks)
                    {
                        // Only the global possible list is filled here; per-city possibleEarners
                        // are left as they are.
                        allPossibleEarners.Add(_sortedList[j]);
                    }

                }
                _tooSortList.Clear();
                _sortedList.Clear();
            }
        }

        for (int i = 0; i < allPossibleEarners.Count; i++)
        {
            ChainConnections(EarningDirectionStatus.Possible, allPossibleEarners[i]);
        }

        for (int i = 0; i < allIdleEarners.Count; i++)
        {
            ChainConnections(EarningDirectionStatus.Earning, allIdleEarners[i]);
        }
    }

    /// <summary>
    /// Updates the base's fill amount, raises mostConnections if this base counted more, then
    /// insertion-sorts the candidates by ascending chain length. For example, counts [5,2,3] become
    /// [5,2], then [2,5], then [2,5,3], then [2,3,5]. The swap happens only on a strict less-than,
    /// so equal lengths keep their gathering order.
    /// </summary>
    private void setupNewCityForCheck(CityBaseTileHandler city, ref int mostConnections)
    {
        city.UpdateBaseFillAmount();
        if (mostConnections < _connectionCheck)
        {
            mostConnections = _connectionCheck;
        }

        for (int i = 0; i < _tooSortList.Count; i++)
        {
            _sortedList.Add(_tooSortList[i]);

            for (int j = _sortedList.Count - 1; j > 0; j--)
            {
                if (_sortedList[j].connectionRef.connectedChain.Count <
                    _sortedList[j - 1].connectionRef.connectedChain.Count)
                {
                    BaseIdleEarners b = _sortedList[j - 1];
                    _sortedList[j - 1] = _sortedList[j];
                    _sortedList[j] = b;
                }
            }
        }
    }
    #endregion

    #region New Earn Helper Functions
    /// <summary>
    /// Builds a candidate for one connection. With live false, an earlier candidate to the same
    /// city is replaced only if the new chain is strictly shorter; otherwise the new one is
    /// discarded. With live true, duplicates are kept out of allIdleEarners but are still added to
    /// the tile's list.
    /// </summary>
    private void CreateNewIdleEarner(CityBaseConnection p_connection, CityBaseTileHandler p_tile, bool live)
    {
        BaseIdleEarners newIdleEarner = new BaseIdleEarners();

        newIdleEarner.idleMan = this;
        newIdleEarner.connectionRef = p_connection;
        newIdleEarner.connectedCityName = p_connection.connectedBase.CityData.CityName;
        newIdleEarner.connectedCityID = p_connection.connectedBase.cityBaseID;
        newIdleEarner.thisCityID = p_tile.CityData.ID;
        newIdleEarner.thisBase = p_tile;

        bool adding = true;
        for (int i = 0; i < _tooSortList.Count; i++)
        {
            if (newIdleEarner.connectedCityID == _tooSortList[i].connectedCityID)
            {
                if (live)
                {
                    if (newIdleEarner.connectedCityID == _tooSortList[i].connectedCityID)
                    {
                        adding = false;
                    }
                }
                else
                {
                    // On equal chain lengths the existing candidate wins, because the comparison
                    // is strict.
                    if (newIdleEarner.connectionRef.connectedChain.Count < _tooSortList[i].connectionRef.connectedChain.Count)
                    {
                        _tooSortList.RemoveAt(i);
                    }
                    else
                    {
                        adding = false;
                    }
                    // Stops at the first match, which is enough since the setup path keeps one
                    // entry per city ID. It also avoids continuing the loop after RemoveAt has
                    // shifted the indices.
                    break;
                }
            }
        }
        if (live)
        {
            if (adding)
            {
                allIdleEarners.Add(newIdleEarner);
            }
            p_tile.allIdleEarners.Add(newIdleEarner);
        }
        else
        {
            if (adding)
            {
                _tooSortList.Add(newIdleEarner);
            }
        }
    }
    /// <summary>
    /// Visits each connection whose connected base is non-null and flagged as a city, and counts it
    /// in _connectionCheck. If the tile already has an earner for that city, the earner is switched
    /// to a strictly shorter chain when one is found; otherwise a new candidate is created. Both
    /// rebuilds clear the tile lists before calling this.
    /// </summary>
    private void CheckConnectedCities(CityBaseTileHandler p_city, bool isLive)
    {
        for (int i = 0; i < p_city.cityBaseConnections.Count; i++)
        {
            if (p_city.cityBaseConnections[i].connectedBase != null)
            {
                if (p_city.cityBaseConnections[i].connectedBase.isCity == true)
                {
                    //See if there is a connection or already
                    BaseIdleEarners connectedIdleEarn = p_city.allIdleEarners.Find(x => x.connectionRef.connectedBase == p_city.cityBaseConnections[i].connectedBase);
                    _connectionCheck++;

                    if (connectedIdleEarn != null)
                    {
                        if (CheckIfNewConnectionIsBetter(connectedIdleEarn.connectionRef, p_city.cityBaseConnections[i])) //In case there is a new better connection (live editor)
                        {
                            connectedIdleEarn.connectionRef = p_city.cityBaseConnections[i];
                            connectedIdleEarn.DetermineEarning();
                        }
                    }
                    else //No connection already
                    {
                        CreateNewIdleEarner(p_city.cityBaseConnections[i], p_city, false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets all six direction flags to None on every tile of every connection chain and empties
    /// each city's active earners. Each city's possibleEarners list is not touched.
    /// </summary>
    private void resetConnectionChains()
    {
        for (int i = 0; i < mtBuilder.allCitySpawns.Length; i++)
        {
            mtBuilder.allCitySpawns[i].allIdleEarners.Clear();

            for (int j = 0; j < mtBuilder.allCitySpawns[i].cityBaseConnections.Count; j++)
            {
                for (int k = 0; k < mtBuilder.allCitySpawns[i].cityBaseConnections[j].connectedChain.Count; k++)
                {
                    mtBuilder.allCitySpawns[i].cityBaseConnections[j].connectedChain[k].thisTile.tileEarnsFrom_East_To_North = EarningDirectionStatus.None;
                    mtBuilder.allCitySpawns[i].cityBaseConnections[j].connectedChain[k].thisTile.tileEarnsFrom_East_To_South = EarningDirectionStatus.None;
                    mtBuilder.allCitySpawns[i].cityBaseConnections[j].connectedChain[k].thisTile.tileEarnsFrom_East_To_West = EarningDirectionStatus.None;
                    mtBuilder.allCitySpawns[i].cityBaseConnections[j].connectedChain[k].thisTile.tileEarnsFrom_North_To_South = EarningDirectionStatus.None;
                    mtBuilder.allCitySpawns[i].cityBaseConnections[j].connectedChain[k].thisTile.tileEarnsFrom_West_To_North = EarningDirectionStatus.None;
                    mtBuilder.allCitySpawns[i].cityBaseConnections[j].connectedChain[k].thisTile.tileEarnsFrom_West_To_South = EarningDirectionStatus.None;
                }
            }
        }
    }
    /// <summary>
    /// Take the tile and see what direction it was "coming from"
    /// </summary>
    private void ChainConnections(EarningDirectionStatus p_status, BaseIdleEarners p_base)
    {
        // A direction counts if the step either enters or leaves through it, and each pair of
        // directions selects one flag. For example, from Left to Up gives West_To_North, while Up
        // with Down gives North_To_South. A step that enters and leaves through the same direction
        // sets no flag.
        for (int i = 0; i < p_base.connectionRef.connectedChain.Count; i++)
        {
            bool upFrom = false;
            if (p_base.connectionRef.connectedChain[i].fromDirection == Direction.Up ||
                p_base.connectionRef.connectedChain[i].toDirection == Direction.Up)
            {
                upFrom = true;
            }
            bool rightFrom = false;
            if (p_base.connectionRef.connectedChain[i].fromDirection == Direction.Right ||
                p_base.connectionRef.connectedChain[i].toDirection == Direction.Right)
            {
                rightFrom = true;
            }
            bool downFrom = false;
            if (p_base.connectionRef.connectedChain[i].fromDirection == Direction.Down ||
                p_base.connectionRef.connectedChain[i].toDirection == Direction.Down)
            {
                downFrom = true;
            }
            bool leftFrom = false;
            if (p_base.connectionRef.connectedChain[i].fromDirection == Direction.Left ||
                p_base.connectionRef.connectedChain[i].toDirection == Direction.Left)
            {
                leftFrom = true;
            }

            if (upFrom && downFrom)
            {
                p_base.connectionRef.connectedChain[i].thisTile.tileEarnsFrom_North_To_South = p_status;
            }

            if (rightFrom && leftFrom)
            {
                p_base.connectionRef.connectedChain[i].thisTile.tileEarnsFrom_East_To_West = p_status;
            }

            if (rightFrom && upFrom)
            {
                p_base.connectionRef.connectedChain[i].thisTile.tileEarnsFrom_East_To_North = p_status;
            }

            if (rightFrom && downFrom)
            {
                p_base.connectionRef.connectedChain[i].thisTile.tileEarnsFrom_East_To_South = p_status;
            }

            if (leftFrom && upFrom)
            {
                p_base.connectionRef.connectedChain[i].thisTile.tileEarnsFrom_West_To_North = p_status;
            }

            if (leftFrom && downFrom)
            {
                p_base.connectionRef.connectedChain[i].thisTile.tileEarnsFrom_West_To_South = p_status;
            }
        }
    }
    /// <summary>
    /// Returns true only if the new chain is strictly shorter. Equal lengths keep the existing
    /// connection.
    /// </summary>
    private bool CheckIfNewConnectionIsBetter(CityBaseConnection existingConnection, CityBaseConnection newConnection)
    {
        bool better = false;

        if (existingConnection.connectedChain.Count > newConnection.connectedChain.Count)
        {
            better = true;
        }

        return better;
    }

    #endregion

    #region Static Functions
    /// <summary>
    /// Dock 1's key is written the first time the full rebuild seeds a city's unlocks, so its
    /// presence marks that the city has been set up.
    /// </summary>
    public static bool HasBaseGotAnyDocksUnlocked(string baseID)
    {
        return StickPlayerPrefs.HasKey(baseID + "_dock_unlocks_" + (1));
    }
    #endregion
}
