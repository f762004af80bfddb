/*
 * Tracks progress on one mission. A counter lives as a component on its own GameObject and is set
 * up from a MissionInfo, either directly through Init or from saved text through
 * InitDataWithString. Game events go to OnGetEvent, which filters them by event type, character
 * and room before AddCountNum raises CountNum. Reaching the goal clamps the count and sets
 * IsComplete, which marks the mission new and fires onComplete. Progress is saved as a
 * pipe-separated string, and GetMissionDesc builds the localized, colored text.
 */
using UnityEngine;
using System;

public class MissionDataCounter : MonoBehaviour
{
	/// <summary>
	/// Always keeps progress across runs. OnRun progress is zeroed on RunEnd, and also when it is
	/// saved while incomplete.
	/// </summary>
	public enum CountType
	{
		Always = 0,
		OnRun,
	}

	protected int m_countNum;
	protected int m_countGoal;
	protected int m_rewardGoldNum;

	public MissionRoomAction m_roomAction;
	public MissionEvent m_keyEvent;
	public CountType m_countType;
	public int m_id;
	public MissionID m_id_type;
	public int m_indexInList;
	public MissionInfo m_info;
	public int m_charId;
	public int m_roomId;
	public bool m_isNew;
	protected bool m_isComplete;
	protected bool m_isGetRewards;

	/// <summary>
	/// Invoked from the IsComplete setter every time it is set to true. Because the CountNum setter
	/// sets it again whenever the count is at or above the goal, later increments fire this again.
	/// </summary>
	public Action<MissionDataCounter> onComplete;


	//----------------------
	//------Public Get------
	//----------------------
	public static MissionDataCounter GetCounter()
	{
		// Each call creates a new GameObject. The counter has no MissionInfo until Init or
		// InitDataWithString runs, and OnGetEvent reads m_info without a null check.
		GameObject go = new GameObject("MC__Empty");
		MissionDataCounter counter = go.AddComponent<MissionDataCounter>();
		return counter;
	}

	public int CountNum
	{
		get
		{
			return m_countNum;
		}
		set
		{
			// Clamps on reaching the goal. With goal 10, assigning 13 stores 10 and completes.
			// With goal 0, any assignment, even 0, completes at once.
			m_countNum = value;
			// check complete mission:
			if (m_countNum >= m_countGoal)
			{
				m_countNum = m_countGoal;
				this.IsComplete = true;
			}
		}
	}

	public int CountGoal
	{
		get
		{
			return m_countGoal;
		}
		set
		{
			m_countGoal = value;
		}
	}

	public int RewardGold
	{
		get
		{
			return m_rewardGoldNum;
		}
		set
		{
			m_rewardGoldNum = value;
		}
	}

	public bool IsComplete
	{
		get
		{
			return m_isComplete;
		}
		set
		{
			// Setting false only clears the flag. Setting true also marks the mission new and
			// notifies listeners.
			m_isComplete = value;
			if (m_isComplete)
			{
				m_isNew = true;
				if (onComplete != null)
				{
					onComplete(this);
				}
			}
		}
	}

	public bool IsGetRewards
	{
		get
		{
			return m_isGetRewards;
		}
		set
		{
			m_isGetRewards = value;

		}
	}

	public bool IsRewardEnabled
	{
		get
		{
			// A reward can be claimed only after completion and only while it has not yet been
			// claimed.
			return (m_isComplete && !m_isGetRewards);
		}
	}

	/// <summary>
	/// Completed missions show green text without progress; unfinished ones use the Active style,
	/// which highlights the numbers and appends progress.
	/// </summary>
	public string MissionDesc
	{
		get
		{
			string desc = string.Empty;

			if (m_isComplete)
			{
				desc = GetMissionDesc(MissionDescTextStyle.DESC_Green);
			}
			else
			{
				desc = GetMissionDesc(MissionDescTextStyle.Active);
			}

			return desc;
		}
	}


