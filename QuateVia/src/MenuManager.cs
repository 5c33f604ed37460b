using UnityEngine;

/// <summary>
/// Knows the scene's menu; a menu is open while its object is active.
/// </summary>
public class MenuManager : Singleton<MenuManager>
{
    public GameObject menu;

    public bool InMenus()
    {
        return menu != null && menu.activeInHierarchy;
    }
}
