/*
 * Loads the localization XML file "Languages/<code>" from Resources for the device language, and
 * looks up strings in it by XPath. The singleton is created on first access, and Awake runs during
 * CreateInstance, so the file is already loaded when Get is first used. Failures are logged, and
 * Get then falls back to returning the requested path itself.
 */
using System;
using UnityEngine;
using System.Xml;

public class LanguageManager : ScriptableObject {
    private XmlDocument mainDoc;
    private XmlElement root;
    private static LanguageManager instance = null;

    public static LanguageManager Instance {
        get {
            if (instance == null)
                instance = ScriptableObject.CreateInstance<LanguageManager>();

            return instance;
        }
    }

    void Awake() {
        LoadLanguage(GetLanguage());
    }

    void OnDestroy() {
        mainDoc = null;
        root = null;
    }

    public void LoadLanguage(string language) {
        try {
            mainDoc = new XmlDocument();
            // A null resolver stops the document from fetching external DTDs or entities.
            mainDoc.XmlResolver = null;
            // A missing asset makes textAsset null. The resulting exception is caught below, and
            // root keeps its previous value.
            TextAsset textAsset = Resources.Load("Languages/" + language) as TextAsset;
            mainDoc.LoadXml(textAsset.text);
            root = mainDoc.DocumentElement;
        } catch (Exception e) {
            Debug.Log(e.Message);
        }
    }

    public string Get(string path) {
        try {
            // The path is an XPath expression evaluated against the document root. If root is
            // null, the exception is caught and the path is returned.
            XmlNode node = root.SelectSingleNode(path);
            if (node == null) {
                return path;
            }
            string text = node.InnerText;
            // Turns the two-character sequence backslash-n stored in the XML text into a real line
            // break.
            text = text.Replace("\\n", "\n");

            return text;
        } catch (Exception e) {
            Debug.Log(e.Message);
            return path;
        }
    }

    public static string GetLanguage() {
        // Any language not listed falls back to "en". Vietnamese uses the code "vn".
        switch(Application.systemLanguage) {
            case SystemLanguage.French: return "fr";
            case SystemLanguage.German: return "de";
            case SystemLanguage.Portuguese: return "pt";
            case SystemLanguage.Spanish: return "es";
            case SystemLanguage.Vietnamese: return "vn";
            default: return "en";
        }
    }
}
