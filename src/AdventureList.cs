/*
 * Builds a drop-down list of travel destinations at the top of the screen and moves the player's
 * character to whichever one is picked. Init rebuilds the list each time home loads: a
 * customization entry, then one entry per non-null available adventure, placed at its giver's
 * entry-point slot. Each frame, Update puts a heal entry at the front while the character has
 * wounds and takes it out once healed. It also closes the list on a click outside it. OnGUI draws
 * the toggle button and the rows and handles picks, and IsMouseOver hit-tests with the same
 * rectangles.
 */
using System.Collections.Generic;
using UnityEngine;

public class AdventureList : MonoBehaviour {

    //Public variables
    public string buttonStyle = "button8x1white";
    /// <summary>
    /// Style used for the "Adventures" toggle button, while buttonStyle is used for every row of
    /// the open list.
    /// </summary>
    public string buttonStyleHL = "button8x1white";
    public Transform customizationEntry;
    public DirectionIndicator indicator;
    public bool isOpen = false;

    /// <summary>
    /// Created by the first Init and only cleared by later ones, so the same list object is kept
    /// across home loads.
    /// </summary>
    private List<ListEntry> entries;
    /// <summary>
    /// Holds the heal entry while it is in the list and null otherwise, so Update can tell whether
    /// it must add or remove it.
    /// </summary>
    private ListEntry saunaEntry;
    /// <summary>
    /// Set on enable and cleared on disable, so it is null whenever this component is inactive.
    /// </summary>
    public static AdventureList Instance { get; set; }

    void OnEnable()
    {
        Instance = this;
        // Subscribed only while enabled, so a disabled list is not rebuilt when home loads.
        Home.OnLoadHome += Init;
    }

    void OnDisable()
    {
        Instance = null;
        Home.OnLoadHome -= Init;
    }

    //Add Adventures to list
    void Init()
    {
        //Init Entries
        if (entries == null) entries = new List<ListEntry>();
        else entries.Clear();
        // Clear has already dropped the heal entry, so the reference is reset too. Update adds the
        // entry back on the next frame if the character is still wounded.
        saunaEntry = null;

        //Add customization entry
        entries.Add(new ListEntry("Customize Character", customizationEntry));

        //Add all other entries
        for (int i = 0; i < AdventureFactory.availableAdventures.Count; i++)
        {
            if (AdventureFactory.availableAdventures[i] != null)
            {
                // giverId indexes entryPointSlots to find the transform this entry leads to.
                entries.Add(new ListEntry(AdventureFactory.availableAdventures[i].adventureName, AdventureFactory.entryPointSlots[AdventureFactory.availableAdventures[i].giverId]));
            }
        }

        //Debugger
        if (Debug.isDebugBuild) Debug.Log("AdventureList loaded with " + entries.Count + " entries");
    }

    //Handle Clicking Outside
    void Update()
    {
        //Handle Special Entries
        if (saunaEntry == null && Player.GetCharacterData().wounds > 0)
        {
            // With no home or no sauna object, saunaEntry stays null, so this warning repeats
            // every frame while the character is wounded.
            if (Home.Instance == null || Home.Instance.saunaObject == null)
            {
                if (Debug.isDebugBuild) Debug.LogWarning("Sauna not found!");
            }
            else
            {
                Transform trans = Home.Instance.saunaObject.transform;
                saunaEntry = new ListEntry("Sauna (Heal)", trans);
                // Inserted at index 0 so the heal option is drawn as the first row, above the
                // customization entry.
                entries.Insert(0, saunaEntry);
            }
        }
        else if (saunaEntry != null && Player.GetCharacterData().wounds <= 0)
        {
            entries.Remove(saunaEntry);
            saunaEntry = null;
        }


        //Mouse Check
        if (isOpen && Input.GetMouseButtonUp(0) && !IsMouseOver()) Invoke("Close", 0.05f);
    }

