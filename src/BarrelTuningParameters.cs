/*
 * Component holding the barrel choices that CreateHazard picks from through Get.
 */
using UnityEngine;

public class BarrelTuningParameters : RatioParameters<BarrelTuningParameter> {
}
