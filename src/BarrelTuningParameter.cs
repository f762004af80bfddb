/*
 * Serializable data for one barrel choice, built on RatioParameter.
 */
using System;

[Serializable]
public class BarrelTuningParameter : RatioParameter {
}
