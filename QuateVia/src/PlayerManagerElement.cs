/*
 * Shows one row of the player list. Init fills its texts, icons and background from a player's
 * data and keeps the raw values that PlayerManagerComparison sorts by. The row's archive button
 * hands it back to its PlayerManager to archive or restore it.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using TMPro;

using QuateVia;

public class PlayerManagerElement : MonoBehaviour {

    public long playerID;
    public Image icon;
    public TextMeshProUGUI nameText;
    public TextMeshProUGUI idText;
    public TextMeshProUGUI playTime;
    public TextMeshProUGUI createdTime;
    public TextMeshProUGUI lastPlayedTime;
    PlayerManager manager;
    public Image inIcon;
    public Image outIcon;
    bool archivedPlayer;

    static string dateFormat = "dd.MM.yyyy";

    string playerName;
    long playTimeValue;
    DateTime lastPlayedTimeValue;
    DateTime createdTimeValue;

    public GameObject archiveButton;
    string contentLanguage;
    public void Init(long playerID, string name, long playTime, DateTime createdTime, DateTime lastPlayedTime, bool archivedPlayer, PlayerManager manager, Texture2D texture, string contentLanguage) {
        this.playerID = playerID;
        this.manager = manager;
        createdTimeValue = createdTime;
        lastPlayedTimeValue = lastPlayedTime;
        // Must be set before SetName, which appends the language to the name.
        this.contentLanguage = contentLanguage;

        idText.text = playerID.ToString();
        // The ID is shown only with cheats on or in a debug build.
        idText.gameObject.SetActive(QuateVia.Ekapeli.CheatsEnabled || QuateVia.Game.IsDebugBuild);

        SetName(name);
        SetPlayTime(playTime);
        SetDate(this.createdTime, createdTime);
        SetDate(this.lastPlayedTime, lastPlayedTime);

        this.archivedPlayer = archivedPlayer;
        if (archivedPlayer == true) {
            inIcon.gameObject.SetActive(false);
            outIcon.gameObject.SetActive(true);
            // Archived rows show the out icon and a gray background.
            GetComponent<Image>().color = new Color32(200, 200, 200, 255); // Gray
        }
        else {
            inIcon.gameObject.SetActive(true);
            outIcon.gameObject.SetActive(false);
        }


        if (texture != null)
        {
            // The pivot is the bottom-left corner at one pixel per unit; without a texture the
            // icon is hidden.
            Sprite newSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero, 1.0f);
            icon.sprite = newSprite;
        } else
        {
            icon.enabled = false;
        }

        
    }

    void SetName(string name) {
        playerName = name;
        nameText.text = name;
        if (!string.IsNullOrEmpty(contentLanguage))
        {
            // TextMeshPro rich text shows the language in capitals at reduced opacity, while
            // GetName still returns the bare name, so sorting ignores the suffix.
            nameText.text += " <alpha=#70>(<allcaps>" + contentLanguage + "</allcaps>)";
        }
    }

    public string GetName() {
        return playerName;
    }

    public long GetPlayTime() {
        return playTimeValue;
    }

    public DateTime GetCreatedDate() {
        return createdTimeValue;
    }

    public DateTime GetLastPlayedDate() {
        return lastPlayedTimeValue;
    }

    /// <summary>
    /// Integer division truncates: 5,400,000 ms gives 1 hour and 30 minutes, "1h 30m", and 59,999
    /// ms gives "0m".
    /// </summary>
    void SetPlayTime(long milliseconds) {
        playTimeValue = milliseconds;
        long hours = milliseconds / 3600000;
        long minutes = (milliseconds - hours * 3600000) / 60000;
        if (hours > 0)
            playTime.text = hours.ToString() + "h " + minutes.ToString() + "m";
        else
            playTime.text = minutes.ToString() + "m";
    }

    void SetDate(TextMeshProUGUI textField, DateTime dateTime) {

        // A default DateTime with zero ticks means no date and leaves the field blank.
        if (dateTime.Ticks == 0) {
            textField.text = string.Empty;
        }
        else {
            // Subtracting UtcNow minus Now adds the local UTC offset; at UTC+2, a time of 23:00
            // shows as the next day.
            TimeSpan epochOffset = DateTime.UtcNow - DateTime.Now;
            dateTime -= epochOffset;
            textField.text = dateTime.ToString(dateFormat);
        }
    }

    public void ArchivePlayerButtonClicked() {
        // The same button is used in both tabs; the row's archived flag picks the direction.
        if (archivedPlayer) {
            manager.UnArchivePlayerButtonClicked(this);
        }
        else {
            manager.ArchivePlayerButtonClicked(this);
        }
    }
}