	public virtual void Init(MissionInfo info)
	{
		if (info == null)
		{
			Debug.LogError(">>> MissionInfo is Null at Counter init!");
			return;
		}
		m_info = info;
		m_id = info.m_id;
		m_id_type = (MissionID)m_id;
		m_countNum = 0;
		// ResetGoalNum and ResetRewardGold read m_info, so they must run after it is assigned
		// above. Each Init rolls new random values.
		m_countGoal = ResetGoalNum();
		m_rewardGoldNum = ResetRewardGold();
		m_countType = CountType.Always;
		m_roomAction = MissionRoomAction.None;
		m_isComplete = false;
		m_isGetRewards = false;
		m_isNew = true;

		name = "MC(" + m_indexInList + ")__" + m_countType.ToString() + "__[" + m_id_type.ToString() + "]";
		// One-run missions are detected by the substring ONE_RUN in the enum name; for example,
		// MID_GET_COINS_ONE_RUN becomes OnRun.
		if (m_id_type.ToString().Contains("ONE_RUN"))
		{
			m_countType = CountType.OnRun;
		}

		// Maps the mission id to the one event the counter listens for. Ids that are not listed
		// leave m_keyEvent unchanged.
		switch (m_id_type)
		{
			case MissionID.MID_BEAT_ROOMS:
			case MissionID.MID_BEAT_ROOMS_ONE_RUN:
			case MissionID.MID_BEAT_ROOMS_WITH_CHAR:
			case MissionID.MID_BEAT_SLIME_ROOM_ONE_RUN:
			case MissionID.MID_BEAT_BEEHIEV:
			{
				m_keyEvent = MissionEvent.BeatRoom;
			}break;
			case MissionID.MID_GET_SCORE:
			case MissionID.MID_GET_SCORE_ONE_RUN:
			case MissionID.MID_GET_SCORE_WITH_COMMON_CHAR:
			case MissionID.MID_GET_SCORE_WITH_RARE_CHAR:
			{
				m_keyEvent = MissionEvent.GetScore;
			}break;
			case MissionID.MID_GET_COINS:
			case MissionID.MID_GET_COINS_ONE_RUN:
			{
				m_keyEvent = MissionEvent.GetCoin;
			}break;
			case MissionID.MID_GET_ROOMS:
			{
				m_keyEvent = MissionEvent.GetRoom;
			}break;
			case MissionID.MID_GET_ON_TREADMILL:
			case MissionID.MID_GET_ON_TREADMILL_ONE_RUN:
			{
				m_keyEvent = MissionEvent.PassTreadmill;
			}break;
			case MissionID.MID_RUN:
			{
				m_keyEvent = MissionEvent.RunEnd;
			}break;
			case MissionID.MID_GET_COIN_GROUPS:
            case MissionID.MID_GET_COIN_GROUPS_ONE_RUN:
            {
				m_keyEvent = MissionEvent.GetCoinGroup;
			}break;
			case MissionID.MID_EAT_FIRE:
			case MissionID.MID_EAT_FISH:
			case MissionID.MID_EAT_BEES:
			case MissionID.MID_EAT_FIST:
			case MissionID.MID_REVIEVE_TWICE_ONE_RUN:
			case MissionID.MID_TURN_COINS_TO_SILVER:
			case MissionID.MID_TURN_COINS_TO_GOLD:
			case MissionID.MID_SUCK_COINS:
			case MissionID.MID_GET_SPIT_ONE_RUN:
			case MissionID.MID_PASS_ROOM:
			case MissionID.MID_REWIND:
			case MissionID.MID_MISSION_FLAP:
            case MissionID.MID_STAY_PANIC_ON_BALL:
	        {
				m_keyEvent = MissionEvent.TriggerSkill;
			}break;
			case MissionID.MID_RUN_WITH_SMALL_SIZE:
			{
				m_keyEvent = MissionEvent.BeatRoom;
			}break;
        case MissionID.MID_BEAT_HARDEST_LEVEL_INT_BOXING_RING:
        case MissionID.MID_GET_ALL_COINS_IN_BOXING_RING:
        case MissionID.MID_USE_BARREL_LESS_THAN:
        case MissionID.MID_BEAT_ART_GALLERY_WITHOUT_COIN:
        case MissionID.MID_CLOSE_BRUSH_WITH_FIRE:
        case MissionID.MID_GET_ALL_COINS_IN_SPIDER_ROOM:
        case MissionID.MID_PASS_GREEN_SPIDER:
        case MissionID.MID_ENCONTER_SHARK:
        case MissionID.MID_ENCONTER_SEAL:
        case MissionID.MID_JUMP_WITH_MINE_CART:
        case MissionID.MID_SUCK_IN_GHOST:
        case MissionID.MID_PASS_JELLYFISH:
			{
				m_keyEvent = MissionEvent.RoomAction;
				// For room-action missions, the numeric mission id is reused directly as the
				// MissionRoomAction value to match against.
				m_roomAction = (MissionRoomAction) m_info.m_id;
			}break;
			default:
			break;
		}
	}


	//----------------------
	//------Game Logic------
	//----------------------
	public int ResetGoalNum()
	{
		if (m_info == null)
		{
			return 0;
		}
		// Unity's integer Random.Range excludes the maximum, so a range of 3 to 5 yields 3 or 4.
		// When min equals max, it returns min.
		return UnityEngine.Random.Range(m_info.m_goal_min, m_info.m_goal_max);
	}

