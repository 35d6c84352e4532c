/*
 * Mirrors editor inputs onto a UI Toolkit card: name, title, up to three ability titles and names,
 * a category that sets the card tint and icon, and up to seven tags. Start wires the category and
 * tag toggles and looks up each card element by name, so the public handlers depend on it having
 * run. Empty text inputs show a red "???" placeholder. Rich-text tags colour capital letters and
 * tighten spacing after quote marks. Tag toggles and the card's tag icons are matched by index.
 * The ability count both shows the editor boxes and shifts the ability panel.
 */
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UIElements;
using UnityEngine.UI;

public class DataChanger : MonoBehaviour
{
	#region scroll resize
	[SerializeField] private GameObject[] abilityBoxes_editor;
    [SerializeField] private TMP_Text abilityCounter;
    /// <summary>
    /// Number of abilities shown; AbilityChange lays out the counts 1 to 3.
    /// </summary>
    private byte abilityCount = 1;
    #endregion

    #region Categories
    [SerializeField] private Category_Editor[] categories;
    #endregion

    #region Document
    [SerializeField] private UIDocument document;

    private Label
        _name,
        _charaTitle;
    private VisualElement
        _abilities,
        iconImg;
    private Label[]
        _abilityTitles,
        _abilityNames;

    private Label tagText;
    private VisualElement icons;
    private VisualElement[] tags;
    #endregion

    #region tags
    [SerializeField] private UnityEngine.UI.Toggle[] categoryToggles, tagToggles;
    
    /// <summary>
    /// Upper limit on how many tag toggles may be on at once.
    /// </summary>
    private readonly byte maxToggles = 7;
    #endregion

    void Start()
	{
		foreach (var toggle in categoryToggles)
		{
			toggle.onValueChanged.AddListener(_ => ChangeCategory());
		}

		foreach (var toggle in tagToggles)
		{
			// Each lambda captures its own toggle and ignores the bool, because TagChange re-reads
			// every toggle.
			toggle.onValueChanged.AddListener(b => TagChange(toggle));
		}

        var root = document.rootVisualElement;

        _name = root.Q<Label>("Name");
        _charaTitle = root.Q<Label>("Title");

        iconImg = root.Q<VisualElement>("Icon");

        _abilities = root.Q<VisualElement>("Data");
        _abilityTitles = new Label[]
        {
            root.Q<Label>("Primary_Title"),
            root.Q<Label>("Secondary_Title"),
            root.Q<Label>("Tertiary_Title")
        };

        _abilityNames = new Label[]
        {
            root.Q<Label>("Primary_Name"),
            root.Q<Label>("Secondary_Name"),
            root.Q<Label>("Tertiary_Name")
        };

		icons = root.Q<VisualElement>("CardIcons");

        // The children keep their order, and tag toggle i controls child i, so there must be at
        // least as many children as tag toggles.
        var newList = new List<VisualElement>();
        foreach (var icon in icons.Children())
        {
            newList.Add(icon);
        }
        tags = newList.ToArray();

        foreach(var tag in tags)
		{
            tag.style.display = DisplayStyle.None;
        }

        tagText = root.Q<Label>("TagText");
    }

    #region simple data
    void TagChange(UnityEngine.UI.Toggle changedToggle)
    {
        StringBuilder stb = new StringBuilder();

        // active counts the tag names written so far; amount counts the toggles that are on.
        byte active = 0;
        int amount = 0;

        //Colors Update
        foreach (var tag in tagToggles)
        {
            if (tag.isOn)
			{
                amount++;
            }

            tag.GetComponent<UnityEngine.UI.Image>().color = tag.isOn ? Color.yellow : Color.white;
        }

        // Example: with 7 tags on, switching on an eighth makes amount 8, so that toggle is
        // switched back off.
        if (changedToggle.isOn && amount > maxToggles)
        {
            // Setting isOn fires onValueChanged, so TagChange runs again with the lower count
            // before this call finishes.
            changedToggle.isOn = false;
        }

        for (int i = 0; i < tagToggles.Length; i++)
        {
            if (tagToggles[i].isOn)
            {
                // Separators alternate so tags appear two per line; four tags give "A / B\nC / D".
                if (active > 0)
                    stb.Append(active % 2 == 1 ? " / " : "\n");

                // The toggle GameObject's name is the text shown for that tag.
                stb.Append(tagToggles[i].name);
                active++;
            }

			tags[i].style.display = tagToggles[i].isOn ? DisplayStyle.Flex : DisplayStyle.None;
        }

		tagText.text = stb.ToString();
    }

