/*
 * Builds and runs the character selection screen. On wake it clones a template cell for each
 * character the character manager lists, and it picks the first initially unlocked one as the
 * default selection. In Start it subscribes to coin and key change notifications. A cell click
 * goes through Click, which caches the selected cell and redraws the name, the level, the select
 * or revive button and the cheat button label. The select, unlock and lock actions change state in
 * the character manager, then call Click again with m_selectedCell cleared so the detail area
 * redraws. Coin, key and unlocked-count texts are read from shared singletons, not stored here.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UICharacters : MonoBehaviour {
	
	[SerializeField] private Text m_textKeyCount = null;
	[SerializeField] private Text m_textCoinCount = null;
	[SerializeField] private Text m_textInfo = null;

	[SerializeField] private Text m_textItemName = null;
	[SerializeField] private Text m_textItemLevel = null;

	[SerializeField] private GameObject m_btnSelect = null;
	[SerializeField] private Text m_textReviveCurrency = null;
	/// <summary>
	/// Gold price of a revive when no free revive is available; ClickBtnSelect also reports it to
	/// analytics as the purchase amount.
	/// </summary>
	[SerializeField] private int m_reviveCost = 0;
	[SerializeField] private GameObject m_btnCheatUnlock = null;
	/// <summary>
	/// True when the clicked character is locked, so the cheat button reads UNLOCK and
	/// ClickCheatUnlock unlocks; false gives LOCK and the lock path. Click sets it.
	/// </summary>
	private bool m_isCheatUnlock = true;



	/// <summary>
	/// Label inside m_btnSelect, cached in Awake; Click and ClickBtnSelect write Select, Selected
	/// or Revive into it.
	/// </summary>
	private Text m_textBtnSelect = null;

	/// <summary>
	/// Cell whose details are shown. Click ignores a repeat click on this cell, so callers set it
	/// to null first when they need a forced redraw.
	/// </summary>
	private CellCharacter m_selectedCell;
	/// <summary>
	/// First initially unlocked cell found by GenerateCells. ClickBtnInfo falls back to it, and
	/// LockItem switches to it.
	/// </summary>
	private CellCharacter m_defaultCell;

	private CoinChangedSubject m_coinChangedSubject = null;
	private KeyChangedSubject m_keyChangedSubject = null;

	/// <summary>
	/// m_textBtnSelect has to be cached before GenerateCells, because GenerateCells calls Click for
	/// the default cell and Click writes that label.
	/// </summary>
	void Awake() {
		if (m_btnSelect) {
			m_textBtnSelect = m_btnSelect.GetComponentInChildren<Text>();
		}
		GenerateCells();
		
		m_coinChangedSubject = SingletonBehaviour<SubjectManager>.Instance().GetSubject<CoinChangedSubject>();
		m_keyChangedSubject = SingletonBehaviour<SubjectManager>.Instance().GetSubject<KeyChangedSubject>();
	}

	void Start() {
		// Handlers are attached in Start for later notifications; the coin and key texts are
		// also filled here on open.
		m_coinChangedSubject.OnNotify += OnCoinChanged;
		m_keyChangedSubject.OnNotify += OnKeyChanged;
		OnCoinChanged();
		OnKeyChanged();
		Refresh();
	}

	private void GenerateCells() {
				
		// The grid's first child is the template cell; each clone copies its scale and is placed
		// at the local origin.
		Transform itemsGrid = transform.Find("ItemsView/ScrollView/ItemsGrid");
		List<CharacterManager.CharacterInfo> list = Helper.GetCharacterManager().GetCharacterList();
		if (itemsGrid && list != null) {
			GameObject originalObj = itemsGrid.
				GetChild(0).gameObject;
			if (originalObj) {
				Vector3 vOriScale = originalObj.transform.localScale;
				for (int i = 0; i < list.Count; ++i) {
					GameObject gacha = Instantiate<GameObject>(originalObj);
                    // Spaces are stripped from the character name, so a character named "Red Fox"
                    // yields a clone named "CellRedFox".
                    gacha.name = "Cell" + list[i].m_name.Replace(" ", string.Empty);
                    
					if (gacha) {
						gacha.transform.SetParent(itemsGrid);
						gacha.transform.localScale = vOriScale;
						gacha.transform.localPosition = Vector3.zero;
						CellCharacter cell = gacha.GetComponent<CellCharacter>();
						if (cell != null) {
							cell.Init(list[i]);
							// Only the first initially unlocked cell qualifies, because
							// m_defaultCell is non-null after that.
							if (m_defaultCell == null && Helper.GetCharacterManager().IsInitUnlocked(cell.Index())) {
								Click(cell);
								m_defaultCell = cell;
							}
						}
					}
				}
				// The template is hidden after cloning. GetComponentsInChildren without
				// includeInactive then skips it in GetCellByID and UnlockAll.
				originalObj.SetActive(false);
				
			}
		}	

	
	}
	
	/// <summary>
	/// Linear search over the active cells by character id; returns null when nothing matches.
	/// </summary>
	public CellCharacter GetCellByID(int chaid) {
		CellCharacter[] allCells = GetComponentsInChildren<CellCharacter>();
		foreach (var item in allCells) {
			if (chaid == item.GetChaID()) {
				return item;
			}
		}
		return null;
	}

	private void Refresh() {
		CharacterManager characterManager = Helper.GetCharacterManager();
		if (characterManager != null) {
			// Shows, for example, "Characters Unlocked: 3/10"; the text is left unchanged when
			// there is no manager.
			m_textInfo.text = "Characters Unlocked: " + characterManager.GetUnlockedCount() + "/" + characterManager.GetCount();
		}
	}
	
	public void OnCoinChanged() {
		m_textCoinCount.text = Helper.GetCoinToShow();
	}

	public void OnKeyChanged() {
		m_textKeyCount.text = "" + Helper.GetKey();
	}

	/// <summary>
	/// Returns without changes for a null cell, the already selected cell, a missing manager, or
	/// missing or empty character info.
	/// </summary>
	public void Click(CellCharacter cell) {
		if (cell == null || cell == m_selectedCell) {
			return;
		}
		CharacterManager characterManager = Helper.GetCharacterManager();
		if (characterManager == null) {
			return;
		}
		CharacterManager.CharacterInfo characterInfo = characterManager.GetCharacterInfo(cell.Index());
		if (characterInfo == null || characterInfo.IsEmpty()) {
			return;
		}
		
		m_selectedCell = cell;
		
		m_textItemName.text = characterInfo.m_name;
		m_textItemLevel.text = "level: " + characterInfo.m_level;

		// The select button is shown only for unlocked characters.
		m_btnSelect.SetActive(characterInfo.m_isUnlocked);
		// A positive cooldown puts the button in revive mode, with a price label of "Free" or for
		// example "100 Gold". Otherwise the price is hidden and the label shows whether this is
		// already the game's selected character.
		if (characterInfo.m_coldDownRemainingTime > 0) {
			m_textBtnSelect.text = "Revive";
			m_textReviveCurrency.gameObject.SetActive(true);
			if (characterManager.FreeRegen) {
				m_textReviveCurrency.text = "Free";
			}
			else {
				m_textReviveCurrency.text = m_reviveCost + " Gold";
			}
		} else {
			m_textReviveCurrency.gameObject.SetActive(false);
			if (characterManager.GetSelectedCharacter() == m_selectedCell.Index()) {
				m_textBtnSelect.text = "Selected";
			} else {
				m_textBtnSelect.text = "Select";
			}
		}
		m_isCheatUnlock = !characterInfo.m_isUnlocked;
		UpdateCheatUnlock();
	}

	/// <summary>
	/// Does nothing unless a cell is selected and its character is still locked.
	/// </summary>
	private void UnlockItem() {
		CharacterManager characterManager = Helper.GetCharacterManager();
		if (m_selectedCell != null && characterManager != null && !characterManager.IsUnlocked(m_selectedCell.Index())) {
			characterManager.Unlock(m_selectedCell.Index());
			m_btnSelect.SetActive(true);
			Refresh();
			m_selectedCell.Refresh();
			
			// Clearing the selection before Click(lastCell) bypasses Click's repeat-cell guard, so
			// the detail area redraws in the unlocked state.
			CellCharacter lastCell = m_selectedCell;
			m_selectedCell = null;
			Click(lastCell);
		}
	}

	/// <summary>
	/// Does nothing unless the selected character is unlocked. After locking, it selects the
	/// default cell, unlocks that cell's character if needed and makes it the game's selected
	/// character through ClickBtnSelect. It then clears the selection again and clicks the locked
	/// cell so that cell is shown.
	/// </summary>
	private void LockItem() {
		CharacterManager characterManager = Helper.GetCharacterManager();
		if (m_selectedCell != null && characterManager != null && characterManager.IsUnlocked(m_selectedCell.Index())) {
			characterManager.Lock(m_selectedCell.Index());
			m_btnSelect.SetActive(false);
			Refresh();
			m_selectedCell.Refresh();
			
			CellCharacter lastCell = m_selectedCell;

			m_selectedCell = null;
			Click(m_defaultCell);

			UnlockItem();
			ClickBtnSelect();

			m_selectedCell = null;
			Click(lastCell);
		}

		
	}

	public void ClickBtnSelect() {
		if (m_selectedCell == null) {
			return;
		}
		CharacterManager characterManager = Helper.GetCharacterManager();
		if (characterManager == null) {
			return;
		}
		CharacterManager.CharacterInfo characterInfo = characterManager.GetCharacterInfo(m_selectedCell.Index());
		if (characterInfo == null) {
			return;
		}
		
		// Revive path: clears the cooldown, then charges either the free revive or m_reviveCost
		// gold, whichever applies. Example: with m_reviveCost 100 and no free revive,
		// AddCoin(-100) runs; with less than 100 gold nothing happens.
		if (characterInfo.m_coldDownRemainingTime > 0) {
			if (!characterManager.FreeRegen && Helper.GetCoin() < m_reviveCost) {
				return;
			}
			characterInfo.ClearColdDown();
			//Event
			PlayerEventParam playerEventParam = new PlayerEventParam();
			playerEventParam.pe = RoDPlayerEvent.PE_REVIVECHARACTER;
			Singleton<PlayerEventMgr>.Instance().SendEvent(playerEventParam);
			// The price label is hidden once the revive has been paid.
			m_textReviveCurrency.gameObject.SetActive(false);
			if (characterManager.FreeRegen) {
				characterManager.UseFreeRegen();
			}
			else {
				Singleton<UserData>.Instance().AddCoin(-m_reviveCost);
				StatisticsAnalytics.Buy("revive_character", 1, m_reviveCost);
			}
			Refresh();
			Click(m_selectedCell);
		}
		
		// Reached both after a revive and on a plain select: records the selection, then reloads
		// the character shown in the main room.
		characterManager.SetSelectedCharacter(m_selectedCell.Index());
		m_textBtnSelect.text = "Selected";

		GameController gameController = SingletonBehaviour<GameController>.Instance();
		if (gameController != null) {
			gameController.LoadCharacterInMainRoom(false);
		}
	}
	
	/// <summary>
	/// Opens the info panel for the selected cell, or else the default cell; if neither exists, no
	/// id is passed.
	/// </summary>
	public void ClickBtnInfo() {
		GameObject characterInfo = SingletonBehaviour<UIManager>.Instance().LoadUI("UICharacterInfo");
		if (characterInfo != null) {
			UICharactersInfo characterInfoComponent = characterInfo.GetComponent<UICharactersInfo>();
			if (characterInfoComponent != null) {
				if (m_selectedCell != null) {
					characterInfoComponent.SetChaID(m_selectedCell.Index());
				} else if (m_defaultCell != null) {
					characterInfoComponent.SetChaID(m_defaultCell.Index());
				}
			}
		}
	}
	
	public void ClickBtnCharacterGacha() {
		SingletonBehaviour<UIManager>.Instance().LoadUI("UIGachaCharacter");
	}

	
	
	/// <summary>
	/// Hides any scene object named BtnMask, then has UIManager destroy this screen.
	/// </summary>
	public void ClickBtnBack() {
		GameObject btnMask = GameObject.Find("BtnMask");
		if (btnMask != null)
		    btnMask.SetActive(false);

		SingletonBehaviour<UIManager>.Instance().DestroyUI(gameObject);
	}

	

	/// <summary>
	/// Toggles the unlock state: locks every character if all are unlocked, otherwise unlocks all,
	/// then refreshes each active cell. The unlocked-count text is not refreshed here.
	/// </summary>
	public void UnlockAll() {
		if (Singleton<CharacterManager>.Instance().IsAllUnlocked()) {
			Singleton<CharacterManager>.Instance().LockAll();
		} else {
			Singleton<CharacterManager>.Instance().UnlockAll();
		}
		CellCharacter[] allCells = GetComponentsInChildren<CellCharacter>();
		foreach (var item in allCells) {
			item.Refresh();
		}
	}

	/// <summary>
	/// Unlock branch: makes the clicked character the game's selected one, unlocks it, opens the
	/// new-character screen with its index, and reloads the main-room character. Otherwise it runs
	/// LockItem.
	/// </summary>
	public void ClickCheatUnlock() {
		if (m_isCheatUnlock) {
			int chaIndex = m_selectedCell.Index();
			Singleton<CharacterManager>.Instance().SetSelectedCharacter(chaIndex);
			UnlockItem();
			GameObject characterInfo = SingletonBehaviour<UIManager>.Instance().LoadUI("UINewCharacterScreen");
			if(characterInfo != null) 
			{
				NewCharacterScreen infocrt = characterInfo.GetComponent<NewCharacterScreen>();
				if(infocrt) {
					infocrt.SetChaid(chaIndex);
				}
			}
			GameController gameController = SingletonBehaviour<GameController>.Instance();
			if (gameController != null) {
				gameController.LoadCharacterInMainRoom(false);
			}
		} else {
			LockItem();
		}
	}

	/// <summary>
	/// Writes UNLOCK or LOCK into the cheat button's child text to match m_isCheatUnlock.
	/// </summary>
	private void UpdateCheatUnlock() {
		Text txtBtn = m_btnCheatUnlock.GetComponentInChildren<Text>();
		if (txtBtn) {
			txtBtn.text = m_isCheatUnlock? "UNLOCK" : "LOCK";
		}
	}

}
