/*
 * One zipline spawn entry: the screen edge the rider starts from and the speed given to its hook.
 */
using System;

[Serializable]
public class ZiplineTuningParameter : RatioParameter {

    public bool appearLeft = false;
    public float speed;

}

public class ZiplineTuningParameters : RatioParameters<ZiplineTuningParameter> {
}