    public void NameChanged(string name)
    {
        var newText = new StringBuilder();

        foreach (var letter in name)
        {
            // Each uppercase letter is wrapped in a red colour tag; for example, "Abe" gives
            // "<color=#FF0000>A</color>be".
            if (char.IsUpper(letter))
                newText.Append($"<color=#FF0000>{letter}</color>");
            else
                newText.Append(letter);
        }
        _name.text = newText.Length > 0 ? newText.ToString() : "<color=#FF0000>???</color>";
    }

    public void UltChanged(string talent)
    {
        _charaTitle.text = talent != "" ? talent : "<color=#FF0000>???</color>";
    }

    //Resize the first scroll
    public void ArrayResize(float value)
    {
        abilityCount = (byte)value;
        abilityCounter.text = "Abilities: " + value.ToString();

        AbilityChange();
    }

    public void AbilityChange()
    {
        for (byte i = 0; i < abilityBoxes_editor.Length; i++)
        {
            // Box i is shown when i < abilityCount; for example, a count of 2 shows boxes 0 and 1.
            if (i <= abilityCount - 1)
                abilityBoxes_editor[i].SetActive(true);
            else
                abilityBoxes_editor[i].SetActive(false);
        }

        // Counts other than 1, 2 or 3 leave the panel's bottom offset as it was.
        switch (abilityCount)
        {
            case 1:
                //Only the first
                _abilities.style.bottom = -205;
                break;

            case 2:
                //No third
                _abilities.style.bottom = -101;
                break;

            case 3:
                //All three
                _abilities.style.bottom = 0f;
                break;

            default:
                break;
        }
    }
    #endregion

    #region Abilities
    public void Active1(bool value)
    {
        _abilityTitles[0].text = "Primary " + (value ? "Active" : "Passive");
    }

    public void Active2(bool value)
    {
        _abilityTitles[1].text = "Secondary " + (value ? "Active" : "Passive");
    }

    public void Active3(bool value)
    {
        _abilityTitles[2].text = "Tertiary " + (value ? "Active" : "Passive");
    }

    public void Name1(string value)
    {
        // Only the empty string gets the placeholder; other text goes through EditName.
        _abilityNames[0].text = value != "" ? EditName(value) : "<color=#FF0000>???</color>";
    }

    public void Name2(string value)
    {
        _abilityNames[1].text = value != "" ? EditName(value) : "<color=#FF0000>???</color>";
    }

    public void Name3(string value)
    {
        _abilityNames[2].text = value != "" ? EditName(value) : "<color=#FF0000>???</color>";
    }

    private string EditName(string value)
    {
        // An apostrophe and the word character after it are wrapped in a cspace tag; for example,
        // "Don't" gives "Don<cspace=-10>'t</cspace>".
        string newValue = Regex.Replace(value,
            @"\u0027(\w)",
            "<cspace=-10>'$1</cspace>"
            );

        // The same for a double quote followed by a word character, with -3 spacing; a closing
        // quote before a space is left alone.
        newValue = Regex.Replace(newValue,
            @"\u0022(\w)",
            "<cspace=-3>\"$1</cspace>"
            );

        return Regex.Replace(newValue,
            @"<cspace=(\d+)></cspace>",
            string.Empty
            );
    }
    #endregion

    #region Card
    void ChangeCategory()
    {
        // Categories match category toggles by index. The first toggle that is on wins, and
        // category 0 is used when none is on.
        Category_Editor newCat = categories[0];

        for (byte i = 0; i < categoryToggles.Length; i++)
        {
            if (categoryToggles[i].isOn)
            {
                newCat = categories[i];
                break;
            }
        }

        _abilities.style.unityBackgroundImageTintColor = newCat.cardColor;
		// newSize is applied as the icon's width and height.
		iconImg.style.width = newCat.newSize.x;
		iconImg.style.height = newCat.newSize.y;
        iconImg.style.backgroundImage = new StyleBackground(newCat.icon);
    }
    #endregion
}
