/*
 * Colors set keywords in the text as TextMeshPro rich-text tags, or underlines the whole string
 * when the component is a title, then writes the result to output. Rich-text rendering can be
 * switched off to show the raw tags, and Copy puts the displayed text, tags included, on the
 * system clipboard.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.Text.RegularExpressions;

public class TextChanger : MonoBehaviour
{
    public bool isTitle;
    [SerializeField]
    private TMP_Text output;

    private string[] yellow = {"\\bGM\\b", "\\bFree Action\\b"};
    private string[] violet = {"\\bPM\\b"};
    /// <summary>
    /// The lookbehind skips "Blackened" right after "Turncoat ", so that phrase is left for the
    /// darkRed pattern.
    /// </summary>
    private string[] red = {"(?<!\\bTurncoat\\s)\\bBlackened\\b", "\\bDespair\\b"};
    private string[] darkRed = {"\\bTurncoat( Blackened)?\\b"};
    private string[] cyan = {"\\bHope\\b", "\\bFounder\\b"};
    private string[] green = {"\\bTalk/Trade\\b"};
    private string[] bronze = {"\\bMonocoins?\\b"};

    public void InputText(string value)
    {
        string tempInput = value;
        if (!isTitle)
        {
            Dictionary<string, string> Specifics = new Dictionary<string, string>
            {
                { string.Join("|", yellow), "#FFD700" },
                { string.Join("|", violet), "#800080" },
                { string.Join("|", red), "#FF0000" },
                { string.Join("|", darkRed), "#630000" },
                { string.Join("|", cyan), "#00FFFF" },
                { string.Join("|", green), "#00FF00" },
                { string.Join("|", bronze), "#CD7F32" }
            };

            
            foreach(var item in Specifics)
            {
                // Each pass runs on text that already holds earlier tags, and $& wraps the whole
                // match, so "GM" becomes "<color=#FFD700>GM</color>".
                tempInput = Regex.Replace(tempInput, item.Key, $"<color={item.Value}>$&</color>");
                
            }
            
        }
        else
        {
            tempInput = "<u>" + tempInput + "</u>";
        }
        output.text = tempInput;
    }
    
    public void ActiveCode(bool isOn)
    {
        // Turning code view on disables rich text, so the tags show as plain characters.
        output.richText = !isOn;
    }
    
    public void Copy()
    {
        GUIUtility.systemCopyBuffer = output.text;
    }
}
