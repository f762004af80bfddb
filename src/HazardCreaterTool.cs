/*
 * Static helpers that drop entries from the RatioGameObjects component on a HazardCreater's
 * GameObject and give the removed weight to the entries that stay. Each of the four methods runs
 * the same two passes. The first pass counts the matching entries and sums their Ratio. The second
 * builds a smaller array of the entries that do not match, shares the sum out evenly among them,
 * and assigns the array back to Ratios. The methods differ only in what counts as a match: a
 * CoinMarker tag, the lack of that tag, a Target name, or a SceneObjectInfo location type.
 */
using UnityEngine;


public class HazardCreaterTool : MonoBehaviour
{

    /// <summary>
    /// Removes entries whose Target is tagged CoinMarker. Example: CoinMarker 20, A 30, B 50 gives
    /// one removal and a sum of 20. The two survivors get 20 / 2 = 10 each, so A becomes 40 and B
    /// becomes 60, and the total stays 100.
    /// </summary>
    public static void RemoveRatioGameObjectCoinMarkers(HazardCreater creater)
    {
        RatioGameObjects ratioGameObjects = creater.gameObject.GetComponent<RatioGameObjects> ();
        var removeCount = 0;
        var ratioCount = 0;
        foreach (RatioGameObject ratioGameObject in ratioGameObjects.Ratios)
        {
            if (ratioGameObject.Target.CompareTag("CoinMarker"))
            {
                removeCount++;
                ratioCount += ratioGameObject.Ratio;
            }
        }

        if (removeCount > 0)
        {
            // The new size is only right if the second pass keeps exactly the entries the first
            // pass did not count. If the two filters stop being exact complements, the write index
            // runs past the array or leaves empty slots.
            RatioGameObject[] ratioGameObjectsNew = new RatioGameObject[ratioGameObjects.Ratios.Length - removeCount];
            // When every entry matched, the array stays empty and is still assigned, so Ratios
            // ends up with no entries.
            if (ratioGameObjectsNew.Length > 0)
            {
                // This is integer division, so any remainder is lost: 10 spread over 3 survivors
                // adds 3 to each and drops 1 from the total.
                ratioCount /= ratioGameObjectsNew.Length;
                // From here on, removeCount is reused as the write index into the new array.
                removeCount = 0;
                foreach (RatioGameObject ratioGameObject in ratioGameObjects.Ratios)
                {
                    if (!ratioGameObject.Target.tag.Equals("CoinMarker"))
                    {
                        RatioGameObject ratioGameObjectNew = ratioGameObject;
                        ratioGameObjectNew.Ratio += ratioCount;
                        ratioGameObjectsNew[removeCount] = ratioGameObjectNew;
                        removeCount++;
                    }
                }
            }
            ratioGameObjects.Ratios = ratioGameObjectsNew;
        }
    }


    /// <summary>
    /// Mirror of the method above: it keeps only the CoinMarker-tagged entries and shares the
    /// weight of all the others among them.
    /// </summary>
    public static void RemoveRatioGameObjectNOCoinMarkers(HazardCreater creater)
    {
        RatioGameObjects ratioGameObjects = creater.gameObject.GetComponent<RatioGameObjects> ();
        var removeCount = 0;
        var ratioCount = 0;
        foreach (RatioGameObject ratioGameObject in ratioGameObjects.Ratios)
        {
            if (!ratioGameObject.Target.tag.Equals("CoinMarker"))
            {
                removeCount++;
                ratioCount += ratioGameObject.Ratio;
            }
        }

        if (removeCount > 0)
        {
            RatioGameObject[] ratioGameObjectsNew = new RatioGameObject[ratioGameObjects.Ratios.Length - removeCount];
            if (ratioGameObjectsNew.Length > 0)
            {
                ratioCount /= ratioGameObjectsNew.Length;
                removeCount = 0;
                foreach (RatioGameObject ratioGameObject in ratioGameObjects.Ratios)
                {
                    if (ratioGameObject.Target.CompareTag("CoinMarker"))
                    {
                        RatioGameObject ratioGameObjectNew = ratioGameObject;
                        ratioGameObjectNew.Ratio += ratioCount;
                        ratioGameObjectsNew[removeCount] = ratioGameObjectNew;
                        removeCount++;
                    }
                }
            }
            ratioGameObjects.Ratios = ratioGameObjectsNew;
        }
    }


