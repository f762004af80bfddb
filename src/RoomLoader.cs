/*
 * Keeps a pool of room prefab instances and hands them out to build the level as a chain of rooms
 * placed end to end. LoadRoomAssets and UpdateRoomAssets decide which prefab names to cache,
 * against a capacity set by SetRoomCacheCount. LoadRoomAssetsAsync loads those names one at a
 * time, and OnAssetLoadComplete turns each into an inactive cached instance. LoadNextRoom picks a
 * name, waits until it is cached, and calls InnerLoadRoom, which may insert transition, reward and
 * transform rooms and moves the difficulty curve index forward. DestroyRoom hands instances back
 * by clearing m_used, so CreateRoom can reuse them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RoomLoader : SingletonBehaviour<RoomLoader> {
	/// <summary>
	/// One cached instance of a prefab; one prefab name can have several entries, one per instance.
	/// </summary>
	private class RoomCacheInfo {
		/// <summary>
		/// Source asset, kept so CreateRoom can make another instance when every existing one is in
		/// use.
		/// </summary>
		public Object m_asset;
		/// <summary>
		/// True while the instance is out in the level; CreateRoom sets it and DestroyRoom clears
		/// it.
		/// </summary>
		public bool m_used;
		public GameObject m_cache;

		public string m_prefabName = string.Empty;
	}


	public delegate void LoadRoomAssetsCompletedCallback();
	public delegate void ProgressCallback (int percentage);
	public delegate void LoadCompletedCallback ();
	/// <summary>
	/// Reward room sequence: a transition room is inserted (LOADED), the player enters it
	/// (ENTERED), the next room built is the reward room, and the state goes back to INIT once a
	/// reward room is active.
	/// </summary>
	private enum RewardRoomCondition
	{
		INIT,
		LOADED_TRANSITIONROOM,
		ENTERED_TRANSITIONROOM
	}
	private const string kRoomResourcesDir = "Rooms/";
	private const string kMainRoomName = "MainRoom";
	private const string kTransformRoomName = "TransformRoom";
	private const string kTransitionRoomName = "TransitionRoom";
	private const string kRewardRoomName = "RewardRoom";

	/// <summary>
	/// Transform, transition and reward rooms are cached as well, so every capacity is stored with
	/// these three added.
	/// </summary>
	private const int kOtherRoomCacheCount = 3;
	//Transformation Room (1) + Transition Room (1) + Reward Room (1)
	private const int kMinRoomCacheCount = 2;
	//At least two rooms are needed
	private const int kMaxRoomCacheCount = 20;
	//Updated manually

	private const int TUTORIAL_ROOM_ID = 16;

	public bool IsShowLoadingInfo = false;
	/// <summary>
	/// Total capacity including the three fixed rooms; defaults to 20 + 3 = 23.
	/// </summary>
	private int m_roomCacheCount = kMaxRoomCacheCount + kOtherRoomCacheCount;
	private Room m_mainRoom = null;
	private Room m_activeRoom = null;
	private Room m_nextRoom = null;
	/// <summary>
	/// Last room placed in the chain; m_nextRoomPos is where the room after it will start.
	/// </summary>
	private Room m_tailRoom = null;
	private TransformRoom m_transformRoom = null;
	private Vector2 m_nextRoomPos = Vector2.zero;

	[SerializeField]
	public int m_difficultyCurveNextIndex = 0;
	/// <summary>
	/// Curve data of the last room built; InnerLoadRoom compares against it to decide whether a
	/// transition room goes in.
	/// </summary>
	private DifficultyCurve.Data m_prevDifficultyCurveData = null;

	[SerializeField]
	private int m_transtionRoomLoadedCount = 0;

	/// <summary>
	/// Moved forward by InnerLoadRoom and SetActiveRoom, and reset by InnerLoadRoom and Init.
	/// </summary>
	private RewardRoomCondition m_rewardRoomCondition = RewardRoomCondition.INIT;

	/// <summary>
	/// Every Room handed out by CreateRoom, so DestroyLoadedRoom can return them all to the cache.
	/// </summary>
	private List<Room> m_loadedRoom = new List<Room>();
	private List<Room> m_enteredRoom = new List<Room>();

	private List<RoomCacheInfo> m_cachedRooms = new List<RoomCacheInfo>();

	/// <summary>
	/// Prefab names waiting to be cached, used as a backlog by UpdateRoomAssets; duplicates are
	/// rejected by AddPendingCacheRoom.
	/// </summary>
	private List<string> m_pendingCacheRooms = new List<string>();

	public string nextTargetRoom = string.Empty;
	/// <summary>
	/// Inactive cached instances are parked at this position under the loader.
	/// </summary>
	private Vector3 kRoomCachePosition = new Vector3(-1000.0f, 0f, 0f);

	//=========================================================================
	//FUNCTIONS
	//=========================================================================

	public bool Init () {
		// Resets only the difficulty and reward state plus the room order; cached instances and
		// placed rooms stay as they are, and the result is always true.
		m_difficultyCurveNextIndex = 0;
		m_prevDifficultyCurveData = null;

		SingletonBehaviour<RoomOrderLogic>.Instance().Init();

		m_rewardRoomCondition = RewardRoomCondition.INIT;
		m_transtionRoomLoadedCount = 0;

		return true;
	}

	/// <summary>
	/// The requested count is clamped to kMinRoomCacheCount..kMaxRoomCacheCount before the three
	/// fixed rooms are added back in.
	/// </summary>
	public void SetRoomCacheCount(int count) {
		m_roomCacheCount = count;
		m_roomCacheCount += kOtherRoomCacheCount;
		
		// Example: a count of 1 gives 4, which is raised to 5 and read back as 2; a count of 30
		// gives 33, which is lowered to 23 and read back as 20.
		if (m_roomCacheCount < kMinRoomCacheCount + kOtherRoomCacheCount) {
			m_roomCacheCount = kMinRoomCacheCount + kOtherRoomCacheCount;
		}else if (m_roomCacheCount > kMaxRoomCacheCount + kOtherRoomCacheCount) {
			m_roomCacheCount = kMaxRoomCacheCount + kOtherRoomCacheCount;
		}
	}

	public int GetRoomCacheCount() {
		return m_roomCacheCount - kOtherRoomCacheCount;
	}

	public int GetMinRoomCacheCount() {
		return kMinRoomCacheCount;
	}

	public int GetMaxRoomCacheCount() {
		return kMaxRoomCacheCount;	
	}
	
	public int GetTransitionRoomLoadedCount(){
		return m_transtionRoomLoadedCount;
	}

	/// <summary>
	/// Fits the cache to the unlocked rooms. Returns true when an asynchronous load was started, in
	/// which case callback runs later from the coroutine; otherwise callback runs right away.
	/// </summary>
	public bool LoadRoomAssets (LoadRoomAssetsCompletedCallback callback){
		List<RoomManager.RoomInfo> roomList = Singleton<RoomManager>.Instance().GetRoomList();
		if (roomList.Count <= 0) {
			Debug.LogError("RoomLoader, LoadRoomAssets:  Room List is null");
			return false;
		}
		
		// The three fixed rooms are loaded only when they have no cache entry.
		if (!IsAssetLoaded(kTransformRoomName)) {
			SingletonBehaviour<ResourceManager>.Instance().Load(kRoomResourcesDir, kTransformRoomName, OnAssetLoadComplete);
		}
		if (!IsAssetLoaded(kTransitionRoomName)) {
			SingletonBehaviour<ResourceManager>.Instance().Load(kRoomResourcesDir, kTransitionRoomName, OnAssetLoadComplete);
		}
		if (!IsAssetLoaded(kRewardRoomName)) {
			SingletonBehaviour<ResourceManager>.Instance().Load(kRoomResourcesDir, kRewardRoomName, OnAssetLoadComplete);
		}

		
		// Locked rooms are removed, including instances in use and duplicates, and dropped from
		// the backlog. Unlocked rooms that are not cached yet become load candidates.
		bool hasUnloadedAsset = false;
		List<string> pendingLoadRooms = new List<string>();
		for (int i = 0; i < roomList.Count; ++i) {
			RoomManager.RoomInfo roomInfo = roomList[i];
			if (!roomInfo.m_isUnlocked) {
				//Remove asset
				if (RemoveAsset(roomInfo.m_prefabName, true, true)) {
					hasUnloadedAsset = true;
				}
				RemovePendingCacheRoom(roomInfo.m_prefabName);
				continue;
			}
			if (IsAssetLoaded(roomInfo.m_prefabName)){
				continue;
			}
			pendingLoadRooms.Add (roomInfo.m_prefabName);
		}
		//Force add pending cache list, if there are only one unlocked room, or none of unlocked room hasn't been cached.
		if (m_cachedRooms.Count == kOtherRoomCacheCount && pendingLoadRooms.Count == 1) {
			// With only the fixed rooms cached and a single candidate, the name is queued twice so
			// two instances of it get loaded.
			pendingLoadRooms.Add(pendingLoadRooms[0]);
		}else if (m_cachedRooms.Count == 1 + kOtherRoomCacheCount && pendingLoadRooms.Count == 0) {
			// With one regular room cached and no candidates, a second instance of that same room
			// is queued.
			pendingLoadRooms.Add(m_cachedRooms[kOtherRoomCacheCount].m_prefabName);				
		}else if (m_cachedRooms.Count >= kMinRoomCacheCount + kOtherRoomCacheCount && pendingLoadRooms.Count > 0) {
			// Otherwise, with enough rooms cached and new candidates arriving, surplus copies of
			// one prefab are dropped to make space.
			RemoveDuplicateAssets();
		}
		
		//Compare assets counts
		bool isNeedLoadAssets = false;
		// Free slots. Example: capacity 23 with 13 entries gives 10; with 14 candidates, 4 random
		// names go to the backlog and 10 are loaded.
		int needLoadCount = m_roomCacheCount - m_cachedRooms.Count;
		if (needLoadCount > 0) {
			int retainedCount = pendingLoadRooms.Count - needLoadCount;
			while (retainedCount-- > 0) {
				int index = Random.Range(0, pendingLoadRooms.Count);
				AddPendingCacheRoom(pendingLoadRooms[index]);
				pendingLoadRooms.RemoveAt(index);
			}
			if (pendingLoadRooms.Count > 0) {
				// The coroutine calls UnloadUnusedAssets itself, so the direct call below is not
				// needed in this case.
				hasUnloadedAsset = false;
				isNeedLoadAssets = true;
				StartCoroutine(LoadRoomAssetsAsync(pendingLoadRooms, 0.0f, new ResourceManager.AssetLoadCompletedCallback(OnAssetLoadComplete), callback));
			}
		}else {
			// No free slots: every candidate goes to the backlog. If the cache is over capacity,
			// that many random unused regular rooms are deleted and put in the backlog too; for
			// example capacity 8 with 10 entries deletes 2.
			while (pendingLoadRooms.Count > 0) {
				AddPendingCacheRoom(pendingLoadRooms[0]);
				pendingLoadRooms.RemoveAt(0);
			}
			List<string> usedRooms = GetCachedButNotUsedRoomNames();
			needLoadCount = -needLoadCount;
			while (needLoadCount-- > 0 && usedRooms.Count > 0) {
				int index = Random.Range(0, usedRooms.Count);
				DeleteCache(usedRooms[index]);
				AddPendingCacheRoom(usedRooms[index]);
				usedRooms.RemoveAt(index);
			}
		}

		if (!isNeedLoadAssets){
			if (callback != null){
				callback();
				UpdateDebugInfo();
			}
		}
		if (hasUnloadedAsset) {
			SingletonBehaviour<ResourceManager>.Instance().UnloadUnusedAssets();
		}
		return isNeedLoadAssets;
	}

	/// <summary>
	/// Loads the names one after another. Each load completion removes its name (one occurrence, so
	/// a name listed twice loads twice), creates the cache entry through assetCallBack, and stops
	/// one loading screen.
	/// </summary>
	private IEnumerator LoadRoomAssetsAsync(List<string> roomList, float interval, ResourceManager.AssetLoadCompletedCallback assetCallBack, LoadRoomAssetsCompletedCallback callback){
		if (roomList == null || roomList.Count <= 0) {
			yield return null;
		}
		SingletonBehaviour<ResourceManager>.Instance ().UnloadUnusedAssets ();
		
		int totalCount = roomList.Count;
		int curCount = 0;
		
		UILoading uiLoading = null;
		// StartLoading is called once per room, which matches the one StopLoading call made in
		// each load completion.
		for (int i = 0; i < totalCount; ++i) {
			uiLoading = SingletonBehaviour<GameController>.Instance().StartLoading();
		}
		uiLoading.ClearProgress();
		
		bool isLoading = false;
		// isLoading keeps only one LoadAsync call in flight; the loop waits a frame at a time
		// until the completion clears it.
		while (roomList.Count > 0) {
			while (isLoading) {
				yield return null;
			}
			
			if (roomList.Count <= 0) {
				break;
			}
			
			isLoading = true;
			++curCount;
			string name = roomList[0];

			SingletonBehaviour<ResourceManager>.Instance().LoadAsync(kRoomResourcesDir, name, interval, 
							delegate(string dir, string prefabName, Object asset) {
								isLoading = false;
								// Remove drops only the first occurrence, so a duplicated name
								// stays for the next pass.
								roomList.Remove(prefabName);
								RemovePendingCacheRoom(prefabName);
								
								if (assetCallBack != null) {
									assetCallBack(dir, prefabName, asset);
								}
								SingletonBehaviour<GameController>.Instance().StopLoading();
								}, null);

			if (uiLoading) {
				uiLoading.SetProgress(string.Empty, curCount, totalCount);
			}
		}
		
		//UnLoad
		if (m_cachedRooms.Count > kMinRoomCacheCount + kOtherRoomCacheCount) {
			if (RemoveDuplicateAssets()) {
				SingletonBehaviour<ResourceManager>.Instance ().UnloadUnusedAssets ();
			}
		}
		
		// The room order logic is set up again after the cache contents change, before the caller
		// is told.
		SingletonBehaviour<RoomOrderLogic>.Instance().Init();
		
		if (callback != null) {
			callback();
		}
		UpdateDebugInfo();
	}

	private void UpdateDebugInfo() {
	}
	
	/// <summary>
	/// The names skip the three fixed rooms, and each is followed by ", ", the last one too.
	/// </summary>
	public int GetCachedRoomNames(out string roomNames) {
		roomNames = string.Empty;
		
		for (int i = 0; i < m_cachedRooms.Count; ++i) {
			if (IsOtherRoom(m_cachedRooms[i].m_prefabName)) {
				continue;
			}
			roomNames += m_cachedRooms[i].m_prefabName + ", ";
		}
		// The count subtracts the three fixed-room entries from the total number of entries.
		return m_cachedRooms.Count - kOtherRoomCacheCount;
	}
	
	private bool IsOtherRoom(string roomName) {
		return (roomName == kTransformRoomName ||
		        roomName == kTransitionRoomName ||
		        roomName == kRewardRoomName);
	}
	
	public int GetPendingCacheRoomNames(out string roomNames) {
		roomNames = string.Empty;
		
		for (int i = 0; i < m_pendingCacheRooms.Count; ++i) {
			roomNames += m_pendingCacheRooms[i] + ", ";
		}
		return m_pendingCacheRooms.Count;
	}
	
	/// <summary>
	/// Ignores names already in the backlog.
	/// </summary>
	private void AddPendingCacheRoom(string roomName) {
		if (m_pendingCacheRooms.Contains(roomName)) {
			return;
		}
		
		m_pendingCacheRooms.Add(roomName);
	}
	
	private void RemovePendingCacheRoom(string roomName) {
		m_pendingCacheRooms.Remove(roomName);
	}

	/// <summary>
	/// Regular rooms with at least one cached instance not in use; a name appears once per such
	/// instance.
	/// </summary>
	private List<string> GetCachedButNotUsedRoomNames() {
		List<string> cachedButNotUsedRoom = new List<string>();
		for (int i = 0; i < m_cachedRooms.Count; ++i) {
			if (IsOtherRoom(m_cachedRooms[i].m_prefabName)) {
				continue;
			}
			if (m_cachedRooms[i].m_used) {
				continue;
			}
			cachedButNotUsedRoom.Add(m_cachedRooms[i].m_prefabName);
		}
		return cachedButNotUsedRoom;
	}
	
	//When the player revive and game over, should update the room cache.
	//This may make a little chagne on the continuity of room creation,
	//because the cache is going to be reloaded.
	public void UpdateRoomAssets(LoadRoomAssetsCompletedCallback callback) {
		// With an empty backlog, nothing changes and the callback runs at once.
		if (m_pendingCacheRooms.Count <= 0) {
			if (callback != null) {
				callback();
			}
			return;
		}
		
		// Entered rooms are returned to the cache first, so their instances count as not used
		// below.
		DestroyEnteredRoom();
		
		//Find usedrooms, but not using
		List<string> cachedButNotUsedRooms = GetCachedButNotUsedRoomNames();
		List<string> removedList = new List<string>();
		List<string> loadedList = new List<string>();
		// Swaps one for one: each round deletes one random unused cached room and takes one random
		// name from the backlog, until either list runs out.
		while (cachedButNotUsedRooms.Count > 0 && m_pendingCacheRooms.Count > 0) {
			int index = Random.Range(0, cachedButNotUsedRooms.Count);
			string removedPrefabName = cachedButNotUsedRooms[index];
			cachedButNotUsedRooms.RemoveAt(index);
			
			removedList.Add(removedPrefabName);
			DeleteCache(removedPrefabName);		//delete prefab, and readd to pending list
			
			index = Random.Range(0, m_pendingCacheRooms.Count);
			string loadedPrefabName = m_pendingCacheRooms[index];
			RemovePendingCacheRoom(loadedPrefabName);
			loadedList.Add(loadedPrefabName);
		}
		// Deleted names go back into the backlog so they can be cached again in a later swap.
		m_pendingCacheRooms.AddRange(removedList);
		
		if (loadedList.Count > 0) {
			// The 0.33 passed here is handed to ResourceManager.LoadAsync as the interval for each
			// load.
			StartCoroutine(LoadRoomAssetsAsync(loadedList, 0.33f, new ResourceManager.AssetLoadCompletedCallback(OnAssetLoadComplete), callback));
		}
		else {
			if (callback != null) {
				callback();
			}
			SingletonBehaviour<ResourceManager>.Instance().UnloadUnusedAssets();
		}
	}	
	
	public void LoadMainRoomAsync (LoadCompletedCallback completedCallback){
		StartCoroutine (InnerLoadMainRoomAsync (completedCallback));
	}
	
	private IEnumerator InnerLoadMainRoomAsync (LoadCompletedCallback completedCallback) {
		// The main room is never cached. Once created, it is reused by activating it again,
		// because DestroyRoom only deactivates a MainRoom.
		if (m_mainRoom) {
			m_mainRoom.gameObject.SetActive(true);
			m_activeRoom = m_mainRoom;
			m_tailRoom = m_mainRoom;
			m_nextRoomPos = (Vector2)m_mainRoom.GetNextRoomPosition();

			if (completedCallback != null) {
				completedCallback();
			}
		}

		else {
			UILoading uiLoading = SingletonBehaviour<GameController>.Instance().StartLoading();
			uiLoading.ClearProgress();

			SingletonBehaviour<ResourceManager>.Instance().LoadAsync (kRoomResourcesDir, kMainRoomName, 0.0f, (string dir, string prefab, Object asset) => {
				// The instance is not parented under the loader and is not added to m_loadedRoom,
				// so DestroyLoadedRoom does not touch it.
				GameObject roomObj = Instantiate(asset) as GameObject;
				m_mainRoom = roomObj.GetComponent<Room>();
				
				m_activeRoom = m_mainRoom;
				m_tailRoom = m_mainRoom;
				m_nextRoomPos = (Vector2)m_mainRoom.GetNextRoomPosition();
				
				if (completedCallback != null) {
					 completedCallback();
				}

				SingletonBehaviour<GameController>.Instance().StopLoading();
			}, null);
		}



		yield return null;
	}

	public MainRoom GetMainRoom () {
		return m_mainRoom as MainRoom;
	}

	/// <summary>
	/// This deactivates the main room but keeps m_mainRoom, so LoadMainRoomAsync can show it again
	/// later.
	/// </summary>
	public void DestroyMainRoom () {
		if (m_mainRoom){
			DestroyRoom(m_mainRoom);
		}
	}


	//=========================================================================
	public TransformRoom GetTransformRoom () {
		return m_transformRoom;
	}
	//=========================================================================
	
	private string GetNextRoomName(){
		
		// Picks the name in priority order: the tutorial room while the tutorial sits between
		// MAKE_A_MINION and UNLOCK_NEW_ROOM and the main room is active, then a one-time
		// nextTargetRoom, then RoomOrderLogic.
		TutorialManager tutorialMan = SingletonBehaviour<TutorialManager>.Instance();
		if(tutorialMan != null &&
		   tutorialMan.IsTutorialFinished(TutorialManager.eEventSequence.MAKE_A_MINION) && 
		   !tutorialMan.IsTutorialFinished(TutorialManager.eEventSequence.UNLOCK_NEW_ROOM) && 
		   m_mainRoom == m_activeRoom)
		{
			SingletonBehaviour<GameController>.Instance().GetActiveRoom();
			{
				RoomManager.RoomInfo tutorialRoom = Singleton<RoomManager>.Instance().GetRoomInfo (TUTORIAL_ROOM_ID);
				if(tutorialRoom != null)
				{
					return tutorialRoom.m_prefabName;
				}
			}
		}
		
		// nextTargetRoom is cleared once it has been read, so it applies to a single room only.
		if (!string.IsNullOrEmpty (nextTargetRoom)) {
			string tempRoomName = nextTargetRoom;
			nextTargetRoom = string.Empty;
			
			return tempRoomName;
		}else {
			return SingletonBehaviour<RoomOrderLogic>.Instance ().GetRoomName ();
		}	
	}

	/// <summary>
	/// Null when nothing has been placed ahead of the active room.
	/// </summary>
	public Room GetTailRoom () {
		return m_tailRoom == m_activeRoom ? null : m_tailRoom;
	}

	public void LoadNextRoom (int roomCount = 1) {
		StartCoroutine (InnerLoadNextRoom (roomCount));
	}
	
	public IEnumerator InnerLoadNextRoom (int roomCount = 1) {
		// Each pass builds one room; a pass that finds no usable room logs an error and goes on to
		// the next.
		for (int i = 0; i < roomCount; ++i) {
			string strNextRoomName = GetNextRoomName();
			// When the chosen prefab is not cached, a random cached regular room that is not in
			// use takes its place. If every one is in use, any cached regular room is picked, and
			// CreateRoom makes another instance of it from the stored asset.
			if (!IsAssetLoaded (strNextRoomName)){
				//If the current room hasn't been loaded, Create other room
				List<string> notUsedRooms = GetCachedButNotUsedRoomNames ();
				if (notUsedRooms.Count <= 0) {
					//All cached rooms are in use, create another instance of a cached room
					for (int j = 0; j < m_cachedRooms.Count; ++j) {
						if (!IsOtherRoom(m_cachedRooms[j].m_prefabName)) {
							notUsedRooms.Add(m_cachedRooms[j].m_prefabName);
						}
					}
				}
				if (notUsedRooms.Count <= 0) {
					Debug.LogError("RoomLoader, LoadNextRoom: no cached room available for " + strNextRoomName);
					continue;
				}
				int index = Random.Range (0, notUsedRooms.Count);
				strNextRoomName = notUsedRooms[index];
			}
			// Lookup is by prefab name; a name unknown to RoomManager skips this room.
			RoomManager.RoomInfo roomInfo = Singleton<RoomManager>.Instance().GetRoomInfo(strNextRoomName);
			if (roomInfo == null) {
				Debug.LogError("RoomLoader, LoadNextRoom: " + strNextRoomName + " not found");
				continue;
			}
			
			UILoading uiLoading = SingletonBehaviour<GameController>.Instance().StartLoading();
			uiLoading.ClearProgress();
			uiLoading.SetProgress(string.Empty);
			
			// Checks once per frame, so a room still being loaded by LoadRoomAssetsAsync is placed
			// as soon as its cache entry appears.
			while (true) {
				if (IsAssetLoaded(roomInfo.m_prefabName)) {
					break;
				}
				yield return new WaitForEndOfFrame();
			}
			
			InnerLoadRoom (roomInfo);
			
			SingletonBehaviour<GameController>.Instance().StopLoading();
		}
	}

	/// <summary>
	/// Adds one room at m_nextRoomPos. It may first add a transition room, may swap in the reward
	/// room, always adds a transform room, and then moves the tail and the next position forward.
	/// </summary>
	private void InnerLoadRoom (RoomManager.RoomInfo roomInfo) {
		DifficultyCurve.Data data = GetDifficultyCurveData();
		Room newTransitionRoom = null;

		// The reward room has been reached, so the sequence starts over from INIT.
		if (m_activeRoom as RewardRoom) {
			m_rewardRoomCondition = RewardRoomCondition.INIT;
		}
		
		// The player is inside the transition room, so this room is the reward room whatever
		// roomInfo asked for.
		if (m_rewardRoomCondition == RewardRoomCondition.ENTERED_TRANSITIONROOM){
			roomInfo = new RoomManager.RoomInfo ();
			roomInfo.m_prefabName = kRewardRoomName;
		}
		else if (m_prevDifficultyCurveData != null) {
			// The speed difference is rounded to two decimals before the comparison; for example
			// 1.254 - 1.0 becomes 0.25.
			float speed = float.Parse((data.GameSpeed - m_prevDifficultyCurveData.GameSpeed).ToString("f2"));
			if (speed >= SingletonBehaviour<DifficultyCurve>.Instance().JudgedSpeedUp) {
				// The transition room takes the current slot, and the real room is placed right
				// after it.
				newTransitionRoom = CreateRoom (kTransitionRoomName).GetComponent<Room>();
				newTransitionRoom.transform.position = m_nextRoomPos;
				newTransitionRoom.gameObject.SetActive(true);
				
				//new Room will be located at the end of the new tranisition room
				m_nextRoomPos = newTransitionRoom.GetNextRoomPosition();
				
				m_rewardRoomCondition = RewardRoomCondition.LOADED_TRANSITIONROOM;
				++ m_transtionRoomLoadedCount;
			}
		}

		// The parallax sorting layer is reset when a transition room goes in and moved to the next
		// layer otherwise.
		if (newTransitionRoom) {
			SortingLayerName.ResetSortingLayerNameParallax();
		} else {
			SortingLayerName.MoveToNextSortingLayerNameParallax();
		}

		RoomBase newRoom = LoadRoom (roomInfo, m_nextRoomPos);
		
		// When a transition room was added, it is the next room the player reaches.
		SetNextRoom(newTransitionRoom ? newTransitionRoom : newRoom);
		
		// Parenting the extra rooms to the new room keeps them together; DeleteCache later finds
		// them through GetComponentInChildren and returns them to the cache.
		if (newTransitionRoom != null) {
			newTransitionRoom.transform.parent = newRoom.transform;
		}

		// m_nextRoomPos has not moved yet here, so the transform room sits at the new room's
		// starting position.
		m_transformRoom = CreateRoom (kTransformRoomName).GetComponent<TransformRoom>();
		m_transformRoom.transform.parent = newRoom.transform;
		m_transformRoom.transform.position = m_nextRoomPos;
		m_transformRoom.gameObject.name = kTransformRoomName;
		m_transformRoom.gameObject.SetActive (true);

		// A reward room does not move the curve index forward, so the next regular room gets the
		// same curve entry.
		if (roomInfo.m_prefabName == kRewardRoomName) {
			m_prevDifficultyCurveData = data;
		} else {
			++m_difficultyCurveNextIndex;
			m_prevDifficultyCurveData = data;
		}

		m_tailRoom = newRoom;
		m_nextRoomPos = m_tailRoom.GetNextRoomPosition();
	}

	/// <summary>
	/// m_difficultyCurveNextIndex has not been increased yet at this point, so the room gets the
	/// same curve entry InnerLoadRoom read.
	/// </summary>
	private RoomBase LoadRoom (RoomManager.RoomInfo roomInfo, Vector3 position) {
		RoomBase room = CreateRoom(roomInfo.m_prefabName).GetComponent<RoomBase>();

		room.transform.position = position;
		room.gameObject.SetActive (true);

		room.SetRoomInfo (roomInfo);
		room.SetRoomID (roomInfo.m_index);
		room.SetDifficultyCurveData (GetDifficultyCurveData());

		return room;
	}

	public void SetActiveRoom (Room room) {
		m_activeRoom = room;

		// Entering the inserted transition room moves LOADED to ENTERED, so the next InnerLoadRoom
		// builds the reward room.
		if (m_activeRoom as TransitionRoom) {
			if (m_rewardRoomCondition == RewardRoomCondition.LOADED_TRANSITIONROOM){
				m_rewardRoomCondition = RewardRoomCondition.ENTERED_TRANSITIONROOM;
			}
		}
	}

	public void SetNextRoom (Room room) {
		m_nextRoom = room;
	}

	public Room GetActiveRoom () {
		return m_activeRoom;
	}

	public Room GetNextRoom () {
		return m_nextRoom;
	}

	/// <summary>
	/// Returns every placed room to the cache and starts the chain again right after the main room.
	/// </summary>
	public void Reload () {
		DestroyLoadedRoom();

		m_activeRoom = m_mainRoom;
		m_tailRoom = m_mainRoom;
		m_nextRoomPos = m_mainRoom.GetNextRoomPosition();

		LoadNextRoom(1);
	}

	/// <summary>
	/// Rebuilds the active room in place. Every placed room is returned, the curve index is wound
	/// back, and the room is loaded again at the active room's position.
	/// </summary>
	public void ReloadActiveRoom () {
		RoomManager roomMan = Helper.GetRoomManager();
		if(roomMan == null)
		{
			return;
		}
		
		// This also clears m_prevDifficultyCurveData, so the rebuilt room never gets a transition
		// room in front of it.
		DestroyLoadedRoom();

		// A non-reward room already placed ahead had increased the index too, so it is wound back
		// one extra step. Example: active built at 4 and tail at 5 leaves the index at 6; it goes
		// 6 to 5 to 4, and the rebuilt room reads entry 4.
		if (m_tailRoom != null && m_tailRoom != m_activeRoom) {
			if (m_tailRoom as RewardRoom) {}
			else {
				--m_difficultyCurveNextIndex;
			}
		}
		--m_difficultyCurveNextIndex;

		m_nextRoomPos = m_activeRoom.transform.position;

		int roomID = m_activeRoom.GetRoomID ();
		RoomManager.RoomInfo roomInfo = roomMan.GetRoomInfo (roomID);

		// Switching to LOADED for the call makes InnerLoadRoom build the active room's own prefab
		// instead of the reward room; ENTERED is then restored.
		if (m_rewardRoomCondition == RewardRoomCondition.ENTERED_TRANSITIONROOM) {
			m_rewardRoomCondition = RewardRoomCondition.LOADED_TRANSITIONROOM;
			InnerLoadRoom (roomInfo);
			m_rewardRoomCondition = RewardRoomCondition.ENTERED_TRANSITIONROOM;
		} else {
			InnerLoadRoom (roomInfo);
		}

		// InnerLoadRoom placed the rebuilt room as the tail, and it becomes the active room.
		m_activeRoom = m_tailRoom;
		m_activeRoom.Restart ();
		// The suffix stays until DestroyRoom renames the object back to "(Clone)".
		m_activeRoom.gameObject.name += "_Revived";
	}

	public void AddLoadedRoom (Room room) {
		m_loadedRoom.Add (room);
	}

	/// <summary>
	/// Entered rooms are cleared as well, on the basis that they are among the loaded rooms
	/// returned here.
	/// </summary>
	public void DestroyLoadedRoom () {
		for (int i = 0; i < m_loadedRoom.Count; ++i) {
			DestroyRoom (m_loadedRoom[i]);
		}

		m_loadedRoom.Clear ();
		// With no previous data, the next InnerLoadRoom skips the speed check and adds no
		// transition room.
		m_prevDifficultyCurveData = null;

		m_enteredRoom.Clear();
	}

	public void AddEnteredRoom (Room room) {
		m_enteredRoom.Add (room);
	}

	/// <summary>
	/// Rooms are returned through DestroyRoom, but they stay listed in m_loadedRoom.
	/// </summary>
	public void DestroyEnteredRoom () {
		for (int i = 0; i < m_enteredRoom.Count; ++i) {
			DestroyRoom (m_enteredRoom[i]);
		}
		m_enteredRoom.Clear ();
	}

	/// <summary>
	/// With fewer than three entered rooms nothing happens; otherwise rooms are dropped from the
	/// front until two remain, so 5 entered rooms lose the first 3.
	/// </summary>
	public void DestroyEnteredRoomAndKeepLast () {
		if (m_enteredRoom.Count < 3) return;

		do {
			Room room = m_enteredRoom[0];
			m_enteredRoom.RemoveAt (0);
			// A TransformRoom is only dropped from the list and is not returned to the cache here.
			if (room as TransformRoom) {
			} else {
				DestroyRoom (room);
			}
		} while (m_enteredRoom.Count > 2);
	}

	//=========================================================================

	public void SetDifficultyCurveIndex (int index) {
		m_difficultyCurveNextIndex = index;
	}

	/// <summary>
	/// The curve data is stamped with the index it was fetched for.
	/// </summary>
	private DifficultyCurve.Data GetDifficultyCurveData () {
		DifficultyCurve.Data difficultyCurveData = SingletonBehaviour<DifficultyCurve>.Instance().Get(m_difficultyCurveNextIndex);
		difficultyCurveData.Index = m_difficultyCurveNextIndex;

		return difficultyCurveData;
	}
	
	/// <summary>
	/// True when at least one cache entry with this name has an asset.
	/// </summary>
	public bool IsAssetLoaded (string prefabName) {
		if (m_cachedRooms.Find(
			delegate (RoomCacheInfo cacheInfo) {
				return (cacheInfo.m_prefabName == prefabName && cacheInfo.m_asset != null);
			}
		) == null) {
			return false;
		}
		return true;
	}
	
	private bool RemoveAsset (string prefabName, bool includeUsed = false, bool includeDuplicate = false) {
		return DeleteCache(prefabName, includeUsed, includeDuplicate);
	}
	
	/// <summary>
	/// For each entry, the first later entry with the same name adds that name once. Three copies
	/// of X queue two deletions and leave one; a copy that is in use is not deleted, because
	/// DeleteCache skips used entries.
	/// </summary>
	private bool RemoveDuplicateAssets () {
		bool retValue = false;
		List<string> duplicateRemoveList = new List<string>();
		
		for (int i = 0; i < m_cachedRooms.Count - 1; ++i) {
			if (m_cachedRooms[i] == null) {
				continue;
			}
			
			for (int j = i + 1; j < m_cachedRooms.Count; ++j) {
				if (m_cachedRooms[j] == null) {
					continue;
				}
				
				if (m_cachedRooms[j].m_prefabName != m_cachedRooms[i].m_prefabName) {
					continue;
				}
				duplicateRemoveList.Add(m_cachedRooms[j].m_prefabName);

				retValue = true;
				break;
			}
		}
		for (int i = 0; i < duplicateRemoveList.Count; ++i) {
			DeleteCache (duplicateRemoveList[i]);
		}
		return retValue;
	}
	
	/// <summary>
	/// A null asset is logged and creates no cache entry.
	/// </summary>
	private void OnAssetLoadComplete (string dir, string prefabName, Object asset) {
		if (asset == null) {
			Debug.LogError("RoomLoader, OnAssetLoadComplete: " + dir + prefabName + " asset is null");
			return;
		}
		CreateCache(prefabName, asset);
	}

	/// <summary>
	/// The new instance goes under the loader at kRoomCachePosition, inactive and not in use, and
	/// is added at the end of the cache list.
	/// </summary>
	private RoomCacheInfo CreateCache(string prefabName, Object asset) {
		GameObject cache = Instantiate(asset, kRoomCachePosition, Quaternion.identity) as GameObject;
		cache.transform.parent = transform;
		cache.SetActive(false);
	
		RoomCacheInfo roomCacheInfo = new RoomCacheInfo();
		roomCacheInfo.m_prefabName = prefabName;
		roomCacheInfo.m_asset = asset;
		roomCacheInfo.m_used = false;
		roomCacheInfo.m_cache = cache;
		
		m_cachedRooms.Add (roomCacheInfo);
		
		return roomCacheInfo;
	}

	/// <summary>
	/// Removes only the first unused entry with this name, unless includeUsed or includeDuplicate
	/// widens that. Each removed name is also taken out of the backlog.
	/// </summary>
	private bool DeleteCache(string prefabName, bool includeUsed = false, bool includeDuplicate = false) {
		bool retValue = false;
		List<RoomCacheInfo> deleteList = new List<RoomCacheInfo>();
		
		for (int i = 0; i < m_cachedRooms.Count; ++i) {
			RoomCacheInfo roomCacheInfo = m_cachedRooms[i];
			if (roomCacheInfo == null || roomCacheInfo.m_prefabName != prefabName) {
				continue;
			}
			if (!includeUsed && roomCacheInfo.m_used){
				continue;
			}
			
			// Transition and transform rooms parented into this instance are returned to the cache
			// first, so they are not destroyed along with it.
			TransitionRoom transitionRoom = roomCacheInfo.m_cache.GetComponentInChildren<TransitionRoom>();
			if (transitionRoom) {
				DestroyRoom (transitionRoom);
			}
			TransformRoom transformRoom = roomCacheInfo.m_cache.GetComponentInChildren<TransformRoom>();
			if (transformRoom) {
				DestroyRoom (transformRoom);
			}
			
			GameObject.Destroy (roomCacheInfo.m_cache);
			deleteList.Add (roomCacheInfo);
			RemovePendingCacheRoom(prefabName);
			retValue = true;
			
			if (!includeDuplicate) {
				break;
			}
		}
		// Entries are removed after the scan so the loop indexes are not shifted while it runs.
		for (int i = 0; i < deleteList.Count; ++i) {
			m_cachedRooms.Remove(deleteList[i]);
		}
		return retValue;
	}
	
	/// <summary>
	/// Destroys every cached instance; the backlog and rooms already placed are left alone.
	/// </summary>
	private void DeleteAllCache() {
		for (int i = 0; i < m_cachedRooms.Count; ++i) {
			GameObject.Destroy(m_cachedRooms[i].m_cache);
		}
		m_cachedRooms.Clear();		
	}
	
	/// <summary>
	/// Hands out the first unused cached instance of the prefab. If every instance is in use, a new
	/// one is made from the stored asset. The result is null when the name has no cache entry.
	/// </summary>
	private GameObject CreateRoom(string prefabName) {
		GameObject obj = null;
		Object asset = null;
		RoomCacheInfo roomCacheInfo = null;
		
		for (int i = 0; i < m_cachedRooms.Count; ++i) {
			roomCacheInfo = m_cachedRooms[i];
			if (roomCacheInfo == null || roomCacheInfo.m_prefabName != prefabName) {
				continue;
			}
			// A used entry gives up its asset in case no free instance turns up later in the list.
			if (roomCacheInfo.m_used) {
				asset = roomCacheInfo.m_asset;
			}else {
				roomCacheInfo.m_used = true;
				obj = roomCacheInfo.m_cache;
				break;
			}
		}
		
		if (obj == null && asset != null) {
			roomCacheInfo = CreateCache (prefabName, asset);
			if (roomCacheInfo != null) {
				roomCacheInfo.m_used = true;
				obj = roomCacheInfo.m_cache;
			}
		}
		
		if (obj != null) {
			// The instance is taken out from under the loader so it lives in the level, and it is
			// tracked for DestroyLoadedRoom.
			obj.transform.parent = null;
			Room room = obj.GetComponent<Room>();
			if (room) {
				AddLoadedRoom (room);
			}
			return obj;			
		}
		
		return null;
	}
	
	/// <summary>
	/// Returns a room to the cache by finding the entry whose instance is this object, clearing
	/// m_used, parenting it back under the loader and deactivating it.
	/// </summary>
	private void DestroyRoom(Room room) {
		if (room == null) {
			return;
		}
		
		// The main room is not cached, so it is only hidden.
		if (room as MainRoom) {
			room.gameObject.SetActive(false);
		}else {
			room.Reset();
			
			RoomManager.RoomInfo roomInfo = null;
			// The fixed-room checks come after the RoomBase lookup and override it, because those
			// rooms are cached under their constant names.
			if (room as RoomBase) {
				roomInfo = (room as RoomBase).GetRoomInfo();
			}
			if (room as TransformRoom) {
				roomInfo = new RoomManager.RoomInfo ();
				roomInfo.m_prefabName = kTransformRoomName;
			}
			if (room as TransitionRoom) {
				roomInfo = new RoomManager.RoomInfo ();
				roomInfo.m_prefabName = kTransitionRoomName;
			}
			if (room as RewardRoom) {
				roomInfo = new RoomManager.RoomInfo ();
				roomInfo.m_prefabName = kRewardRoomName;
			}
			
			for(int i = 0; i < m_cachedRooms.Count; ++i)
			{
				RoomCacheInfo info = m_cachedRooms[i];
				if(info == null)
				{
					continue;
				}
				if(info.m_prefabName != roomInfo.m_prefabName)
				{
					continue;
				}
				// The match is by instance as well as name, so only this room's own entry is freed
				// when a prefab has several copies.
				if(room.gameObject != info.m_cache)
				{
					continue;
				}
				info.m_used = false;
				room.transform.parent = transform;
				room.gameObject.SetActive(false);
				// The name goes back to the default clone form, which removes any "_Revived"
				// suffix.
				room.gameObject.name = roomInfo.m_prefabName + "(Clone)";
				break;
			}			
		}
	}
}
