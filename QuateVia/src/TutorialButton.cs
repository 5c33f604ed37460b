/*
 * Shows tutorial hint objects on a clickable control until the player clicks it, then records the
 * tutorial key in the player's progress and removes the hints and this component. Hints appear
 * only while the control reports itself clickable and any prerequisite key is already recorded;
 * Update re-checks this every frame, and a progress-change subscription clears the lock once the
 * prerequisite appears. One search order, an EventDispatcher first and then a Selectable, decides
 * both clickability and where the click listener goes.
 */
using UnityEngine;
using UnityEngine.UI;

[DisallowMultipleComponent]
public class TutorialButton : MonoBehaviour
{
    private delegate bool ClickableDelegate();
    private ClickableDelegate isClickableMethod;

    [SerializeField] private TutorialKey key;
    [SerializeField] private TutorialKey prereqKey;
    [SerializeField] private GameObject[] tutorialObjectPrefabs;
    private GameObject[] tutorialObjectInstances;
    private bool locked;

    private QuateVia.player.PlayerProgress progress;
    private bool tutorialObjectsActive;

    private void OnEnable()
    {
        progress = QuateVia.player.PlayerHandler.CurrentPlayer.progress;
        // A key already recorded means this tutorial is done, so only this component is destroyed
        // and nothing is shown.
        if (progress.ListContains<TutorialKey>(QuateVia.player.ProgressID.playerTutorial, key))
        {
            Destroy(this);
            return;
        }
        locked = false;
        if (prereqKey != TutorialKey.None && !progress.ListContains<TutorialKey>(QuateVia.player.ProgressID.playerTutorial, prereqKey))
        {
            locked = true;
        }
        // The clickability check is resolved once and kept across later enables.
        if (isClickableMethod == null)
        {
            SetIsClickableMethod();
        }
        DetermineTutorialObjectsActive();
    }

    private void Start()
    {
        // Without a prerequisite the button is never locked, so no subscription is needed.
        if (prereqKey != TutorialKey.None)
        {
            progress.ProgressChangeEvent += ProgressChanged;
        }
    }

    private void ProgressChanged(QuateVia.player.DataChangeImportance importance)
    {
        locked = !progress.ListContains<TutorialKey>(QuateVia.player.ProgressID.playerTutorial, prereqKey);
        // Once the prerequisite is recorded the handler unsubscribes itself.
        if (!locked)
        {
            progress.ProgressChangeEvent -= ProgressChanged;
        }
    }

    private void OnDestroy()
    {
        // progress is null if OnEnable never ran; during game exit the unsubscribe is skipped.
        if (prereqKey != TutorialKey.None && !QuateVia.Game.Exited && progress != null)
        {
            progress.ProgressChangeEvent -= ProgressChanged;
        }
    }

    private void DetermineTutorialObjectsActive()
    {
        bool active = isClickableMethod() && !locked;
        // Listeners change only on a transition, so a click handler is never added twice; the flag
        // starts false, so an inactive start does nothing.
        if (active == tutorialObjectsActive)
        {
            return;
        }
        tutorialObjectsActive = active;
        if (tutorialObjectsActive) AddClickListener();
        else RemoveClickListener();
        if (tutorialObjectsActive && tutorialObjectInstances == null)
        {
            // Hint instances are created on first activation, as children keeping their prefab
            // local transform, and after that only toggled.
            tutorialObjectInstances = new GameObject[tutorialObjectPrefabs.Length];
            for (int i = 0; i < tutorialObjectPrefabs.Length; i++)
            {
                tutorialObjectInstances[i] = GameObject.Instantiate(tutorialObjectPrefabs[i]);
                tutorialObjectInstances[i].transform.SetParent(transform, false);
            }
        }
        if (tutorialObjectInstances != null)
        {
            foreach (GameObject t in tutorialObjectInstances)
            {
                t.SetActive(tutorialObjectsActive);
            }
        }

    }

    private void Update()
    {
        // Polled each frame because clickability can change without any event.
        DetermineTutorialObjectsActive();
    }
    public void OnClickEvent(QuateVia.game.MouseEvent e)
    {
        RemoveClickListener();
        Close();
    }

    public void OnButtonClick()
    {
        RemoveClickListener();
        Close();
    }

    public void OnToggle(bool value)
    {
        // A toggle closes the tutorial only when switched on.
        if (value)
        {
            RemoveClickListener();
            Close();
        }
    }

    private void Close()
    {
        // The hint instances exist here, since listeners are added only on activation, which
        // creates them in the same call.
        QuateVia.player.PlayerHandler.CurrentPlayer.progress.AddToList<TutorialKey>(QuateVia.player.ProgressID.playerTutorial, key, true);
        foreach (GameObject gameObject in tutorialObjectInstances)
        {
            Destroy(gameObject);
        }
        Destroy(this);
    }

    private void SetIsClickableMethod()
    {
        EventDispatcher comp = gameObject.GetComponentInChildrenRecursive<EventDispatcher>();
        if (comp != null)
        {
            isClickableMethod = comp.IsClickable;
            return;
        }
        Selectable compSelectable = gameObject.GetComponentInChildrenRecursive<Selectable>();
        if (compSelectable != null)
        {
            isClickableMethod = compSelectable.IsInteractable;
            return;
        }
        // With neither component found the check always returns false, so hints never appear.
        if (isClickableMethod == null)
        {
            Debug.Log(name + " not clickable");
            isClickableMethod = delegate
            {
                return false;
            };
        }
    }

    private void AddClickListener()
    {
        EventDispatcher comp = gameObject.GetComponentInChildrenRecursive<EventDispatcher>();
        if (comp != null)
        {
            comp.gameObject.AddEventListener<QuateVia.game.MouseClickedEvent>(OnClickEvent);
            return;
        }
        Selectable compSelectable = gameObject.GetComponentInChildrenRecursive<Selectable>();
        if (compSelectable != null)
        {
            // Only Button and Toggle get a listener; another Selectable can show the hints but
            // never closes them.
            if (compSelectable is Button)
            {
                ((Button)compSelectable).onClick.AddListener(OnButtonClick);
            }
            else if (compSelectable is Toggle)
            {
                ((Toggle)compSelectable).onValueChanged.AddListener(OnToggle);
            }
        }
    }
    
    private void RemoveClickListener()
    {
        EventDispatcher comp = gameObject.GetComponentInChildrenRecursive<EventDispatcher>();
        if (comp != null)
        {
            comp.gameObject.RemoveEventListener<QuateVia.game.MouseClickedEvent>(OnClickEvent);
            return;
        }
        Selectable compSelectable = gameObject.GetComponentInChildrenRecursive<Selectable>();
        if (compSelectable != null)
        {
            if (compSelectable is Button)
            {
                ((Button)compSelectable).onClick.RemoveListener(OnButtonClick);
            }
            else if (compSelectable is Toggle)
            {
                ((Toggle)compSelectable).onValueChanged.RemoveListener(OnToggle);
            }
        }
    }
}
