/*
 * Fills the character detail panel for one character index. It shows the name, the level against
 * the maximum, the portrait, the skin buttons, and dot rows for skins, skills and three stories,
 * finding each widget by path under UICharacterInfo. Start does nothing, so the panel is drawn
 * only when SetChaID or SetChaUpgradeInfo is called after it loads. SetChaUpgradeInfo redraws
 * through SetChaID, then repaints the same widgets and starts endless blink coroutines on the
 * level text and on the dot that matches the upgrade. Selected-skin markers are drawn separately
 * by _refreshSelect, which SelecSkin also calls after changing the skin.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class UICharactersInfo : MonoBehaviour {
	/// <summary>
	/// Index of the character shown; it stays 0 until SetChaID is called.
	/// </summary>
	private int _chaid = 0;
	// Use this for initialization
	void Start () {
	}	
	
	
	/// <summary>
	/// Stores the index and redraws at once; UICharacters calls this right after LoadUI creates the
	/// panel.
	/// </summary>
	public void SetChaID(int chaIndex)
	{
		_chaid = chaIndex;
		_refresh();
	}
	
	/// <summary>
	/// Dots are reset to grey and then coloured yellow, so a refresh for a character with fewer
	/// unlocks shows only that character's own yellow dots.
	/// </summary>
	void _refresh()
	{
		// With no info for the index, the method returns and every widget keeps its previous
		// content.
		CharacterManager.CharacterInfo chaData = Singleton<CharacterManager>.Instance().GetCharacterInfo(_chaid);
		if(chaData == null) return;
		
		_refreshSelect();
		
		// Each widget is looked up by path, and a missing one is skipped without error.
		Transform chanameTrans = transform.Find("UICharacterInfo/TopBar/TextTitle");
		if(chanameTrans!=null) {
			Text nameText = chanameTrans.GetComponent<Text>();
			if(nameText != null) {
				nameText.text = chaData.m_name;
			}
		}
		
		Transform chalevelTrans = transform.Find("UICharacterInfo/LevelText");
		if(chalevelTrans!=null) {
			Text levelText = chalevelTrans.GetComponent<Text>();
			if(levelText != null) {
				// Shows a level of 4 as "4/10" when CharacterManager.MAXCHALEVEL is 10.
				levelText.text = chaData.m_level.ToString() + "/" + CharacterManager.MAXCHALEVEL.ToString();
			}
		}
		
		Transform chaImgTrans = transform.Find("UICharacterInfo/CharacterImage");
		if(chaImgTrans!=null) {
			Image chaImgImg = chaImgTrans.GetComponent<Image>();
			if(chaImgImg != null) {
				// Resources.Load with "as Sprite" yields null if the path is missing or is not a
				// sprite, and a null overrideSprite leaves the Image's own sprite showing.
				chaImgImg.overrideSprite = Resources.Load(chaData.m_uiTexture, typeof(Sprite)) as Sprite;
			}
		}
		
		Transform skinBGTrans = transform.FindChild("UICharacterInfo/SkinPanel");
		if(skinBGTrans!=null) {
			int totalUnlocked = 0;
			// Skin i's button is named SkillButton(i+1) under SkinPanel. It is interactable only
			// when that skin is unlocked, and the unlocked count feeds the dot row below.
			for(int i=0; i<chaData.SkinUnlocks.Length; i++) {
				Transform skinButtonTrans = skinBGTrans.FindChild("SkillButton"+(i+1));
				if(skinButtonTrans!=null) {
					Button skinButton = skinButtonTrans.GetComponent<Button>();
					if(skinButton!=null) {
						if(chaData.SkinUnlocks[i]) {
							skinButton.interactable = true;
							totalUnlocked++;
						}else {
							skinButton.interactable = false;
						}
					}
				}
			}
			
			for(int i=0; i<chaData.SkinUnlocks.Length; i++) {
				Transform dotIconTrans = skinBGTrans.FindChild("IconDot"+(i+1));
				if(dotIconTrans!=null) {
					Image dotIconImg = dotIconTrans.GetComponent<Image>();
					if(dotIconImg != null) {
						// The dots show a count, not positions. SkinUnlocks [true, false, true]
						// gives totalUnlocked 2, so IconDot1 and IconDot2 turn yellow and IconDot3
						// grey, even though the second skin is locked.
						dotIconImg.color = i<totalUnlocked ? Color.yellow : Color.grey;
					}
				}
			}
		}
		
		Transform skillBGTrans = transform.FindChild("UICharacterInfo/SkillsPanel");
		if(skillBGTrans!=null) {
			// Only children whose names start with IconDot are reset; other children of
			// SkillsPanel keep their colour.
			foreach(Transform dotTrans in skillBGTrans) {
				Image dotImg = dotTrans.GetComponent<Image>();
				if(dotImg != null && dotTrans.name.StartsWith("IconDot")) dotImg.color = Color.grey;
			}
			// A SkillLevel of 3 colours IconDot1 to IconDot3.
			for(int i=0; i<chaData.SkillLevel; i++) {
				Transform dotIconTrans = skillBGTrans.FindChild("IconDot"+(i+1));
				if(dotIconTrans!=null) {
					Image dotIconImg = dotIconTrans.GetComponent<Image>();
					if(dotIconImg != null) {
						dotIconImg.color = Color.yellow;
					}
				}
			}
		}
		
		
		Transform storyBGTrans = transform.FindChild("UICharacterInfo/StoryPanel");
		if(storyBGTrans!=null) {
			Transform originTextTrans = storyBGTrans.FindChild("OriginText");
			if(originTextTrans != null) {
				// Each story text starts visible with a "?" placeholder, which is replaced only
				// when the matching Stories flag is set.
				originTextTrans.gameObject.SetActive(true);
				Text originText = originTextTrans.GetComponent<Text>();
				if(originText != null) {
					originText.text = "?";
				}
			}
			
			Transform quoteTextTrans = storyBGTrans.FindChild("FavQuoteText");
			if(quoteTextTrans != null) {
				quoteTextTrans.gameObject.SetActive(true);
				Text quoteText = quoteTextTrans.GetComponent<Text>();
				if(quoteText != null) {
					quoteText.text = "?";
				}
			}
			
			Transform gossipTextTrans = storyBGTrans.FindChild("GossipText");
			if(gossipTextTrans != null) {
				gossipTextTrans.gameObject.SetActive(true);
				Text goissipText = gossipTextTrans.GetComponent<Text>();
				if(goissipText != null) {
					goissipText.text = "?";
				}
			}
			
			// Stories[0], [1] and [2] map to the origin, quote and gossip texts and to IconDot1 to
			// IconDot3; all three dots start grey.
			for(int i=0; i<3; i++) {
				Transform iconDotTrans = storyBGTrans.FindChild("IconDot"+(i+1));
				if(iconDotTrans!=null && iconDotTrans.GetComponent<Image>()!=null) iconDotTrans.GetComponent<Image>().color = Color.grey;
			}
			if(chaData.Stories[0]) {
				Transform iconDotTrans = storyBGTrans.FindChild("IconDot1");
				if(iconDotTrans!=null) {
					Image iconDotImg = iconDotTrans.GetComponent<Image>();
					if(iconDotImg != null) {
						iconDotImg.color = Color.yellow;
					}
				}
				
				if(originTextTrans != null) {
					originTextTrans.gameObject.SetActive(true);
					Text originText = originTextTrans.GetComponent<Text>();
					if(originText != null) {
						originText.text = chaData._originStory;
					}
				}
			}
			
			if(chaData.Stories[1]) {
				Transform iconDotTrans = storyBGTrans.FindChild("IconDot2");
				if(iconDotTrans!=null) {
					Image iconDotImg = iconDotTrans.GetComponent<Image>();
					if(iconDotImg != null) {
						iconDotImg.color = Color.yellow;
					}
				}
				
				if(quoteTextTrans != null) {
					quoteTextTrans.gameObject.SetActive(true);
					Text quoteText = quoteTextTrans.GetComponent<Text>();
					if(quoteText != null) {
						quoteText.text = chaData._quoteStory;
					}
				}
			}
			
			if(chaData.Stories[2]) {
				Transform iconDotTrans = storyBGTrans.FindChild("IconDot3");
				if(iconDotTrans!=null) {
					Image iconDotImg = iconDotTrans.GetComponent<Image>();
					if(iconDotImg != null) {
						iconDotImg.color = Color.yellow;
					}
				}
				
				if(gossipTextTrans != null) {
					gossipTextTrans.gameObject.SetActive(true);
					Text goissipText = gossipTextTrans.GetComponent<Text>();
					if(goissipText != null) {
						goissipText.text = chaData._gossipStory;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Changes the stored skin, moves the SelectedText markers, then reskins the main-room
	/// character with the SelectedSkinIndex read back after SelectSkin, not with the raw skinid.
	/// </summary>
	public void SelecSkin(int skinid)
	{
		CharacterManager.CharacterInfo chaData = Singleton<CharacterManager>.Instance().GetCharacterInfo(_chaid);
		if(chaData == null) return;
		
		chaData.SelectSkin(skinid);
		_refreshSelect();
		Helper.GetGameController().GetCharacter().RefreshSkin(chaData.SelectedSkinIndex);
	}
	
	/// <summary>
	/// Destroys the UI root that UIManager reports for this panel, or the panel's own object when
	/// no root is found.
	/// </summary>
	public void ClickBtnBack()
	{
		GameObject root = SingletonBehaviour<UIManager>.Instance().GetUIRoot(this.gameObject);
		if(root != null)
            DestroyObject(root);
        else 
            DestroyObject(this.gameObject);
		
	}
	
	/// <summary>
	/// Activates the SelectedText child only under the skin button whose index equals
	/// SelectedSkinIndex and hides it under the others.
	/// </summary>
	void _refreshSelect()
	{
		CharacterManager.CharacterInfo chaData = Singleton<CharacterManager>.Instance().GetCharacterInfo(_chaid);
		if(chaData == null) return;
		
		Transform skinBGTrans = transform.FindChild("UICharacterInfo/SkinPanel");
		if(skinBGTrans!=null) {
			for(int i=0; i<chaData.SkinUnlocks.Length; i++) {
				Transform skinButtonTrans = skinBGTrans.FindChild("SkillButton"+(i+1));
				if(skinButtonTrans!=null) {
					Button skinButton = skinButtonTrans.GetComponent<Button>();
					if(skinButton!=null) {
						Transform selectedTextTrans = skinButtonTrans.FindChild("SelectedText");
						if(selectedTextTrans!=null) {
							if(i == chaData.SelectedSkinIndex) {
								selectedTextTrans.gameObject.SetActive(true);
							}else {
								selectedTextTrans.gameObject.SetActive(false);
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Repaints the panel for the upgraded character and makes the upgraded element blink according
	/// to the upgrade's category.
	/// </summary>
	public void SetChaUpgradeInfo(CharacterManager.UpgradeResult upgradeRes) 
	{
		CharacterManager chaMgr = Helper.GetCharacterManager();
		if(chaMgr != null) 
		{
			CharacterManager.CharacterInfo chaData = chaMgr.GetCharacterInfo(upgradeRes._chaIndex);
			// SetChaID already runs _refresh, which itself calls _refreshSelect. The repaint below
			// therefore mostly repeats that work, and its added effect is the blink coroutines.
			SetChaID(upgradeRes._chaIndex);
			_refreshSelect();
			if(chaData != null) {
				Transform chanameTrans = transform.Find("UICharacterInfo/TopBar/TextTitle");
				if(chanameTrans!=null) {
					Text nameText = chanameTrans.GetComponent<Text>();
					if(nameText != null) {
						nameText.text = chaData.m_name;
					}
				}
				
				Transform chalevelTrans = transform.Find("UICharacterInfo/LevelText");
				if(chalevelTrans!=null) {
					Text levelText = chalevelTrans.GetComponent<Text>();
					if(levelText != null) {
						levelText.text = chaData.m_level.ToString() + "/" + CharacterManager.MAXCHALEVEL.ToString();
					}
					
					// A blink on the level text starts on every call, whatever the upgrade
					// category.
					StartCoroutine(BlinkText(levelText));
				}
				
				Transform chaImgTrans = transform.Find("UICharacterInfo/CharacterImage");
				if(chaImgTrans!=null) {
					Image chaImgImg = chaImgTrans.GetComponent<Image>();
					if(chaImgImg != null) {
						chaImgImg.overrideSprite = Resources.Load(chaData.m_uiTexture, typeof(Sprite)) as Sprite;
					}
				}
				
				Transform skillBGTrans = transform.FindChild("UICharacterInfo/SkillsPanel");
				if(skillBGTrans!=null) {
					for(int i=0; i<chaData.SkillLevel; i++) {
						Transform dotIconTrans = skillBGTrans.FindChild("IconDot"+(i+1));
						if(dotIconTrans!=null) {
							Image dotIconImg = dotIconTrans.GetComponent<Image>();
							if(dotIconImg != null) {
								dotIconImg.color = Color.yellow;
							}
							
							// With SkillLevel 3 and UPGRADE_SKILL, dots 1 to 3 turn yellow and dot
							// 3 blinks.
							if(i+1 == chaData.SkillLevel && upgradeRes._uc == CharacterManager.eUpgradeCategory.UPGRADE_SKILL) {
								StartCoroutine(BlinkDot(dotIconImg));
							}
						}
					}
				}
				
				Transform skinBGTrans = transform.FindChild("UICharacterInfo/SkinPanel");
				if(skinBGTrans!=null) {
					int totalUnlocked = 0;
					for(int i=0; i<chaData.SkinUnlocks.Length; i++) {
						Transform skinButtonTrans = skinBGTrans.FindChild("SkillButton"+(i+1));
						if(skinButtonTrans!=null) {
							Button skinButton = skinButtonTrans.GetComponent<Button>();
							if(skinButton!=null) {
								if(chaData.SkinUnlocks[i]) {
									skinButton.interactable = true;
									totalUnlocked++;
								}else {
									skinButton.interactable = false;
								}
							}
						}
					}
					
					// Only the first totalUnlocked skin dots are touched here; the rest keep the
					// grey set by _refresh. For UPGRADE_SKIN the last yellow dot blinks.
					for(int i=0; i<totalUnlocked; i++) {
						Transform dotIconTrans = skinBGTrans.FindChild("IconDot"+(i+1));
						if(dotIconTrans!=null) {
							Image dotIconImg = dotIconTrans.GetComponent<Image>();
							if(dotIconImg != null) {
								dotIconImg.color = Color.yellow;
								
								if( i == totalUnlocked-1 && upgradeRes._uc == CharacterManager.eUpgradeCategory.UPGRADE_SKIN) {
									StartCoroutine(BlinkDot(dotIconImg));
								}
							}
						}
					}
				}
				
				Transform storyBGTrans = transform.FindChild("UICharacterInfo/StoryPanel");
				if(storyBGTrans!=null) {
					// The story texts are reset to visible "?" placeholders again before the
					// unlocked stories overwrite them.
					Transform originTextTrans = storyBGTrans.FindChild("OriginText");
					if(originTextTrans != null) {
						originTextTrans.gameObject.SetActive(true);
						Text originText = originTextTrans.GetComponent<Text>();
						if(originText != null) {
							originText.text = "?";
						}
					}

					
					Transform quoteTextTrans = storyBGTrans.FindChild("FavQuoteText");
					if(quoteTextTrans != null) {
						quoteTextTrans.gameObject.SetActive(true);
						Text quoteText = quoteTextTrans.GetComponent<Text>();
						if(quoteText != null) {
							quoteText.text = "?";
						}
					}
					
					Transform gossipTextTrans = storyBGTrans.FindChild("GossipText");
					if(gossipTextTrans != null) {
						gossipTextTrans.gameObject.SetActive(true);
						Text goissipText = gossipTextTrans.GetComponent<Text>();
						if(goissipText!= null) {
							goissipText.text = "?";
						}
					}
					
					if(chaData.Stories[0]) {
						Transform iconDotTrans = storyBGTrans.FindChild("IconDot1");
						if(iconDotTrans != null) {
							Image iconDotImg = iconDotTrans.GetComponent<Image>();
							if(iconDotImg != null) {
								iconDotImg.color = Color.yellow;
							}
							
							// A story dot blinks only for a story upgrade whose _storyUpgradeIndex
							// matches it; 0, 1 and 2 map to dots 1, 2 and 3.
							if( upgradeRes._uc == CharacterManager.eUpgradeCategory.UPGRADE_STORY &&
								upgradeRes._storyUpgradeIndex == 0) {
								StartCoroutine(BlinkDot(iconDotImg));
							}
						}
						
						if(originTextTrans != null) {
							originTextTrans.gameObject.SetActive(true);
							Text originText = originTextTrans.GetComponent<Text>();
							if(originText != null) {
								originText.text = chaData._originStory;
							}
						}
					}
					
					if(chaData.Stories[1]) {
						Transform iconDotTrans = storyBGTrans.FindChild("IconDot2");
						if(iconDotTrans!=null) {
							Image iconDotImg = iconDotTrans.GetComponent<Image>();
							if(iconDotImg != null) {
								iconDotImg.color = Color.yellow;
							}
							
							if( upgradeRes._uc == CharacterManager.eUpgradeCategory.UPGRADE_STORY &&
								upgradeRes._storyUpgradeIndex == 1) 
							{
								StartCoroutine(BlinkDot(iconDotImg));
							}
						}
						
						if(quoteTextTrans != null) {
							quoteTextTrans.gameObject.SetActive(true);
							Text quoteText = quoteTextTrans.GetComponent<Text>();
							if(quoteText != null) {
								quoteText.text = chaData._quoteStory;
							}
						}
					}
					
					if(chaData.Stories[2]) {
						Transform iconDotTrans = storyBGTrans.FindChild("IconDot3");
						if(iconDotTrans!=null) {
							Image iconDotImg = iconDotTrans.GetComponent<Image>();
							if(iconDotImg != null) {
								iconDotImg.color = Color.yellow;
							}
							
							if( upgradeRes._uc == CharacterManager.eUpgradeCategory.UPGRADE_STORY &&
								upgradeRes._storyUpgradeIndex == 2) 
							{
								StartCoroutine(BlinkDot(iconDotImg));
							}
						}
						
						if(gossipTextTrans != null) {
							gossipTextTrans.gameObject.SetActive(true);
							Text goissipText = gossipTextTrans.GetComponent<Text>();
							if(goissipText != null) {
								goissipText.text = chaData._gossipStory;
							}
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Alternates white and yellow every 0.2 seconds, a 0.4-second cycle, with no exit. Unity stops
	/// the coroutine when this component's object is destroyed or deactivated, and the text keeps
	/// the last colour set.
	/// </summary>
	IEnumerator BlinkText(Text blinkingTxt)
	{
		while(true) {
			blinkingTxt.color = Color.white;
			
			yield return new WaitForSeconds(0.2f);
			
			blinkingTxt.color = Color.yellow;
			yield return new WaitForSeconds(0.2f);
		}
	}
	
	/// <summary>
	/// Same cycle for an Image. It overrides the steady yellow the caller set on that dot for as
	/// long as it runs.
	/// </summary>
	IEnumerator BlinkDot(Image blinkingImage)
	{
		while(true) {
			blinkingImage.color = Color.white;
			
			yield return new WaitForSeconds(0.2f);
			
			blinkingImage.color = Color.yellow;
			yield return new WaitForSeconds(0.2f);
		}
	}
	
}
