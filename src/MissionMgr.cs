/*
 * Reads mission definitions from an XML text asset and builds one mission object per Mission
 * element, then drives those objects through their states. Init parses the asset, calls OnInit on
 * each mission and fills up to three current slots, and it runs only once. PickNewMission draws a
 * random pool mission into newMissions; StageMissions later drops completed missions from the
 * staged list and moves the new ones into it. Completed missions wait in a FIFO queue until
 * dequeued, which is when their reward is granted. Game events, player events and the per-frame
 * Update are forwarded to every loaded mission.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;

public class MissionMgr : MonoBehaviour {

    /// <summary>
    /// Set only after all three Init steps return; if any step throws, it stays false and a later
    /// Init call runs every step again.
    /// </summary>
    private bool _initialized=false;
    /// <summary>
    /// Init reads this asset's text. It must be assigned before Init, or the read in
    /// InstantiateMissions throws.
    /// </summary>
    [SerializeField]
    public TextAsset MissionXML;
    /// <summary>
    /// Every parsed mission, in document order. Event forwarding, the current-mission count and
    /// pool draws all scan this list, whatever each mission's state.
    /// </summary>
    private List<RoDMission> missionInstances = new List<RoDMission>();
    /// <summary>
    /// Cap on missions in MS_CURRENT state. PickNewMission and initCurrentMissions compare against
    /// it.
    /// </summary>
    private int _maximumCurrentMissions=3;
    /// <summary>
    /// FIFO of completed missions. EnqueueCompeletedMission fills it and DequeueCompeleteMission
    /// drains it, rewarding each mission as it leaves.
    /// </summary>
    private Queue<RoDMission> compeleteMissionQueue = new Queue<RoDMission>();
    
    

    /// <summary>
    /// Missions shown for the current stage. initCurrentMissions fills it at Init and StageMissions
    /// updates it afterwards.
    /// </summary>
    private List<RoDMission> stageMissions = new List<RoDMission>();
    /// <summary>
    /// Missions picked by PickNewMission since the last StageMissions call, still waiting to be
    /// staged.
    /// </summary>
    private List<RoDMission> newMissions = new List<RoDMission>();
    public void StageMissions()
    {
        // RemoveAt(i--) steps the index back so the element that slides into the freed slot is
        // still checked. With [A complete, B], removing A sets i to -1, the loop raises it to 0
        // and B is tested.
        for(int i=0;i<stageMissions.Count;++i)
        {
            if(stageMissions[i].GetState()==RoDMission.RoDMissionState.MS_COMPELETE)
            {
                // Cooldown is called on a completed mission before it leaves the staged list.
                stageMissions[i].Cooldown();
                stageMissions.RemoveAt(i--);
            }
        }
        // Current is called on each new mission before it is staged. newMissions is then emptied,
        // so the next batch starts from nothing.
        List<RoDMission>.Enumerator its = newMissions.GetEnumerator();
        while(its.MoveNext())
        {
            its.Current.Current();
            stageMissions.Add(its.Current);
        }
        newMissions.Clear();
    }
    /// <summary>
    /// The tip is shown at once, but the reward is deferred until the mission is dequeued.
    /// </summary>
    public void EnqueueCompeletedMission(RoDMission cm)
    {
        compeleteMissionQueue.Enqueue(cm);
        UIMissions.ShowCompleteMissionTip(cm);
    }
    /// <summary>
    /// Queue.Dequeue throws InvalidOperationException on an empty queue, so callers check
    /// PeekCompeleteMission for null first. Reward runs only here, once per dequeued mission; the
    /// null test covers a null that was enqueued.
    /// </summary>
    public RoDMission DequeueCompeleteMission()
    {
        RoDMission ret = compeleteMissionQueue.Dequeue();
        if(ret!=null)
        {
            ret.Reward();
        }
        return ret; 
    }
    /// <summary>
    /// Returns null on an empty queue instead of throwing. It removes nothing and grants no reward.
    /// </summary>
    public RoDMission PeekCompeleteMission()
    {
        if (compeleteMissionQueue.Count > 0)
        {
            return compeleteMissionQueue.Peek();
        }
        else
            return null;
    }
    /// <summary>
    /// Every loaded mission gets the event, in load order. The list enumerator throws if
    /// missionInstances changes during the loop.
    /// </summary>
    public void OnGameEvent(GameEvent ge, GameEventParam ep)
    {
        List<RoDMission>.Enumerator its = missionInstances.GetEnumerator();
        while(its.MoveNext())
        {
            its.Current.OnGameEvent(ge, ep);
        }
    }
    /// <summary>
    /// Every mission sees the event first. Only while the game is in INIT state are screens opened:
    /// the complete-mission screen for a PE_COMPLETEMISSION event, and then the start screen for
    /// any event.
    /// </summary>
    public void OnPlayerEvent(PlayerEventParam ep)
    {
        for(int i=0;i<missionInstances.Count;++i)
        {
            RoDMission its = missionInstances[i];
            its.OnPlayerEvent(ep);
        }
        if (SingletonBehaviour<GameController>.Instance().GetCurrentGameState() == GameController.eGameState.INIT)
        {
            if (ep.pe == RoDPlayerEvent.PE_COMPLETEMISSION)
            {
                UIMissions.ShowCompeleteMissionScreen();
            }
            UIMissions.ShowStartScreen();
        }
        
    }
    /// <summary>
    /// Returns the live internal list, not a copy, so a caller that changes it changes the staged
    /// set.
    /// </summary>
    public List<RoDMission> GetStageMissions()
    {
        return stageMissions;
    }
    /// <summary>
    /// Also the live list; StageMissions clears it.
    /// </summary>
    public List<RoDMission> GetNewMissions()
    {
        return newMissions;
    }
    /// <summary>
    /// Builds a new list on each call from the missions whose state is MS_CURRENT, in load order.
    /// It can differ from the staged list.
    /// </summary>
    public List<RoDMission> GetCurrentMissions()
    {
        List<RoDMission> currents = new List<RoDMission>();
        List<RoDMission>.Enumerator its = missionInstances.GetEnumerator();
        while(its.MoveNext())
        {
            if(its.Current.GetState()==RoDMission.RoDMissionState.MS_CURRENT)
            {
                currents.Add(its.Current);
            }
        }

        return currents;
    }
    /// <summary>
    /// Does nothing when three missions are already in MS_CURRENT state or when no mission is in
    /// the pool.
    /// </summary>
    public void PickNewMission()
    {
        if (numberCurrentMissions() < _maximumCurrentMissions)
        {
            RoDMission pool = randPoolMissions();
            if(pool!=null)
            {
                pool.Pick();
                newMissions.Add(pool);
            }
        }
    }
    /// <summary>
    /// The order matters. Missions must exist before OnInit, and initCurrentMissions reads mission
    /// states, so it runs after parsing and OnInit.
    /// </summary>
    public void Init()
    {
        if (!_initialized)
        {
            InstantiateMissions();
            initMissions();
            initCurrentMissions();
            _initialized = true;
        }
    }
    /// <summary>
    /// Walks the enum from MID_REVIVECHARACTER to MID_BHITNOCOIN by stepping its integer value and
    /// compares names exactly. Any text outside that range, or differing in case, yields
    /// MID_INVALID.
    /// </summary>
    private RoDMissionID _str2mid(string strMissionID)
    {
        for(RoDMissionID id = RoDMissionID.MID_REVIVECHARACTER; id<=RoDMissionID.MID_BHITNOCOIN; ++id)
        {
            if(strMissionID==id.ToString())
            {
                return id;
            }
        }
        return RoDMissionID.MID_INVALID;
    }
    /// <summary>
    /// Same name search over PE_COIN through PE_MCOIN2, with PE_INVALID when nothing matches.
    /// </summary>
    private RoDPlayerEvent _str2pe(string spe)
    {
        for(RoDPlayerEvent pe = RoDPlayerEvent.PE_COIN; pe <= RoDPlayerEvent.PE_MCOIN2; ++pe)
        {
            if(spe==pe.ToString())
            {
                return pe;
            }
        }
        return RoDPlayerEvent.PE_INVALID;
    }
    /// <summary>
    /// Exact, case-sensitive match on three names. Any other text, including an empty string, maps
    /// to MC_INVALID.
    /// </summary>
    private RoDMission.RoDMissionCategory _str2category(string mcate)
    {
        switch(mcate)
        {
            case "MC_SKILL": return RoDMission.RoDMissionCategory.MC_SKILL;
            case "MC_PURCHASE": return RoDMission.RoDMissionCategory.MC_PURCHASE;
            case "MC_TIME": return RoDMission.RoDMissionCategory.MC_TIME;
            default: return RoDMission.RoDMissionCategory.MC_INVALID;
        }
    }
    /// <summary>
    /// Chooses the mission subclass from the raw ID text by exact comparison. An unknown ID gets a
    /// plain RoDMission instead of failing.
    /// </summary>
    private RoDMission createMissionInstance(string mid)
    {
        if (mid == "MID_SCORE")
        {
            return new RoDMScore();
        }
        if (mid == "MID_ROBOTDOG")
        {
            return new RoDMRobotDog();
        }
        if (mid == "MID_CLOSEBRUSHWITHLASER")
        {
            return new RoDMCloseBrushWithLaser();
        }
        if (mid == "MID_CLOSEBRUSHWITHFIRE")
        {
            return new RoDMCloseBrushWithFireBall();
        }
        if (mid == "MID_BEATROOM_BOTANICALGARDEN")
        {
            return new RoDMBeatBotanicalGarden();
        }
        if (mid == "MID_BEATROOM_ZIPLINE")
        {
            return new RoDMBeatRoomZipLine();
        }
        if (mid == "MID_BEATROOM_BEE")
        {
            return new RoDMBeatRoomBee();
        }
        if (mid == "MID_SKIPOVERBARREL")
        {
            return new RoDMSkipOverBarrel();
        }
        if (mid == "MID_SWIMBETWEENPIRANHA")
        {
            return new RoDMSwimBetweenPiranha();
        }
        if (mid == "MID_GETALLCOINSINBOXING")
        {
            return new RoDMGetAllCoinsInBoxing();
        }
        if (mid == "MID_HITEDGESBOXINGRING")
        {
            return new RoDMHitEdgesBoxingRing();
        }
        if (mid == "MID_STAYPANICONBALL")
        {
            return new RoDMStayPanicOnBall();
        }
        if (mid == "MID_NONETENTACLESAGITATED")
        {
            return new RoDMNoneTentaclesAgitated();
        }
        if (mid == "MID_SILVERCOIN")
        {
            return new RoDMSilverCoin();
        }
        if (mid == "MID_GOLDCOIN")
        {
            return new RoDMGoldCoin();
        }
        if (mid == "MID_BEATROOMSCONSECUTIVELY")
        {
            return new RoDMBeatRooms();
        }
        if (mid == "MID_EXACTNUMBEROFCOINS")
        {
            return new RoDMExactNumberCoins();
        }
        if (mid == "MID_OUTOFWATER")
        {
            return new RoDMOutOfWater();
        }
        if (mid == "MID_SHOTTOBREAKDOOR")
        {
            return new RoDMShotToBreakDoor();
        }
        if (mid == "MID_BREAKDOORWHILEMIDAIR")
        {
            return new RoDMBreakDoorWhileMidAir();
        }
        if (mid == "MID_BEATSAMEROOM")
        {
            return new RoDMBeatSameRoom();
        }
        if (mid == "MID_HITNOCOIN")
        {
            return new RoDMBHitNoCoin();

        }
        return new RoDMission();
    }
    /// <summary>
    /// Parses every Mission child of the root. A Mission without an ID element is skipped. Each tag
    /// reads the text of its first child, so an empty tag throws on null. The numeric tags use
    /// int.Parse and float.Parse, which throw on bad text; the float tags use the invariant culture.
    /// Unknown tags are ignored.
    /// </summary>
    private void InstantiateMissions()
    {
        XmlDocument xdoc = new XmlDocument();
        // LoadXml throws XmlException on malformed text.
        xdoc.LoadXml(MissionXML.text);

        XmlNode root = xdoc.DocumentElement as XmlNode;


        // Only direct children of the root are read, and the name test skips comments and any
        // element not named Mission.
        foreach (XmlNode nChild in root.ChildNodes)
        {
            if (nChild.Name != "Mission")
            {
                continue;
            }
            XmlNode nChildID = nChild.SelectSingleNode("ID");
            if (nChildID == null)
            {
                continue;
            }
            // The ID text picks the concrete class before any other tag is applied. Subclass-only
            // tags such as Distance therefore find their target wherever ID sits among its
            // siblings.
            string mid = nChildID.FirstChild.Value;
            RoDMission m = createMissionInstance(mid);
            // Child tags are applied in document order, so a repeated tag overwrites the value set
            // earlier.
            IEnumerator etor = nChild.ChildNodes.GetEnumerator();
            while (etor.MoveNext())
            {
                XmlNode n = etor.Current as XmlNode;
                if (n.Name.Equals("ID"))
                {
                    // The ID is also mapped to the enum. An ID outside the searched range gets the
                    // subclass above but MID_INVALID here.
                    m._missionID = _str2mid(n.FirstChild.Value);
                }
                else if (n.Name.Equals("Desc"))
                {
                    m._missionParams._goal.desc = n.FirstChild.Value;
                }
                else if (n.Name.Equals("Category"))
                {
                    m._missionParams._category = _str2category(n.FirstChild.Value);
                }
                else if (n.Name.Equals("Goal"))
                {
                    IEnumerator eg = n.ChildNodes.GetEnumerator();
                    while (eg.MoveNext())
                    {
                        XmlNode sn = eg.Current as XmlNode;
                        if (sn.Name.Equals("PlayerEvent"))
                        {
                            m._missionParams._goal.playerEvent = _str2pe(sn.FirstChild.Value);
                        }
                        else if (sn.Name.Equals("Min"))
                        {
                            m._missionParams._goal.minint = int.Parse(sn.FirstChild.Value);
                        }
                        else if (sn.Name.Equals("Max"))
                        {
                            m._missionParams._goal.maxint = int.Parse(sn.FirstChild.Value);
                        }
                        else if (sn.Name.Equals("MinF"))
                        {
                            m._missionParams._goal.minf = float.Parse(sn.FirstChild.Value, CultureInfo.InvariantCulture);
                        }
                        else if (sn.Name.Equals("MaxF"))
                        {
                            m._missionParams._goal.maxf = float.Parse(sn.FirstChild.Value, CultureInfo.InvariantCulture);
                        }
                        else if (sn.Name.Equals("MinY"))
                        {
                            m._missionParams._goal.miny = int.Parse(sn.FirstChild.Value);
                        }
                        else if (sn.Name.Equals("MaxY"))
                        {
                            m._missionParams._goal.maxy = int.Parse(sn.FirstChild.Value);
                        }
                        else if(sn.Name.Equals("LimitRuns"))
                        {
                            m._missionParams._goal.runs = int.Parse(sn.FirstChild.Value);
                        }
                        else if(sn.Name.Equals("SpecificCharacterID"))
                        {
                            m._missionParams._goal.specificChaID = int.Parse(sn.FirstChild.Value);
                        }
                        else if(sn.Name.Equals("SpecificRoomID"))
                        {
                            m._missionParams._goal.specificRoomID = int.Parse(sn.FirstChild.Value);
                        }
                        else if(sn.Name.Equals("Distance"))
                        {
                            // Distance and LastingTime reach only the two close-brush subclasses.
                            // For any other mission both casts give null and the parsed value is
                            // dropped.
                            RoDMCloseBrushWithLaser cbwl = m as RoDMCloseBrushWithLaser;
                            if (cbwl != null)
                            {
                                cbwl.Distance = float.Parse(sn.FirstChild.Value, CultureInfo.InvariantCulture);
                            }
                            RoDMCloseBrushWithFireBall cbwf = m as RoDMCloseBrushWithFireBall;
                            if (cbwf != null)
                            {
                                cbwf.Distance = float.Parse(sn.FirstChild.Value, CultureInfo.InvariantCulture);
                            }
                        }
                        else if(sn.Name.Equals("LastingTime"))
                        {
                            RoDMCloseBrushWithLaser cbwl = m as RoDMCloseBrushWithLaser;
                            if (cbwl != null)
                            {
                                cbwl.LastingTime = float.Parse(sn.FirstChild.Value, CultureInfo.InvariantCulture);
                            }
                            RoDMCloseBrushWithFireBall cbwf = m as RoDMCloseBrushWithFireBall;
                            if (cbwf != null)
                            {
                                cbwf.LastingTime = float.Parse(sn.FirstChild.Value, CultureInfo.InvariantCulture);
                            }
                        }
                        else
                        {

                        }
                    }
                }
                else if (n.Name.Equals("Reward"))
                {
                    IEnumerator er = n.ChildNodes.GetEnumerator();
                    while (er.MoveNext())
                    {
                        XmlNode en = er.Current as XmlNode;
                        // NumKeys is the only reward tag read; other tags are ignored.
                        if (en.Name.Equals("NumKeys"))
                        {
                            m._missionParams._reward.numKeys = int.Parse(en.FirstChild.Value);
                        }
                        else
                        {

                        }
                    }
                }
                else if (n.Name.Equals("CooldownPeriod"))
                {
                    IEnumerator ec = n.ChildNodes.GetEnumerator();
                    while (ec.MoveNext())
                    {
                        XmlNode en = ec.Current as XmlNode;
                        // This tag is spelled NumCompleteMissions, while ActiveConditions uses
                        // NumberCompleteMissions. A tag under the other spelling falls into the
                        // empty branch.
                        if (en.Name.Equals("NumCompleteMissions"))
                        {
                            m._missionParams._cooldownPeriod.numMissionsToBeCleared = int.Parse(en.FirstChild.Value);

                        }
                        else
                        {

                        }
                    }

                }
                else if (n.Name.Equals("ActiveConditions"))
                {
                    IEnumerator eactive = n.ChildNodes.GetEnumerator();
                    while (eactive.MoveNext())
                    {
                        XmlNode en = eactive.Current as XmlNode;
                        if (en.Name.Equals("UnlockRoomID"))
                        {
                            int rmID = int.Parse(en.FirstChild.Value);
                            m._missionParams._activeRequirs.unlockRoomID = rmID;
                        }
                        else if (en.Name.Equals("UnlockChaID"))
                        {

                            int rmID = int.Parse(en.FirstChild.Value);
                            m._missionParams._activeRequirs.requiredChaID = rmID;
                        }
                        else if (en.Name.Equals("NumberCompleteMissions"))
                        {
                            int nCompleteMissions = int.Parse(en.FirstChild.Value);
                            m._missionParams._activeRequirs.minCompleteMissions = nCompleteMissions;
                        }

                        else
                        {
                        }
                    }
                }
                else if (n.Name.Equals("Other"))
                {
                    IEnumerator eother = n.ChildNodes.GetEnumerator();
                    while (eother.MoveNext())
                    {
                        XmlNode on = eother.Current as XmlNode;
                        if (on.Name.Equals("MissionIconID"))
                        {
                            m._missionParams._other.iconID = int.Parse(on.FirstChild.Value);
                            
                        }
                        else
                        {
                        }
                    }

                }


                else
                {

                }
           
            }
            // Runs once per mission after all of its tags are applied, so it sees the full
            // parameters. The mission is then kept even when its ID mapped to MID_INVALID.
            m.CheckActivability();
            missionInstances.Add(m);
        }

    }

    private RoDMission createMissionInstance(RoDMission mission)
    {
        return null;
    }
    /// <summary>
    /// Calls OnInit on every mission in load order. Init runs this between parsing and filling the
    /// current slots.
    /// </summary>
    private void initMissions()
    {
        List<RoDMission>.Enumerator its = missionInstances.GetEnumerator();
        while(its.MoveNext())
        {
            RoDMission m = its.Current;
            m.OnInit();
        }
    }
    /// <summary>
    /// Collects every MS_POOL mission and draws one uniformly. Random.Range with integers excludes
    /// the upper bound, so four pool missions give an index from 0 to 3. Returns null when the pool
    /// is empty.
    /// </summary>
    private RoDMission randPoolMissions()
    {
        List<RoDMission> poolMissions = new List<RoDMission>();
        poolMissions.Clear();
        List<RoDMission>.Enumerator its = missionInstances.GetEnumerator();
        while (its.MoveNext())
        {
            RoDMission m = its.Current;
            if (m.GetState() == RoDMission.RoDMissionState.MS_POOL)
            {
                poolMissions.Add(m);
            }
        }
        if (poolMissions.Count > 0)
        {
            int idx = UnityEngine.Random.Range(0, poolMissions.Count);
            RoDMission mission = poolMissions[idx];
            return mission;
        }
        return null;
    }
    /// <summary>
    /// n is the number of free slots: with one mission current, n = 3 - 1 = 2 draws. With three or
    /// more current, n is zero or negative and nothing is drawn. The loop stops early once the pool
    /// is empty.
    /// </summary>
    private void initCurrentMissions()
    {
        int n = _maximumCurrentMissions - numberCurrentMissions();
        if (n == 0)
        {
            return;
        }
        for (int i = 0; i < n; ++i)
        {
            RoDMission randpool = randPoolMissions();
            if (randpool == null)
                break;
            else
            {
                randpool.Current();
                stageMissions.Add(randpool);
            }
        }
    }

    /// <summary>
    /// Counts MS_CURRENT states across all loaded missions, not the size of the staged list.
    /// </summary>
    private int numberCurrentMissions()
    {
        int ret=0;

        List<RoDMission>.Enumerator its = missionInstances.GetEnumerator();
        while (its.MoveNext())
        {
            if (its.Current.GetState() == RoDMission.RoDMissionState.MS_CURRENT)
            {
                ret++;
            }
        }

        return ret;
    }

    /// <summary>
    /// Each frame, OnUpdate is forwarded by index to every mission. Before Init the list is empty
    /// and nothing happens.
    /// </summary>
    void Update()
    {
        for (int i = 0; i < missionInstances.Count; ++i)
        {
            RoDMission its = missionInstances[i];
            its.OnUpdate();

        }
    }

}
