using UnityEngine;


/// <summary>
/// Plain data class, not a MonoBehaviour, so Start and Update are never called by Unity.
/// </summary>
public class sjSceneSegement
{
    [SerializeField]
    public string name;
    [SerializeField]
    public int number;
    [SerializeField]
    public int width; //暂时取值 10
    [SerializeField]
    public int height; // 暂时取值 28
    [SerializeField]
    public bool isVectical;	//默认竖线

    #region 生成 node

    /// <summary>
    /// 世界转换
    /// </summary>
    [SerializeField]
    public Vector3 worldPosition;

    #endregion

    // Use this for initialization
    void Start () {

    }
	
	// Update is called once per frame
	void Update () {
		
	}
}
