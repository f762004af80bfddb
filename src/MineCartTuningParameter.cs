/*
 * Declares mine-cart track tuning entries and their container, adding nothing to the ratio bases.
 */
using UnityEngine;

[System.Serializable]
public class MineCartTuningParameter : RatioParameter
{

}

public class MineCartTuningParameters : RatioParameters<MineCartTuningParameter>
{

}
