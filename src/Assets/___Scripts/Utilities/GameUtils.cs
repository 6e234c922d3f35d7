/*
 * Turns objects into JSON that records concrete type names, so interface-typed data can be
 * rebuilt, and shortens the text by swapping long type, field and assembly names for short tokens.
 * Deserializing reverses that swap before parsing, so both directions must keep the same token
 * table. The remaining helpers dim or restore UI images, texts and buttons, and wrap a faction's
 * name in a rich-text color tag.
 */
using System;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class GameUtils
{
    // Serializer and Deserializer with Type Handling
    public static string SerializeInterface(System.Object obj)
    {
        // TypeNameHandling.Objects adds a "$type" entry to each object, and the simple assembly
        // format leaves version details out of those names.
        return shortenStr((JsonConvert.SerializeObject(obj, new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Objects,
            TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        })));
    }
    public static T DeserializeInterface<T>(string json)
    {
        // Tokens are expanded first, so only text made by SerializeInterface (or using the same
        // tokens) parses back to the original types.
        return JsonConvert.DeserializeObject<T>(extendStr((json)), new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Objects,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        });
    }
    #region SimplifyType
    static string shortenStr(string inputStr)
    {
        // Substitution runs over the whole JSON text, values included. Example:
        // {"$type":"CardJson, Assembly-CSharp"} becomes {"SP-3":"C-0, SP-1"}.
        return inputStr
            .Replace("Assembly-CSharp", "SP-1")
            .Replace("System.ValueTuple`3[[System.Int32, mscorlib],[System.Int32, mscorlib],[System.Int32, mscorlib]], mscorlib", "SP-2")
            .Replace("$type", "SP-3")

            .Replace("Income", "G-1")
            .Replace("Gold", "G-2")
            .Replace("BonusAP", "G-3")
            .Replace("AllAP", "G-4")
            .Replace("District", "G-5")

            .Replace("BuildingJson", "BD-0")
            .Replace("TearDownInProgress", "BD-1")
            .Replace("TearDownReplacementCard", "BD-2")
            .Replace("TeardownInvestors", "BD-3")
            .Replace("ReplacementBuildingInvestor", "BD-4")
            .Replace("TeardownInvestorsPlacement", "BD-5")
            .Replace("RoundCompleted", "BD-6")
            .Replace("DI_upgradingInvestor", "BD-7")
            .Replace("CardJson", "C-0")
            .Replace("AllegiancesVictoryPoint", "C-1")
            .Replace("ScoreJson", "S-0")

            .Replace("m_remainingTurns", "SS-1")
            .Replace("m_remainingDays", "SS-2")
            .Replace("m_viewablePlayers", "SS-3")
            .Replace("m_buildingBefore", "SS-4")
            .Replace("m_buildingAfter", "SS-5");
    }

    /// <summary>
    /// Undoes shortenStr. "TeardownInvestorsPlacement" was shortened to "BD-3Placement", since
    /// "TeardownInvestors" is replaced first. Expanding "BD-3" therefore restores the full name.
    /// </summary>
    static string extendStr(string inputStr)
    {
        return inputStr
            .Replace("SP-1", "Assembly-CSharp")
            .Replace("SP-2", "System.ValueTuple`3[[System.Int32, mscorlib],[System.Int32, mscorlib],[System.Int32, mscorlib]], mscorlib")
            .Replace("SP-3", "$type")

            .Replace("G-1", "Income")
            .Replace("G-2", "Gold")
            .Replace("G-3", "BonusAP")
            .Replace("G-4", "AllAP")
            .Replace("G-5", "District")

            .Replace("BD-0", "BuildingJson")
            .Replace("BD-1", "TearDownInProgress")
            .Replace("BD-2", "TearDownReplacementCard")
            .Replace("BD-3", "TeardownInvestors")
            .Replace("BD-4", "ReplacementBuildingInvestor")
            .Replace("BD-5", "TeardownInvestorsPlacement")
            .Replace("BD-6", "RoundCompleted")
            .Replace("BD-7", "DI_upgradingInvestor")

            .Replace("C-0", "CardJson")
            .Replace("C-1", "AllegiancesVictoryPoint")
            .Replace("S-0", "ScoreJson")

            .Replace("SS-1", "m_remainingTurns")
            .Replace("SS-2", "m_remainingDays")
            .Replace("SS-3", "m_viewablePlayers")
            .Replace("SS-4", "m_buildingBefore")
            .Replace("SS-5", "m_buildingAfter");
    }
    #endregion
    // SetActive Functions
    public static void SetActive(GameObject go, bool isActive)
    {
        Color originalColor = new Color32(255, 255, 255, 255), deactiveColor = new Color32(82, 82, 82, 192);
        // The object must carry an Image. Active restores opaque white, inactive applies a darker,
        // partly transparent tint.
        go.GetComponent<Image>().color = (isActive) ? originalColor : deactiveColor;
    }
    public static void SetActive(Image image, bool isActive)
    {
        Color originalColor = new Color32(255, 255, 255, 255), deactiveColor = new Color32(82, 82, 82, 192);
        image.color = (isActive) ? originalColor : deactiveColor;
    }
    public static void SetActive(Text text, bool isActive, bool isBlack = false)
    {
        Color originalColor = new Color32(255, 255, 255, 255), deactiveColor = new Color32(255, 255, 255, 96);
        // isBlack only matters when active. Inactive text always gets the faded color.
        text.color = (isActive) ? (isBlack) ? Color.black : originalColor : deactiveColor;
    }
    public static void SetActive(Button button, bool isActive)
    {
        Color originalColor = new Color32(255, 255, 255, 255), deactiveColor = new Color32(82, 82, 82, 192), deactiveText = new Color32(255, 255, 255, 96);
        // The Image tint, the first child Text and interactable all change together, so the button
        // also stops taking clicks when inactive.
        button.GetComponent<Image>().color = (isActive) ? originalColor : deactiveColor;
        if (button.GetComponentInChildren<Text>() != null)
        {
            button.GetComponentInChildren<Text>().color = (isActive) ? originalColor : deactiveText;
        }
        button.interactable = isActive;
    }

    // FactionColor Functions
    public static string FactionColorText(FactionType factionType, string frontText, string backText = "")
    {
        // frontText and backText surround the faction name inside the tag. For example, RED with
        // "Team " and "!" gives "<color=#cd0606>Team RED!</color>". Any other value throws.
        switch (factionType)
        {
            case FactionType.RED: return "<color=#cd0606>" + frontText + "RED" + backText + "</color>";
            case FactionType.BLUE: return "<color=#1e36ef>" + frontText + "BLUE" + backText + "</color>";
            case FactionType.WHITE: return "<color=#fbf0a9>" + frontText + "WHITE" + backText + "</color>";
            case FactionType.PURPLE: return "<color=#7e0cbf>" + frontText + "PURPLE" + backText + "</color>";
            case FactionType.GREEN: return "<color=#338705>" + frontText + "GREEN" + backText + "</color>";
            case FactionType.BROWN: return "<color=#a26201>" + frontText + "BROWN" + backText + "</color>";
            case FactionType.BLACK: return "<color=#000000>" + frontText + "BLACK" + backText + "</color>";
            default: throw new Exception("Error: No such faction type!");
        }
    }
}