    public static void RemoveRatioGameObjectViaName(HazardCreater creater, string name)
    {
        if (name == null)
        {
            return;
        }

        // Unity adds a (Clone) suffix to the names of instantiated objects, so the suffix is
        // stripped before comparing against the Target names.
        name = name.Replace("(Clone)", string.Empty);
        RatioGameObjects ratioGameObjects = creater.gameObject.GetComponent<RatioGameObjects>();
        var removeCount = 0;
        var ratioCount = 0;
        foreach (RatioGameObject ratioGameObject in ratioGameObjects.Ratios)
        {
            if (ratioGameObject.Target.name.Equals(name))
            {
                removeCount++;
                ratioCount += ratioGameObject.Ratio;
            }
        }


        if (removeCount > 0)
        {


            RatioGameObject[] ratioGameObjectsNew = new RatioGameObject[ratioGameObjects.Ratios.Length - removeCount];
            if (ratioGameObjectsNew.Length > 0)
            {
                ratioCount /= ratioGameObjectsNew.Length;
                removeCount = 0;
                foreach (RatioGameObject ratioGameObject in ratioGameObjects.Ratios)
                {
                    if (!ratioGameObject.Target.name.Equals(name))
                    {

                        RatioGameObject ratioGameObjectNew = ratioGameObject;
                        ratioGameObjectNew.Ratio += ratioCount;
                        ratioGameObjectsNew[removeCount] = ratioGameObjectNew;
                        removeCount++;
                    }
                }
            }

            ratioGameObjects.Ratios = ratioGameObjectsNew;
        }
    }


    /// <summary>
    /// An entry whose Target has no SceneObjectInfo never matches, so it is always kept.
    /// </summary>
    public static void RemoveRatioGameObjectViaLocationType(HazardCreater creater, SceneObjectLocationType locationType)
    {
        RatioGameObjects ratioGameObjects = creater.gameObject.GetComponent<RatioGameObjects>();
        var removeCount = 0;
        var ratioCount = 0;
        foreach (RatioGameObject ratioGameObject in ratioGameObjects.Ratios)
        {
            SceneObjectInfo sceneObjectInfo = ratioGameObject.Target.GetComponent<SceneObjectInfo>();
            if (sceneObjectInfo && sceneObjectInfo.LocationType == locationType)
            {
                removeCount++;
                ratioCount += ratioGameObject.Ratio;
            }
        }

        if (removeCount > 0)
        {
            RatioGameObject[] ratioGameObjectsNew = new RatioGameObject[ratioGameObjects.Ratios.Length - removeCount];
            if (ratioGameObjectsNew.Length > 0)
            {
                ratioCount /= ratioGameObjectsNew.Length;
                removeCount = 0;
                foreach (RatioGameObject ratioGameObject in ratioGameObjects.Ratios)
                {
                    SceneObjectInfo sceneObjectInfo = ratioGameObject.Target.GetComponent<SceneObjectInfo>();
                    // The null test keeps entries without a SceneObjectInfo, which matches the
                    // first pass, where only entries that have one could be counted.
                    if (sceneObjectInfo == null || (sceneObjectInfo && sceneObjectInfo.LocationType != locationType))
                    {
                        RatioGameObject ratioGameObjectNew = ratioGameObject;
                        ratioGameObjectNew.Ratio += ratioCount;
                        ratioGameObjectsNew[removeCount] = ratioGameObjectNew;
                        removeCount++;
                    }
                }
            }
            ratioGameObjects.Ratios = ratioGameObjectsNew;
        }
    }

}
