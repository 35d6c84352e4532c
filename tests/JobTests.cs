/*
 * Tests the editor end to end. Each test builds a Scene, feeds it action lines through Run and
 * then checks controls, the card's styles and labels, or what was printed. Run swaps in the lines
 * as standard input, so the file-dialog stub reads its paths from the same text. Helpers write PNG
 * files for the loading and saving stubs. A test that acts twice passes the same scene back into
 * Run, so the second batch starts from the state the first left.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.UIElements;
using Xunit;

// The file dialog reads standard input, and the clipboard, RenderTexture.active and HOME are
// process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each job of the editor through the scene that the start builds, acted on by its action lines.
/// </summary>
public class JobTests
{
    private static readonly Color Red = new Color(1f, 0f, 0f), Green = new Color(0f, 1f, 0f);
    /// <summary>
    /// The text that the card is expected to show for an empty name, title or ability.
    /// </summary>
    private const string Unknown = "<color=#FF0000>???</color>";

    /// <summary>
    /// What the last run printed.
    /// </summary>
    private static string printed;

    private static Scene Run(string lines, Scene scene = null)
    {
        scene ??= new Scene();
        var stdout = Console.Out;
        var output = new StringWriter();
        // Console.In is not restored afterwards. The next Run replaces it, and the file dialog
        // needs it to be this reader while the actions run.
        Console.SetIn(new StringReader(lines));
        Console.SetOut(output);
        try
        {
            scene.Run(Console.In);
        }
        finally
        {
            Console.SetOut(stdout);
        }
        // Holds only this call's output, so a check on printed sees just the latest batch.
        printed = output.ToString();
        return scene;
    }

    private static Style Style(Scene scene, string element) => scene.card.rootVisualElement.Q(element).style;

    private static string Text(Scene scene, string label) => scene.card.rootVisualElement.Q<Label>(label).text;

    private static Texture2D Load(string path)
    {
        var request = UnityWebRequestTexture.GetTexture(path);
        request.SendWebRequest();
        return DownloadHandlerTexture.GetContent(request);
    }

    /// <summary>
    /// (byte) keeps the low eight bits of i times 7, so every channel, alpha included, varies from
    /// pixel to pixel; a pixel-by-pixel comparison after a save and reload is therefore a real
    /// check.
    /// </summary>
    private static string WritePng(int width, int height)
    {
        var texture = new Texture2D(width, height, TextureFormat.ARGB32, false);
        for (int i = 0; i < texture.pixels.Length; i++)
            texture.pixels[i] = (byte)(i * 7);

        // Named by size, so two calls with the same size overwrite one file.
        string path = Path.Combine(Path.GetTempPath(), $"job-test-{width}x{height}.png");
        File.WriteAllBytes(path, texture.EncodeToPNG());
        return path;
    }

    #region tabs and colours
    [Fact]
    public void TabShowsItsViewAndIsTheOneDisabledButton()
    {
        var scene = Run("Tab3");

        for (int i = 1; i <= 4; i++)
        {
            Assert.Equal(i == 3, scene.Find("View" + i).activeSelf);
            Assert.Equal(i != 3, scene.Get<Button>("Tab" + i).interactable);
        }
    }

    [Fact]
    public void SlidersAndHexColourTheTargetAndSwitchingLoadsItsColour()
    {
        // Both sliders start at 255, so setting G and B to 0 leaves red, #FF0000; the tint's 0.8
        // alpha comes from the script.
        var scene = Run("G 0\nB 0");
        Assert.Equal(new Color(1f, 0f, 0f, 0.8f), Style(scene, "Name_Holder").unityBackgroundImageTintColor);
        Assert.Equal("#FF0000", scene.Get<TMP_Text>("HexPlaceholder").text);

        // Switching the target to the text loads the text's colour, which is still white.
        Run("TargetText", scene);
        Assert.Equal("#FFFFFF", scene.Get<TMP_Text>("HexPlaceholder").text);

        Run("Hex #00FF00", scene);
        Assert.Equal(Green, Style(scene, "Name").color);
        Assert.Equal(Green, Style(scene, "Title").color);
        Assert.Equal(new Color(1f, 0f, 0f, 0.8f), Style(scene, "Name_Holder").unityBackgroundImageTintColor);

        // Switching back moves the sliders to the stored red while the text stays green.
        Run("TargetBack", scene);
        Assert.Equal(new[] { 255f, 0f, 0f }, new[] { "R", "G", "B" }.Select(c => scene.Get<Slider>(c).value));
        Assert.Equal("#FF0000", scene.Get<TMP_Text>("HexPlaceholder").text);
        Assert.Equal(Green, Style(scene, "Name").color);
    }

    [Fact]
    public void FieldsMoveTheirSliderAndBadValuesChangeNothing()
    {
        // Only "RInput 64" takes effect; 64 is 0x40, hence the hex #40FFFF. An empty value, "abc",
        // 300 and the five-digit or unknown hex strings leave the colour as it was. No "Exception"
        // in the output shows these are rejected without a throw.
        var scene = Run("RInput 64\nRInput\nRInput abc\nGInput 300\nHex #12345\nHex notacolour");

        Assert.DoesNotContain("Exception", printed);
        Assert.Equal(new[] { 64f, 255f, 255f }, new[] { "R", "G", "B" }.Select(c => scene.Get<Slider>(c).value));
        Assert.Equal("64", scene.Get<TMP_Text>("RPlaceholder").text);
        Assert.Equal("#40FFFF", scene.Get<TMP_Text>("HexPlaceholder").text);
        Assert.Equal(new Color(64 / 255f, 1f, 1f, 0.8f), Style(scene, "Name_Holder").unityBackgroundImageTintColor);
    }
    #endregion

    #region card data
    [Fact]
    public void NameCapitalsAreRedAndTitleIsShown()
    {
        var scene = Run("Name Ann Lee\nTitle Ultimate Baker");

        Assert.Equal("<color=#FF0000>A</color>nn <color=#FF0000>L</color>ee", Text(scene, "Name"));
        Assert.Equal("Ultimate Baker", Text(scene, "Title"));
    }

    [Fact]
    public void EmptyFieldsGiveARedUnknown()
    {
        var scene = Run("Name\nTitle\nAbility1\nAbility2\nAbility3");

        foreach (var label in new[] { "Name", "Title", "Primary_Name", "Secondary_Name", "Tertiary_Name" })
            Assert.Equal(Unknown, Text(scene, label));
    }

    [Theory]
    [InlineData(1, -205f)]
    [InlineData(2, -101f)]
    [InlineData(3, 0f)]
    public void AbilityCountShowsThatManyBoxesAndMovesThePanel(int count, float bottom)
    {
        // The slider starts at 1 and the stub fires only on a change. Going to 3 first makes the
        // later step to count fire even when count is 1; when count is 3 the second line fires
        // nothing.
        var scene = Run($"Abilities 3\nAbilities {count}");

        for (int i = 1; i <= 3; i++)
            Assert.Equal(i <= count, scene.Find("AbilityBox" + i).activeSelf);
        Assert.Equal(bottom, Style(scene, "Data").bottom);
        Assert.Equal($"Abilities: {count}", scene.Get<TMP_Text>("AbilityCounter").text);
    }

    [Fact]
    public void AbilitiesAreActiveOrPassiveAndQuotesArePulledClose()
    {
        // Active2 is turned on and then off, so it ends passive. Only the apostrophe and quote
        // inside words get cspace tags; the lone quote in "Quick ' step" is left as it is.
        var scene = Run("Active1 on\nActive2 on\nActive2 off\nActive3 on\nAbility1 Ann's \"Best\" Pie\nAbility2 Quick ' step");

        Assert.Equal("Primary Active", Text(scene, "Primary_Title"));
        Assert.Equal("Secondary Passive", Text(scene, "Secondary_Title"));
        Assert.Equal("Tertiary Active", Text(scene, "Tertiary_Title"));
        Assert.Equal("Ann<cspace=-10>'s</cspace> <cspace=-3>\"B</cspace>est\" Pie", Text(scene, "Primary_Name"));
        Assert.Equal("Quick ' step", Text(scene, "Secondary_Name"));
    }

    [Fact]
    public void CategorySetsTintIconSizeAndSpriteAndNoneGivesTheFirst()
    {
        var scene = Run("Rogue on");
        Assert.Equal(new Color(0.6f, 0.1f, 0.1f), Style(scene, "Data").unityBackgroundImageTintColor);
        Assert.Equal((96f, 48f), (Style(scene, "Icon").width, Style(scene, "Icon").height));
        Assert.Equal("RogueIcon", Style(scene, "Icon").backgroundImage.sprite.name);

        // With no category on, the scene falls back to the first category, Hero.
        Run("Rogue off", scene);
        Assert.Equal((64f, 64f), (Style(scene, "Icon").width, Style(scene, "Icon").height));
        Assert.Equal("HeroIcon", Style(scene, "Icon").backgroundImage.sprite.name);
    }

    [Fact]
    public void TagsAreHighlightedListedInPairsAndShown()
    {
        // Calm is turned on and then off, so only Brave and Kind are listed and shown.
        var scene = Run("Brave on\nCalm on\nKind on\nCalm off");

        Assert.Equal("Brave / Kind", Text(scene, "TagText"));
        Assert.Equal(Color.yellow, scene.Get<Image>("Brave").color);
        Assert.Equal(Color.white, scene.Get<Image>("Calm").color);
        Assert.Equal(DisplayStyle.Flex, Style(scene, "Kind").display);
        Assert.Equal(DisplayStyle.None, Style(scene, "Calm").display);
    }

    [Fact]
    public void AnEighthTagIsSwitchedBackOff()
    {
        // Only seven tags fit: the eighth is turned back off. The list pairs names with " / " and
        // starts each pair on a new line, so the odd last tag stands alone.
        var scene = Run(string.Join("\n", Scene.Tags.Select(tag => tag + " on")));

        Assert.False(scene.Get<Toggle>("Strong").isOn);
        Assert.Equal(Color.white, scene.Get<Image>("Strong").color);
        Assert.Equal(DisplayStyle.None, Style(scene, "Strong").display);
        Assert.Equal("Brave / Calm\nClever / Kind\nLoyal / Lucky\nQuick", Text(scene, "TagText"));
    }
    #endregion

    #region portraits
    /// <summary>
    /// The card portrait's size is its style, the counter's the Image's sizeDelta.
    /// </summary>
    private static (float, float) Size(Scene scene, string prefix) => prefix == ""
        ? (Style(scene, "Character").width.Value, Style(scene, "Character").height.Value)
        : (scene.Get<Image>("Counter").rectTransform.sizeDelta.x, scene.Get<Image>("Counter").rectTransform.sizeDelta.y);

    /// <summary>
    /// The card portrait's position is its style's left and bottom; the counter's is the Image's
    /// localPosition.
    /// </summary>
    private static (float, float) Position(Scene scene, string prefix) => prefix == ""
        ? (Style(scene, "Character").left.Value, Style(scene, "Character").bottom.Value)
        : (scene.Get<Image>("Counter").rectTransform.localPosition.x, scene.Get<Image>("Counter").rectTransform.localPosition.y);

    [Theory]
    [InlineData("", 768f, 1024f)]
    [InlineData("Counter", 364f, 512f)]
    public void PortraitMovesScalesAndLoads(string p, float width, float height)
    {
        // For the card, width 384 is applied with Keep on, so the height follows to 512. The
        // assertions also tie the X and Y slider ranges to half the full width and height.
        var scene = Run($"{p}X 100\n{p}Y -50\n{p}Keep\n{p}Scale\n{p}Width {width / 2}\n{p}Apply");

        Assert.Equal((100f, -50f), Position(scene, p));
        Assert.Equal((width / 2, height / 2), Size(scene, p));
        Assert.Equal((-width / 2, width / 2), (scene.Get<Slider>(p + "X").minValue, scene.Get<Slider>(p + "X").maxValue));
        Assert.Equal((-height / 2, height / 2), (scene.Get<Slider>(p + "Y").minValue, scene.Get<Slider>(p + "Y").maxValue));
        Assert.Equal(p + "KeepOn", scene.Get<Image>(p + "Keep").sprite.name);

        // Load takes the next line as its path; opening Scale afterwards shows the new 20 by 30
        // picture as its own original size.
        Run($"{p}Reset\n{p}Load\n{WritePng(20, 30)}\n{p}Scale", scene);
        Assert.Equal((0f, 0f), Position(scene, p));
        Assert.Equal((20f, 30f), Size(scene, p));
        Assert.Equal("Original 20x30", scene.Get<TMP_Text>(p + "Original").text);
    }

    [Theory]
    [InlineData("", 768f, 1024f)]
    [InlineData("Counter", 364f, 512f)]
    public void PortraitScaleDialogRules(string p, float width, float height)
    {
        // "abc" is ignored and Keep starts off, so only the width is halved and the preview
        // reports the pending size.
        var scene = Run($"{p}Scale\n{p}Width {width / 2}\n{p}Width abc");
        Assert.Equal((width / 2, height), Size(scene, p));
        Assert.Equal($"Preview {width / 2}x{height}", scene.Get<TMP_Text>(p + "Preview").text);

        Run($"{p}Height {height / 2}", scene);
        Assert.Equal((width / 2, height / 2), Size(scene, p));

        Run($"{p}Cancel", scene);
        Assert.Equal((width, height), Size(scene, p));

        // With Keep on, a quarter height brings the width to a quarter as well.
        Run($"{p}Keep\n{p}Scale\n{p}Height {height / 4}", scene);
        Assert.Equal((width / 4, height / 4), Size(scene, p));

        // Origin returns to the full size. A missing file prints a message naming the file but no
        // exception. The final empty line cancels the second dialog.
        Run($"{p}Origin\n{p}Load\n{Path.Combine(Path.GetTempPath(), "missing.png")}\n{p}Load\n", scene);
        Assert.Equal((width, height), Size(scene, p));
        Assert.Equal($"Preview {width}x{height}", scene.Get<TMP_Text>(p + "Preview").text);
        Assert.Contains("missing.png", printed);
        Assert.DoesNotContain("Exception", printed);
    }

    [Fact]
    public void PictureTakesAFixedSizeSpriteFromALoadedPng()
    {
        // A 40 by 40 picture is smaller than the fixed 64 by 64 rectangle, and the test expects no
        // sprite to be set.
        var scene = Run($"PictureLoad\n{WritePng(40, 40)}");
        Assert.Null(scene.Get<Image>("Picture").sprite);

        // The sprite cuts 64 by 64 from the 100 by 80 texture and keeps the full texture behind
        // it.
        Run($"PictureLoad\n{WritePng(100, 80)}", scene);
        var sprite = scene.Get<Image>("Picture").sprite;
        Assert.Equal((64f, 64f), (sprite.rect.width, sprite.rect.height));
        Assert.Equal(100, sprite.texture.width);
    }
    #endregion

    #region text and saving
    [Fact]
    public void TextIsColouredTitleUnderlinedCodeShownAndCopied()
    {
        // The title is underlined and "Hope" is coloured. TextCode turns off rich text only for
        // the text output, and Copy puts the tagged text on the clipboard.
        var scene = Run("TitleInput Rules\nTextInput Spend Hope\nTextCode on\nTextCopy");

        Assert.Equal("<u>Rules</u>", scene.Get<TMP_Text>("TitleOutput").text);
        Assert.Equal("Spend <color=#00FFFF>Hope</color>", scene.Get<TMP_Text>("TextOutput").text);
        Assert.False(scene.Get<TMP_Text>("TextOutput").richText);
        Assert.True(scene.Get<TMP_Text>("TitleOutput").richText);
        Assert.Equal("Spend <color=#00FFFF>Hope</color>", GUIUtility.systemCopyBuffer);
    }

    [Fact]
    public void EachKeywordGroupHasItsColourAndTurncoatBlackenedIsOne()
    {
        // "Turncoat Blackened" gets one colour as a phrase, and each word alone keeps its own
        // colour.
        var scene = Run("TextInput GM Free Action PM Despair Blackened Turncoat Blackened Turncoat Founder Talk/Trade Monocoin");

        Assert.Equal("<color=#FFD700>GM</color> <color=#FFD700>Free Action</color> <color=#800080>PM</color> "
            + "<color=#FF0000>Despair</color> <color=#FF0000>Blackened</color> <color=#630000>Turncoat Blackened</color> "
            + "<color=#630000>Turncoat</color> <color=#00FFFF>Founder</color> <color=#00FF00>Talk/Trade</color> "
            + "<color=#CD7F32>Monocoin</color>", scene.Get<TMP_Text>("TextOutput").text);
    }

    [Fact]
    public void CardAndCounterAreSavedInDownloads()
    {
        // The scripts save into Downloads under HOME, so the test points HOME at a fresh temporary
        // folder and restores it afterwards.
        string home = Directory.CreateTempSubdirectory().FullName, oldHome = Environment.GetEnvironmentVariable("HOME");
        Directory.CreateDirectory(Path.Combine(home, "Downloads"));
        Environment.SetEnvironmentVariable("HOME", home);
        try
        {
            var scene = new Scene();
            var texture = Load(WritePng(5, 3));
            // The card is given a loaded 5 by 3 texture so that the saved pixels can be compared.
            // The counter keeps its blank 364 by 512 render texture.
            Scene.Set(scene.Get<ImageDownloader>("Editor"), "cardTexture", texture);
            Run("SaveCard\nSaveCounter", scene);

            var card = Load(Path.Combine(home, "Downloads", "card.png"));
            Assert.Equal((5, 3), (card.width, card.height));
            Assert.Equal(texture.pixels, card.pixels);
            var counter = Load(Path.Combine(home, "Downloads", "counter.png"));
            Assert.Equal((364, 512), (counter.width, counter.height));
        }
        finally
        {
            Environment.SetEnvironmentVariable("HOME", oldHome);
            Directory.Delete(home, true);
        }
    }
    #endregion
}
