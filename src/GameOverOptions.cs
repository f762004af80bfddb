/*
 * Declares seven option kinds, numbered 0 to 6 in order, and a value struct that holds one kind
 * with a screen size, an integer and a float, all private; RandOptions returns null.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameOverOptions : MonoBehaviour {

    public enum eGOOptionType {
        OPT_GETGIFT = 0,
        OPT_CDGIFT,
        OPT_AD,
        OPT_IGPOFFER,
        OPT_SPECIALGACHA_CHAR,
        OPT_SPECIALGACHA_ROOM,
        OPT_GACHACHAR,
    }

    public struct GOOption {
        private eGOOptionType optionType;
        private int screenSize;
        private int intParam;
        private float floatParam;
    }

    public List<GOOption> RandOptions()
    {
        return null;
    }

}
