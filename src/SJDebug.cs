/*
 * Debug helper that reads background music names from an XML TextAsset at Start. Each call to
 * DebugNextBGMusic loads the next name as a clip from Resources, plays it on a loop through the
 * global object's AudioSource, and writes the name onto a button label.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

    public class SJDebug : MonoBehaviour
    {
        [SerializeField]
        public TextAsset DebugXML;
        private XmlDocument _debugDoc = null;
        private int _curPlayingBGMIndex = 0;

        private List<string> _BGMList = new List<string>();

        private void Start()
        {
            LoadDebugXML();
            LoadBGMNames();
        }

        private void LoadDebugXML()
        {
            _debugDoc = new XmlDocument();
            // LoadXml throws on malformed text, and DebugXML must be assigned before Start runs.
            _debugDoc.LoadXml( DebugXML.text );
        }

        private void LoadBGMNames()
        {
            if (_debugDoc == null)
                return;

            _BGMList.Clear();
            // Expected shape: BGMs elements directly under the root hold BGM elements, each with a
            // Name element whose first child's text becomes the entry. Any other nodes are
            // ignored.
            var node = _debugDoc.DocumentElement;
            foreach ( XmlNode item in node.ChildNodes )
            {
                if (item.Name.Equals("BGMs"))
                {
                    foreach ( XmlNode child in item.ChildNodes )
                    {
                        if ( child.Name.Equals("BGM") )
                        {
                            var sub = child.SelectSingleNode("Name");
                            if (sub != null)
                            {
                                _BGMList.Add(sub.FirstChild.Value.ToString());
                            }
                        }
                    }
                }
            }
        }

        public void DebugNextBGMusic()
        {
            if (_BGMList.Count < 1)
                return;

            // The index starts at 0 and advances before anything plays, so with three names,
            // successive calls play entries 1, 2 and then 0.
            _curPlayingBGMIndex = (_curPlayingBGMIndex + 1)%_BGMList.Count;
            
            string BGMName = _BGMList[_curPlayingBGMIndex];

            var clip = Resources.Load("Debug/BGM/" + BGMName) as AudioClip;
            // If no clip loads from Debug/BGM/<name>, the music does not change, but the label
            // below still shows the new name.
            if (clip != null)
            {
                var global = Singleton<GameManager>.Instance().GetGlobal();
                if (global)
                {
                    global.GetComponent<AudioSource>().clip = clip;
                    global.GetComponent<AudioSource>().loop = true;
                    global.GetComponent<AudioSource>().Play();

                }
            }

            //modify ui
            var uiText = transform.FindChild("BtnSwitchBGM/Text");
            if (uiText != null )
            {
                var text = uiText.GetComponent<Text>();
                if ( text != null )
                {
                    text.text = "BGM-" + BGMName;
                }
            }


        }
    }