	public int ResetRewardGold()
	{
		if (m_info == null)
		{
			return 0;
		}
		// The same exclusive upper bound applies. A reward range of 50 to 50 always gives 50.
		return UnityEngine.Random.Range(m_info.m_reward_gold_min, m_info.m_reward_gold_max);
	}

	public virtual void OnGetEvent(MissionEvent evt, object data)
	{
		// There are two ways in: the counter's key event, or RunEnd for an OnRun counter. For an
		// OnRun counter, RunEnd only resets progress and never counts.
		if (m_keyEvent == evt || (evt == MissionEvent.RunEnd && m_countType == CountType.OnRun))
		{
			// is type match:
        	if (evt == MissionEvent.RunEnd && m_countType == CountType.OnRun)
        	{
        		// clear count num for one_run type:
        		m_countNum = 0;
        		return;
        	}

			// Events that arrive without data are ignored from here on.
			if (data == null)
			{
				return;
			}

			// is character match:
			bool isValidate = true;
			// The character and room checked are the counter's own m_charId and m_roomId fields,
			// set from outside. They are not read from the event data.
			if (m_info.m_isCharacterRequired)
			{
				if (!IsKeyCharacter(m_charId))
				{
					isValidate = false;
				}
			}

			// is Room match
			if (m_info.m_isRoomRequired)
			{
				// IsKeyRoom returns false when no room is required, so it is only consulted inside
				// this guard.
				if (!IsKeyRoom(m_roomId))
				{
					isValidate = false;
				}
			}

			// Both the character check and the room check must pass before anything is counted.
			if (isValidate)
			{
				AddCountNum(evt, data);
			}
		}
	}

	private void AddCountNum(MissionEvent evt, object data)
	{
		switch (evt)
		{
			case MissionEvent.RoomAction:
			{
				// Room-action data must be a MissionRoomActionData. Any other type makes the cast
				// throw.
				MissionRoomActionData dd = (MissionRoomActionData) data;
				MissionRoomAction roomAction = dd.roomAction;
				int countNum = dd.countNum;
				if (roomAction == m_roomAction)
			    {

			        switch (roomAction)
			        {
			            // Completes in a single step. With goal 3, a report of 2 barrels adds 3
			            // and completes the mission, while a report of 4 adds nothing.
			            case MissionRoomAction.UseBarrel:
			            {
			                if (countNum <= m_countGoal)
			                {
			                    CountNum += m_countGoal;
			                }
			            }break;
			            default:
			            {
			                // Every other matching room action counts once per report, whatever
			                // countNum says.
			                CountNum += 1;
			            }break;
			        }
			    }

			}break;
			case MissionEvent.TriggerSkill:
			{
				// The data must box an int. It is added as is, so a skill report of 5 raises the
				// count by 5.
				CountNum += (int) data;
			}break;
			case MissionEvent.BeatRoom:
			{
				// With character 110 required, the count rises by one per beaten room, ignoring
				// the data, and only while the player's SkillZoomOut reports the smallest size.
				if (m_info.m_isCharacterRequired && m_charId == 110)
				{// check Mission: MID_RUN_WITH_SMALL_SIZE
					SkillZoomOut skillZoomOut = SingletonBehaviour<GameController>.Instance().GetCharacter().GetComponent<SkillZoomOut>();
					if (skillZoomOut != null)
					{
						if (skillZoomOut.IsSmallestSize)
			            {
			            	CountNum++;
			            }
					}
				}
				else
				{
					CountNum += (int) data;
				}
					
			}break;
			default:
			{
				CountNum += (int) data;
			}break;
		}
	}

	/// <summary>
	/// Returns true when no character is required; otherwise the id must be in the required list.
	/// </summary>
	public bool IsKeyCharacter(int charId)
	{
		if (!m_info.m_isCharacterRequired)
		{
			return true;
		}
		return m_info.m_required_charId_list.Contains(charId);
	}

	public bool IsKeyRoom(int roomId)
	{
		if (!m_info.m_isRoomRequired)
		{
			return false;
		}
		return m_info.m_required_roomId_list.Contains(roomId);
	}


	//----------------------
	//Data String:
	public string DataString
	{
		get
		{
			return GetDataString();
		}
		set
		{
			InitDataWithString(value);
		}
	}

