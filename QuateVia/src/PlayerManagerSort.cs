/*
 * A sortable column header. Clicked picks a direction, PlayerManager.Sort resets the other headers
 * and reorders the rows, and SetSortValue shows the matching arrow.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PlayerManagerSort : MonoBehaviour {

    /// <summary>
    /// Field index that PlayerManagerComparison understands.
    /// </summary>
    public int SortField = 0;
    public PlayerManager manager;
    public Image up;
    public Image down;
    public int sortValue = 0;
    public int defaultSortDirection = 1;

	// Use this for initialization
	void Start () {
        SetSortValue(0);
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// 0 hides both arrows, 1 shows the down arrow and -1 the up arrow; any other value leaves the
    /// arrows unchanged.
    /// </summary>
    public void SetSortValue(int value) {
        sortValue = value;
        if (sortValue == 0) {
            up.gameObject.SetActive(false);
            down.gameObject.SetActive(false);
        }
        else if (sortValue == 1) {
            up.gameObject.SetActive(false);
            down.gameObject.SetActive(true);
        }
        else if (sortValue == -1) {
            up.gameObject.SetActive(true);
            down.gameObject.SetActive(false);
        }

    }

    public void Clicked() {
        // An unsorted header starts in its default direction; later clicks flip between 1 and -1.
        if (sortValue == 0) {
            sortValue = defaultSortDirection;
        }
        else {
            sortValue = -sortValue;
        }
        
        manager.Sort(this, sortValue);
    }
}
