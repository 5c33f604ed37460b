/*
 * Lists the current user's players as rows, splits them into active and archived tabs, sorts the
 * rows and moves players between the tabs. Archived player IDs live in a static list that is read
 * from and written to a per-user file, one ID per line. IsArchived loads that list lazily, and
 * ResetArchivedList drops it. Start reads the file and then shows the active tab. Each tab switch
 * rebuilds the rows and sorts them through the first sort header. Archiving or restoring a player
 * updates the list, saves the file and plays a fly-to-tab animation.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System;
using QuateVia.player;
using QuateVia.user;
using QuateVia.files;
using IsolatedStorageException = System.IO.IsolatedStorage.IsolatedStorageException;

public class PlayerManager : MonoBehaviour {

    /// <summary>
    /// Passed with the current user's ID to DataStorage to locate the archive file.
    /// </summary>
    const string archivedPlayersFileName = "ArchivedPlayers";

    public GameObject PlayerListPrefab;
    public GameObject PlayersList;
    public GameObject playersTab;
    public GameObject archivedPlayersTab;

    /// <summary>
    /// Static so that IsArchived works without an instance; null means the file has not been read
    /// yet.
    /// </summary>
    static List<long> archivedPlayers;
    /// <summary>
    /// Every sort header in the scene, gathered in Start; Sort resets all of them except the
    /// clicked one.
    /// </summary>
    PlayerManagerSort[] SortFields;
    public PlayerManagerSort firstSort;
    public Scrollbar scrollbar;

    public Camera mainCamera;
    public Color playersBackColor;
    public Color archivedPlayersBackColor;

    /// <summary>
    /// Reads the file on first use, so it also works before Start has run.
    /// </summary>
    public static bool IsArchived(long playerID) {
        if (archivedPlayers == null) ReadArchivedPlayers();
        return archivedPlayers.Contains(playerID);
    }

    // Use this for initialization
    void Start () {
        // Must run before ShowPlayersButtonClicked, which sorts through these headers.
        SortFields = FindObjectsOfType<PlayerManagerSort>();
        // ListPlayers uses the list without a null check, so it is filled here first.
        ReadArchivedPlayers();
        ShowPlayersButtonClicked();
	}

    public void ShowPlayersButtonClicked() {
        ListPlayers(true);
        // Resetting to 0 makes Clicked choose the header's default direction instead of flipping
        // the previous one, so each tab opens in the same order.
        firstSort.sortValue = 0;
        firstSort.Clicked();
        mainCamera.backgroundColor = playersBackColor;
    }

    public void ShowArchivedPlayersButtonClicked() {
        ListPlayers(false);
        firstSort.sortValue = 0;
        firstSort.Clicked();
        mainCamera.backgroundColor = archivedPlayersBackColor;
    }

    /// <summary>
    /// With true it shows players not in the archive list; with false it shows only archived ones.
    /// </summary>
    void ListPlayers(bool activePlayers) {

        for (int i = PlayersList.transform.childCount - 1; i >= 0; i--)
        {
            Destroy(PlayersList.transform.GetChild(i).gameObject);
        }

        var players = UserHandler.Instance.CurrentUser.CurrentGroup.Players;
        for (int i = 0; i < players.Count; i++) {
            var player = players[i];
            if (player == null) continue;

            bool playerArchived = archivedPlayers.Contains(player.playerID);
            // Skips archived players on the active tab and active players on the archived tab.
            if (activePlayers && playerArchived || (activePlayers == false && playerArchived == false)) continue;

            if (player != null) {

                // Init below reads totalPlayTime and timeStamp from the overview, so the overview
                // is loaded from local data when missing.
                if (player.progressOverview == null) {
                    player.LoadLocalProgressOverview();
                }
                string contentLanguage = null;
                // Only for this game is the full progress loaded to get the immigrant content
                // language; otherwise the language stays null and the row shows no language
                // suffix.
                if (QuateVia.LaunchConfig.Instance.gameID == QuateVia.GameID.Karaikki)
                {
                    if (player.progress == null)
                    {
                        player.LoadLocalPlayerProgress();
                    }
                    contentLanguage = player.ImmigrantContentLanguage;
                }


                GameObject playerObject = GameObject.Instantiate(PlayerListPrefab);
                PlayerManagerElement elem = playerObject.GetComponent<PlayerManagerElement>();
                // The archived flag passed here is the inverse of the tab being shown.
                elem.Init(player.playerID, player.playerName, player.progressOverview.totalPlayTime, player.createdTimeStamp, player.progressOverview.timeStamp, !activePlayers, this, player.Thumbnail, contentLanguage);
                playerObject.transform.SetParent(PlayersList.transform, false);
            }
        }
    }

    /// <summary>
    /// A fresh list is created before the file is touched, so after a missing file or a read error
    /// IsArchived sees an empty or partly filled list rather than null.
    /// </summary>
    static void ReadArchivedPlayers() {

        try {
            archivedPlayers = new List<long>();
            FileInfo archivedPlayersFile = DataStorage.Instance.GetUserGameFile(UserHandler.Instance.CurrentUser.UserID, archivedPlayersFileName);
            if (archivedPlayersFile.Exists) {
                StreamReader sr = new StreamReader(new FileStream(archivedPlayersFile.FullName, FileMode.Open));
                using (sr) {
                    while (sr.EndOfStream == false) {
                        long id = 0;
                        string readText = sr.ReadLine();
                        // Lines that are not whole numbers are skipped and repeated IDs are kept
                        // once; for example, the lines "12", "x", "12" give [12].
                        if (long.TryParse(readText, out id)) {
                            if (archivedPlayers.Contains(id) == false) archivedPlayers.Add(id);
                        }
                    }
                }
            }
        }
        catch (IsolatedStorageException) {}
        catch (FileNotFoundException) {}
        catch (IOException) {}
        catch (System.Exception e) {
            // The isolated storage and I/O failures above are ignored silently; only other
            // exceptions reach this log.
            Debug.LogException(e);
        }
    }

    void SaveArchivedPlayers() {

        try {
            FileInfo archivedPlayersFile = DataStorage.Instance.GetUserGameFile(UserHandler.Instance.CurrentUser.UserID, archivedPlayersFileName);
            // FileMode.Create replaces any earlier file, so the file mirrors the whole in-memory
            // list, one ID per line, as ReadArchivedPlayers expects.
            StreamWriter sw = new StreamWriter(new FileStream(archivedPlayersFile.FullName, FileMode.Create));
            using (sw) {
                for (int i = 0; i < archivedPlayers.Count; i++)
                    sw.WriteLine(archivedPlayers[i].ToString());
            }
        }
        catch (FileNotFoundException) { }
        catch (System.Exception e) { Debug.LogException(e); }
    }


    public void UnArchivePlayerButtonClicked(PlayerManagerElement o) {
        // Removing an ID that is not in the list changes nothing, but the file is still rewritten.
        archivedPlayers.Remove(o.playerID);
        SaveArchivedPlayers();
        StartCoroutine(FlyToTab(o, playersTab));
    }

    public void ArchivePlayerButtonClicked(PlayerManagerElement o) {
        // The guard keeps the list free of duplicates; the animation plays either way.
        if (archivedPlayers.Contains(o.playerID) == false) {
            archivedPlayers.Add(o.playerID);
            SaveArchivedPlayers();
        }
        StartCoroutine(FlyToTab(o, archivedPlayersTab));
    }


    /// <summary>
    /// Strips the row down to its archive button, moves the button to the canvas, removes the row,
    /// then glides the button toward the target tab and destroys it on arrival.
    /// </summary>
    public IEnumerator FlyToTab(PlayerManagerElement player, GameObject tab) {
        GameObject buttonObj = player.archiveButton;
        // Disabled so that a second click cannot start another archive while the button is flying.
        buttonObj.GetComponent<Button>().interactable = false;

        LayoutElement layout = player.GetComponent<LayoutElement>();
        layout.enabled = true;
        for (int i = player.transform.childCount - 1; i >= 0; i--) {
            Transform child = player.transform.GetChild(i);
            layout.preferredHeight = Mathf.Max(layout.preferredHeight, child.GetComponent<RectTransform>().rect.height);
            if (child.gameObject != buttonObj) {
                Destroy(child.gameObject);
            }
        }

        // Passing true keeps the button's world position, so it starts from where the row was.
        buttonObj.transform.SetParent(buttonObj.GetComponentInParent<Canvas>().transform, true);
        buttonObj.AddComponent<PreventRayCast>();

        Vector3 velocity = Vector3.zero;
        if (player != null) GameObject.Destroy(player.gameObject);

        float animTime = 0.15f;
        float time = 0;

        // A sqrMagnitude above 4 means more than 2 units away; each frame SmoothDamp moves the
        // button part of the way with a 0.15 s smoothing time.
        while ((buttonObj.transform.position - tab.transform.position).sqrMagnitude > 4f) { // Close enough
            buttonObj.transform.position = Vector3.SmoothDamp(buttonObj.transform.position, tab.transform.position, ref velocity, animTime);
            time += Time.deltaTime;
            yield return null;
        }
        Destroy(buttonObj);
    }

	// Update is called once per frame
	void Update () {
	    
	}

    /// <summary>
    /// Drops the cached IDs so that the next IsArchived call rereads the file for whichever user is
    /// current then.
    /// </summary>
    internal static void ResetArchivedList() {
        archivedPlayers = null;
    }

    /// <summary>
    /// Clears the arrows of every other header, applies the new direction to the clicked one,
    /// reorders the rows and sets the scrollbar to 1.
    /// </summary>
    internal void Sort(PlayerManagerSort sorter, int sortValue) {
        for (int i = 0; i < SortFields.Length; i++) {
            if (SortFields[i] == sorter) continue;
            SortFields[i].SetSortValue(0);
        }

        sorter.SetSortValue(sortValue);
        Sort(sorter.SortField, sorter.sortValue);
        scrollbar.value = 1f;
    }

    /// <summary>
    /// Detaches every row, sorts the rows and reattaches them one by one, so their sibling order
    /// follows the sorted order.
    /// </summary>
    void Sort(int fieldType, int direction) {
        List<Transform> sortList = new List<Transform>();
        for (int i = PlayersList.transform.childCount - 1; i >= 0; i--) {
            sortList.Add(PlayersList.transform.GetChild(i));
            PlayersList.transform.GetChild(i).SetParent(null, false);
        }

        // List.Sort is not stable, so rows that compare equal may come back in any order.
        sortList.Sort(new PlayerManagerComparison(fieldType, direction));

        for (int i = 0; i < sortList.Count; i++) {
            sortList[i].SetParent(PlayersList.transform, false);
        }
    }



}

/// <summary>
/// Orders rows by a header's field index: 0 is name, 1 play time, 2 created date and 3 last played.
/// Direction 1 keeps ascending order, and -1 reverses it.
/// </summary>
class PlayerManagerComparison : IComparer<Transform> {
    int field;
    int direction;

    public PlayerManagerComparison(int field, int direction) {
        this.field = field;
        this.direction = direction;
    }

    public int Compare(Transform item1, Transform item2) {
        PlayerManagerElement elem1 = item1.GetComponent<PlayerManagerElement>();
        PlayerManagerElement elem2 = item2.GetComponent<PlayerManagerElement>();

        if (field == 0) {
            return elem1.GetName().CompareTo(elem2.GetName()) * direction;
        }
        else if (field == 1) { // Play time
            return (elem1.GetPlayTime().CompareTo(elem2.GetPlayTime()) * direction);
        }
        else if (field == 2) { // Created
            return (elem1.GetCreatedDate().CompareTo(elem2.GetCreatedDate()) * direction);
        }
        else if (field == 3) { // Last played
            return (elem1.GetLastPlayedDate().CompareTo(elem2.GetLastPlayedDate()) * direction);
        }
        // An unknown field index makes all rows compare equal.
        return 0;
    }
}