    //Draw on UI
    void OnGUI()
    {
        // Other screens, such as the sign-in views, set RenderOnGUI to false to hide this
        // immediate-mode UI while they are shown.
        if (ScreenManager.RenderOnGUI == false)
        {
            return;
        }

        // The list is drawn only during unpaused play, and only when no adventure, loading screen
        // or store is active.
        if (!Game.IsPaused && Game.Instance.State == Gamestate.Play && !AdventureManager.Instance.enabled && !LoadingScreen.loading && !Store.Instance.isOpen)
        {
            //Set Skin
            useGUILayout = false;
            ScreenManager.SetGUISkin();

            //Adventures
            if (GUI.Button(new Rect(Screen.width * 0.5f - Screen.height * 0.25f, 0, Screen.height * 0.5f, Screen.height * 0.0625f), "Adventures", buttonStyleHL))
            {
                // The toggle is centred and is half the screen height wide and a sixteenth of it
                // tall. At 1920x1080 it spans x 690 to 1230 and y 0 to 67.5. Each click flips the
                // open state.
                isOpen = !isOpen;
            }

            //Draw List
            if (isOpen)
            {
                for (int i = 0; i < entries.Count; i++)
                {
                    // Row i sits at y = height/16 × (i+1), directly under the toggle. At 1080
                    // pixels, row 0 starts at 67.5 and row 1 at 135.
                    if (GUI.Button(new Rect(Screen.width * 0.5f - Screen.height * 0.25f, Screen.height * 0.0625f * (i + 1), Screen.height * 0.5f, Screen.height * 0.0625f), entries[i].name, buttonStyle))
                    {
                        //Debugger
                        if (Debug.isDebugBuild) Debug.Log("AdventureList entry " + entries[i].name + " at " + (entries[i].position));

                        //Indicator effect
                        indicator.MoveTo(Player.Instance.controller.character.transform.position + Vector3.up * 2f, entries[i].position);

                        //Close list
                        Invoke("Close", 0.05f);

                        //Set Target Collider
                        PlayerController.Instance.character.targetCollider = entries[i].position.GetComponent<Collider>();
                        // When the destination transform has no collider of its own, a collider on
                        // one of its children is used instead.
                        if (PlayerController.Instance.character.targetCollider == null)
                        {
                            if (Debug.isDebugBuild) Debug.Log("No collider in " + entries[i].name);
                            PlayerController.Instance.character.targetCollider = entries[i].position.GetComponentInChildren<Collider>();
                            if (PlayerController.Instance.character.targetCollider == null)
                            {
                                if (Debug.isDebugBuild) Debug.Log("No collider in " + entries[i].name);
                            }
                        }

                        //Move to Adventure
                        if (PlayerController.Instance.character.targetCollider != null)
                        {
                            // The character only walks when a collider was found. Otherwise the
                            // indicator still animates but the character stays put.
                            PlayerController.Instance.character.MoveTo(entries[i].position.position, false);
                        }
                    }
                }
            }
        }
    }

    //Check Mouse Over
    public bool IsMouseOver()
    {
        if (entries == null || Game.Instance.State != Gamestate.Play || Game.IsPaused) return false;

        Rect rect = new Rect();
        // When closed, the rectangle covers only the toggle. When open, it also covers every row:
        // at 1080 pixels with 3 entries its height is 67.5 × 4 = 270.
        if (!isOpen) rect = new Rect(Screen.width * 0.5f - Screen.height * 0.25f, 0, Screen.height * 0.5f, Screen.height * 0.0625f);
        else rect = new Rect(Screen.width * 0.5f - Screen.height * 0.25f, 0, Screen.height * 0.5f, Screen.height * 0.0625f * (entries.Count + 1));

        // Input.mousePosition counts y from the bottom, while GUI rectangles count it from the
        // top, so y is flipped before the test.
        return rect.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y));
    }

    /// <summary>
    /// Also called by name through Invoke with a 0.05 s delay, so renaming it would silently break
    /// those string calls.
    /// </summary>
    public void Close()
    {
        isOpen = false;
    }

    /// <summary>
    /// Pairs a row label with the transform the character is sent to; despite its name, position
    /// holds a Transform rather than a point.
    /// </summary>
    private class ListEntry
    {
        public string name;
        public Transform position;

        public ListEntry(string name, Transform position)
        {
            this.name = name;
            this.position = position;
        }
    }
}
