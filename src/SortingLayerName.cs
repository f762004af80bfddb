// SortingLayerName
// 以2D角度重建遊戲資料夾與 Unity Sorting Layer 工作維持一致化
public static class SortingLayerName
{
	/// <summary>
	/// This is the multiplier for the Y-based sorting components: order = (int)(100 × y). A y of
	/// 1.234 gives 123, and the cast truncates toward zero, so -0.56 gives -56.
	/// </summary>
	public const int SORTING_ORDER_FACTOR = 100;

	public const string FG_VFX = "FGVFX";

	public const string MG_OBJECTS = "MGObjects";

	public const string FG_OBJECTS = "FGObjects";
	
	/** 房間 */
	public const string ROOM = "Room";

	/** 房間上層 */
	public const string ROOMUP = "RoomUp";

	/** 技能-物件 */
	public const string SKILL_PLAYER = "SkillPlayer";
	
	/** 技能-其他 */
	public const string SKILL_OTHER = "SkillOther";
	
	/** 角色 */
	public const string PLAYER = "Player";

	/** 技能-背景 */
	public const string SKILL_BG = "SkillBG";

	/** 背景的近景 */
	private static readonly string[] PARALLAX_NEARS = { "BGParallaxNear", "BGParallaxNear1", "BGParallaxNear2", "BGParallaxNear3", "BGParallaxNear4", "BGParallaxNear5", "BGParallaxNear6", "BGParallaxNear7", "BGParallaxNear8", "BGParallaxNear9", "BGParallaxNear10" };
	
	/// <summary>
	/// Shared by all callers. Together with m_indexFar, it picks which of the eleven names the
	/// properties return.
	/// </summary>
	private static int m_indexNear = 0;

	public static string SortingLayerNameParallaxNear
	{
		get
		{
			return PARALLAX_NEARS[m_indexNear];
		}
	}

	/** 背景的遠景 */
	private static readonly string[] PARALLAX_FARS = { "BGParallaxFar", "BGParallaxFar1", "BGParallaxFar2", "BGParallaxFar3", "BGParallaxFar4", "BGParallaxFar5", "BGParallaxFar6", "BGParallaxFar7", "BGParallaxFar8", "BGParallaxFar9", "BGParallaxFar10" };
	
	private static int m_indexFar = 0;

	public static string SortingLayerNameParallaxFar
	{
		get
		{
			return PARALLAX_FARS[m_indexFar];
		}
	}

	/// <summary>
	/// Advances both indexes together and wraps each to 0 after its last entry, so index 10 goes
	/// back to 0 and the near and far choices stay in step.
	/// </summary>
	public static void MoveToNextSortingLayerNameParallax()
	{
		m_indexFar = m_indexFar + 1;
		if(m_indexFar >= PARALLAX_FARS.Length)
		{
			m_indexFar = 0;
		}

		m_indexNear = m_indexNear + 1;
		if(m_indexNear >= PARALLAX_NEARS.Length)
		{
			m_indexNear = 0;
		}
	}

	/// <summary>
	/// Goes back to the first, unsuffixed names.
	/// </summary>
	public static void ResetSortingLayerNameParallax()
	{
		m_indexFar = 0;
		m_indexNear = 0;
	}
}
