using System;
using UnityEngine;

//This is an simple readme to help people with using the Asset. If you have an documentation or other kind of readme, you don't need it
public class Readme : ScriptableObject
{
    public Texture2D icon;
    public string title;
    /// <summary>
    /// Content split into sections, each with heading, text, link text and url strings.
    /// </summary>
    public Section[] sections;
    public bool loadedLayout;

    [Serializable]
    public class Section
    {
        public string heading, text, linkText, url;
    }
}
