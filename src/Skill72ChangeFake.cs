/*
 * Stands in for a disguised character: it keeps the original appearance script and ID, counts the
 * non-transition rooms entered, and once the count reaches the hold number hands the look back
 * through ShowSelf and removes its own object. Init must run first to set these values.
 */
using UnityEngine;

public class Skill72ChangeFake : MonoBehaviour {
	// 原始外观脚本
	protected Skill72Change m_original;
	// 原始角色ID
	protected int m_originalID;

	// 已切换房间数量
	protected int m_roomCount;
	// 最少保持的房间数量
	protected int m_holdRoomNum = 1;

	// 初始化
	public void Init(Skill72Change original, int selfID, int holdRoomNum) {
		m_original = original;
		m_originalID = selfID;
		m_holdRoomNum = holdRoomNum;
		m_roomCount = 0;
	}

	// 恢复原始角色
	private void Restore() {
		// 显示原始外观
		if (m_original) {
			m_original.ShowSelf(GetComponent<CharacterBase>());
			// 删除自身
			Destroy(this.gameObject);
		}
	}

	// 结算切换房间数目
	public bool CountRoom(Room kRoom) {
		// 隧道不算进去
		if (kRoom is TransitionRoom) {
			return false;
		}

		// With m_holdRoomNum 2, the second real room schedules Restore and returns true; each
		// later room also returns true and schedules it again.
		m_roomCount++;
		if (m_roomCount >= m_holdRoomNum) {
			// 恢复原始角色
			Invoke("Restore", 0.3f);
			return true;
		}

		return false;
	}

	// 死亡，只要摧毁原始外观
	public void OnDie() {
		Destroy(m_original.gameObject);
	}

	// 获得原始角色ID
	public int GetOriginalID() {
		return m_originalID;
	}

	// 继承原始外观的假标记
	public void TransferFakeSign(CharacterBase kCharacter) {
		if (m_original && kCharacter) {
			m_original.AddFakeSign(kCharacter);
		}
	}

	// 是否可以恢复原始外观
	public bool CanRestore() {
		if (m_roomCount >= m_holdRoomNum) {
			return true;
		}
		return false;
	}
}