	/// <summary>
	/// State is cleared first, so any failure leaves an empty counter with m_info null. Direct
	/// field writes below bypass the CountNum and IsComplete setters, so loading never fires
	/// onComplete.
	/// </summary>
	public bool InitDataWithString(string data)
	{
		m_info = null;
		m_countNum = 0;
		m_countGoal = 0;
		m_rewardGoldNum = 0;
		m_isComplete = false;
		m_isGetRewards = false;
		m_isNew = false;

		if (string.IsNullOrEmpty(data)) 
		{
			return false;
		}
		// The text needs at least seven fields: id, count, goal, reward, complete, rewarded and
		// new. The saved form has a trailing pipe, which gives an eighth empty part.
		string[] arr = data.Split(new char[1]{'|'});
		if (arr.Length < 7)
		{
			return false;
		}
		int missionId = 0;
		if (int.TryParse(arr[0], out missionId) && missionId > 0)
		{
			m_info = MissionManager.GetInfo(missionId);
			if (m_info != null)
			{
				// Init sets the key event, count type and name. The random goal and reward and the
				// reset flags it produces are then overwritten by the saved values.
				Init(m_info);
				// A field that fails TryParse becomes 0 or false rather than keeping the value
				// Init set.
				int.TryParse(arr[1], out m_countNum);
				int.TryParse(arr[2], out m_countGoal);
				int.TryParse(arr[3], out m_rewardGoldNum);
				bool.TryParse(arr[4], out m_isComplete);
				bool.TryParse(arr[5], out m_isGetRewards);
				bool.TryParse(arr[6], out m_isNew);
				return true;
			}
		}
		Debug.Log(">>> Init Mission Counter with wrong data");
		return false;
	}

	/// <summary>
	/// Reading the data string has a side effect: it zeroes m_countNum itself, not just the saved
	/// text.
	/// </summary>
	public string GetDataString()
	{
		//  自动清零： 重启游戏 重启Rrun 任务没有完成都清零
		if (m_countType == CountType.OnRun && !m_isComplete)
		{
			m_countNum = 0;
		}
		string dataString = string.Empty;
		// Produces text such as "12|3|10|50|False|False|True|". bool.ToString gives True or False,
		// which bool.TryParse reads back.
		dataString += m_id.ToString() + '|';
		dataString += m_countNum.ToString() + '|';
		dataString += m_countGoal.ToString() + '|';
		dataString += m_rewardGoldNum.ToString() + '|';
		dataString += m_isComplete.ToString() + '|';
		dataString += m_isGetRewards.ToString() + '|';
		dataString += m_isNew.ToString() + '|';
		return dataString;
	}

	public enum MissionDescTextStyle
	{
		DESC_White = 0,
		DESC_Green,
		Active,
		Progress_White,
	}

	/// <summary>
	/// m_desc_raw is a format string, where {0} receives the goal and {1} the character name.
	/// Without a MissionInfo, the result is empty.
	/// </summary>
	public string GetMissionDesc(MissionDescTextStyle style = MissionDescTextStyle.DESC_White)
	{
		if (m_info == null)
		{
			return string.Empty;
		}

		string desc = string.Empty;
		string goalText = m_countGoal.ToString();
		string countText = string.Empty;
		string charText = string.Empty;

		// Progress is shown only once something has been counted, for example " (3/10)". At zero
		// it stays empty.
		if (m_countNum > 0)
		{
			countText = " (" + m_countNum + "/" + m_countGoal + ")";
		}

		// Only this mission fills {1}, using the first required character's name; all others
		// format it with an empty string.
		if (m_id_type == MissionID.MID_BEAT_ROOMS_WITH_CHAR)
		{
			if (m_info.m_required_charId_list != null && m_info.m_required_charId_list.Count > 0)
			{
				CharacterManager.CharacterInfo charInfo = CharacterManager.Instance().GetCharacterInfo(m_info.m_required_charId_list[0]);
				if (charInfo != null)
				{
					charText = charInfo.m_name;
				}
			}
		}

		switch(style)
		{
			// Active colors the goal, the name and the progress separately. The DESC styles color
			// the whole text and omit progress, and Progress_White includes progress in white.
			case MissionDescTextStyle.Active:
			{
				goalText = MissionManager.SetColorText(goalText, "#FFDC00FF");
				charText = MissionManager.SetColorText(charText, "#FFDC00FF");
				countText = MissionManager.SetColorText(countText, "#FFDC00FF");
				desc = string.Format(m_info.m_desc_raw, goalText, charText) + countText;
			}break;
			case MissionDescTextStyle.DESC_White:
			{
				desc = string.Format(m_info.m_desc_raw, goalText, charText);
				desc = MissionManager.SetColorText(desc, "#FFFFFFFF");
			}break;
			case MissionDescTextStyle.DESC_Green:
			{
				desc = string.Format(m_info.m_desc_raw, goalText, charText);
				desc = MissionManager.SetColorText(desc, "#2AFF00FF");
			}break;
			case MissionDescTextStyle.Progress_White:
			{
				desc = string.Format(m_info.m_desc_raw, goalText, charText) + countText;
				desc = MissionManager.SetColorText(desc, "#FFFFFFFF");
				
			}break;
		}
		
		return desc;
	}
}
