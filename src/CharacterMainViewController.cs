/*
 * Builds and switches the character menu's scrollable sections: a stat overview, a perk list,
 * equipment and skin slots, home buildings, and store-like views for changing equipment, skins and
 * buildings. Initialize stores the character data and fills the overview, perk, home and equipment
 * panels. It parks three of them offscreen and then calls ShowSection. ShowSection slides the old
 * panel out and the new one in with LeanTween and points the ScrollRect at the new panel. The
 * change views are rebuilt each time they are entered. Buttons inside expanded panels call Equip,
 * EquipSkin, Purchase, PurchaseSkin or BuyHomeUpgrade, which change the data, rebuild the affected
 * panels and ask the CharacterMenu to refresh.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class CharacterMainViewController : MonoBehaviour
{
    /// <summary>
    /// Prefabs cloned for each row: stat bars in the overview, perk panels for perks, equipment,
    /// skins and buildings, and placeholders for empty equipment slots.
    /// </summary>
    [SerializeField]
    CharacterStatBar statsBarPrefab;
    [SerializeField]
    CharacterPerkPanel perkDisplayPrefab;
    [SerializeField]
    EmptyEquipmentSlotPanel emptyEquipmentSlotPrefab;
    [SerializeField]
    GameObject buttonPanelPrefab;

    /// <summary>
    /// Its content is swapped to whichever section panel ShowSection brings in, so scrolling always
    /// acts on the visible list.
    /// </summary>
    [SerializeField]
    ScrollRect infoScroll;
    [SerializeField]
    RectTransform sectionHighlighter;

    [SerializeField]
    RectTransform overViewButtonTransform;

    /// <summary>
    /// One content panel per Section; ShowSection maps every Section except Unknown to one of
    /// these.
    /// </summary>
    [SerializeField]
    RectTransform overViewContentPanel;
    [SerializeField]
    RectTransform perksContentPanel;
    [SerializeField]
    RectTransform equipmentContentPanel;
    [SerializeField]
    RectTransform skinChangeContentPanel;
    [SerializeField]
    RectTransform equipmentChangeContentPanel;
    [SerializeField]
    RectTransform homeContentPanel;
    [SerializeField]
    RectTransform homeNewBuildingContentPanel;
    [SerializeField]
    RectTransform homeUpgradeContentPanel;
    [SerializeField]
    GameObject emptyHomeUpgradePrefab;
    [SerializeField]
    GameObject noEquipmentPrefab;
    
    /// <summary>
    /// Cloned into each expandable panel as its action button (Change, Equip, Buy, Upgrade).
    /// </summary>
    [SerializeField]
    Button basicButtonPrefab;
    [SerializeField]
    Button backButtonPrefab;

    /// <summary>
    /// Replaces the panel background of items and skins that can be equipped without paying.
    /// </summary>
    [SerializeField]
    Sprite ownedItemBackgroundSprite;

    /// <summary>
    /// Panel currently shown; null until the first ShowSection, which is why the old panel is
    /// null-checked there.
    /// </summary>
    RectTransform currentContentPanel;

    // data
    CharacterData characterData;
    CareerData careerData;
    /// <summary>
    /// Perks grouped by effect type, rebuilt on every Initialize.
    /// </summary>
    Dictionary<Perk.EffectType, List<Perk>> activePerkEffects;
    private CharacterMenu menu;
    /// <summary>
    /// When false, equipment, skin and home panels get no Change or Upgrade buttons, empty
    /// equipment slots get no placeholder, and no add-building panel is shown.
    /// </summary>
    bool isPlayer;

    /// <summary>
    /// Last expanded details panel per parent content panel, so it can be collapsed when a sibling
    /// expands.
    /// </summary>
    private Dictionary<RectTransform, CharacterMenuDetailsPanel> activePanels = new Dictionary<RectTransform, CharacterMenuDetailsPanel>();


    /// <summary>
    /// Filled by MakeHomeView and read by MakeNewBuildingView and MakeUpgradeBuildingView, so
    /// MakeHomeView has to run before either of them.
    /// </summary>
    List<Perk> availableHomeUpgrades;

    /// <summary>
    /// CurrentSection and CurrentSectionParams let ShowSection skip a switch to the section already
    /// shown; they also survive a second Initialize, so the same section reopens.
    /// </summary>
    public Section CurrentSection { get; private set; }
    public object CurrentSectionParams { get; private set; }

    /// <summary>
    /// Must run before any Show method, because every builder reads characterData, careerData and
    /// menu. Opponent is non-null only for challenges.
    /// </summary>
    public void Initialize(CharacterData characterData, CareerData careerData, CharacterMenu menu, bool isPlayer, CharacterData opponent)
    {
        this.characterData = characterData;
        this.careerData = careerData;
        this.menu = menu;
        this.isPlayer = isPlayer;

         // A null list or one with fewer than two entries triggers auto selection before any
         // equipment perks are read.
         if (characterData.selectedEquipment == null || characterData.selectedEquipment.Count<2)
             characterData.AutoSelectEquipment();

        if (opponent != null) //for challenges
            if (opponent.selectedEquipment == null || opponent.selectedEquipment.Count < 2)
                opponent.AutoSelectEquipment();


        // Perks from the stored perk ids, the equipment perks and the home upgrades are merged
        // into one list and then grouped by effect type.
        activePerkEffects = new Dictionary<Perk.EffectType, List<Perk>>();
        
        List<Perk> perks = new List<Perk>();
        for (int i = 0; i < characterData.perks.Count; i++)
        {
            perks.Add(Perk.Get(characterData.perks[i]));
        }
        perks.AddRange(characterData.equipmentPerks);
        perks.AddRange(characterData.homeUpgrades);

        for (int i = 0; i < perks.Count; i++)
        {
            // With an opponent present, perks whose IsActiveBeforeCombat returns true are left out
            // of the grouping; without an opponent all perks are kept.
            if (opponent!=null && perks[i].IsActiveBeforeCombat(characterData, opponent)) continue;

            // For example, two perks sharing an effect type end up in one list of two under that
            // key.
            if (activePerkEffects.ContainsKey(perks[i].effectType))
                activePerkEffects[perks[i].effectType].Add(perks[i]);
            else
                activePerkEffects.Add(perks[i].effectType, new List<Perk>() { perks[i] });
        }

        // MakeHomeView must precede any later building view, because it fills
        // availableHomeUpgrades.
        MakeOverview();
        MakePerkView();
        MakeHomeView();
        MakeEquipmentView();

        // Hidden panels sit 1000 units to the left, the same x that ShowSection tweens outgoing
        // panels to, so the next slide-in starts from there.
        perksContentPanel.localPosition = -Vector3.right * 1000;
        perksContentPanel.gameObject.SetActive(false);

        equipmentContentPanel.localPosition = -Vector3.right * 1000;
        equipmentContentPanel.gameObject.SetActive(false);

        homeContentPanel.localPosition = - Vector3.right * 1000;
        homeContentPanel.gameObject.SetActive(false);

        // CurrentSection is reset to Unknown so the section check in ShowSection passes even when
        // the previous section is reshown. The freshly built panel is then displayed, and the kept
        // CurrentSectionParams reopens the same equipment slot.
        var target = CurrentSection == Section.Unknown ? Section.Overview : CurrentSection;
        CurrentSection = Section.Unknown;
        ShowSection(target, CurrentSectionParams);
    }

    /// <summary>
    /// Adds one stat bar per Perk.EffectType whose always plus conditional level is above zero. The
    /// panel is activated for the rebuild and then returned to its previous active state, so
    /// rebuilding never reveals a hidden section.
    /// </summary>
    void MakeOverview()
    {
        bool wasActive = overViewContentPanel.gameObject.activeSelf;
        overViewContentPanel.gameObject.SetActive(true);
        DestroyChildren(overViewContentPanel.GetComponent<Transform>());

        foreach (Perk.EffectType effectType in System.Enum.GetValues(typeof(Perk.EffectType)))
        {
			float levelAlways = Perk.GetAlwaysLevel(characterData, effectType);
			float levelConditional = Perk.GetConditionalLevel(characterData, effectType);

			// Example: levels 0 and 0.5 sum to 0.5, so a bar is added; 0 and 0 sum to 0, so that
			// effect type is skipped.
			if ((levelAlways + levelConditional) > 0)
			{
				GameObject go = GameObject.Instantiate(statsBarPrefab.gameObject);
				var bar = go.GetComponent<CharacterStatBar>();
				bar.Init(characterData, effectType);
				go.transform.SetParent(overViewContentPanel, false);

				// Only expansion is handled: expanding a bar collapses the previously expanded bar
				// of the overview, while collapsing does nothing extra.
				bar.ContentModeChanged += (bool showFullInfo) =>
				{
					if (showFullInfo)
					{
						HandlePanelExpanded(bar, overViewContentPanel);
					}
				};
			}
		}

        overViewContentPanel.gameObject.SetActive(wasActive);
    }

    /// <summary>
    /// Lists an aging pseudo-perk first when aging is above zero, then each of the character's
    /// perks. Perks whose id appears among the values of Perk.religionPerks or Perk.clanPerks are
    /// filtered out.
    /// </summary>
    void MakePerkView()
    {
        DestroyChildren(perksContentPanel.GetComponent<Transform>());
		if (characterData.aging > 0)
		{
			Perk agingPerk = Aging.GetAgingAsPerk(characterData.aging);
			AddPanelForPerk(agingPerk, perksContentPanel);
		}

		for (int i = 0; i < characterData.perks.Count; i++)
        {
            Perk perk = Perk.Get(characterData.perks[i]);
            if (!Perk.religionPerks.ContainsValue(perk.id) && !Perk.clanPerks.ContainsValue(perk.id) ) 
                AddPanelForPerk(perk, perksContentPanel);
        }
    }

    /// <summary>
    /// Rebuilds the equipment list in a fixed order: weapon, shield, hat, beard for male characters
    /// only, chest, wrist, then the current skin. The panel's earlier active state is restored
    /// afterwards, as in MakeOverview.
    /// </summary>
    void MakeEquipmentView()
    {
        bool isActive = equipmentContentPanel && equipmentContentPanel.gameObject.activeSelf;
        equipmentContentPanel.gameObject.SetActive(true);
        DestroyChildren(equipmentContentPanel.GetComponent<Transform>());
        AddEquipmentPanel(Equipment.Slot.WeaponHand);
        AddEquipmentPanel(Equipment.Slot.ShieldHand);
        AddEquipmentPanel(Equipment.Slot.Hat);
        if (characterData.gender == Gender.Male)
            AddEquipmentPanel(Equipment.Slot.Beard);
        AddEquipmentPanel(Equipment.Slot.Chest);
        AddEquipmentPanel(Equipment.Slot.Wrist);

        AddCurrentSkinPanel();

        equipmentContentPanel.gameObject.SetActive(isActive);
    }

    /// <summary>
    /// A filled slot gets its perk panel, plus a hidden Change button for the player that opens the
    /// store for that slot. An empty slot gets a placeholder for the player only, and nothing for
    /// other characters.
    /// </summary>
    private void AddEquipmentPanel(Equipment.Slot slot)
    {
        Perk perk = characterData.GetEquipmentPerkForSlot(slot);

        if (perk != null)
        {
            var panel = AddPanelForPerk(perk, equipmentContentPanel);

            if (isPlayer)
            {
                GameObject go = GameObject.Instantiate(basicButtonPrefab.gameObject);
                RectTransform rt = go.GetComponent<RectTransform>();
                RectTransform panelRect = panel.GetComponent<RectTransform>();
                // The button is parented into the panel, stretched by SetupButtonTransform and
                // moved to the last sibling index.
                rt.SetParent(panelRect);
                SetupButtonTransform(rt);
                rt.SetSiblingIndex(panelRect.childCount - 1);
                go.GetComponentInChildren<Text>(true).text = "Change";
                // ContentModeChanged shows the button only while the panel displays its full
                // content.
                panel.ContentModeChanged += (bool showContent) =>
                {
                    go.SetActive(showContent);
                };
                go.GetComponent<Button>().onClick.AddListener(() =>
                {
                    ShowEquipmentStore(slot);
                });
                go.SetActive(false);
            }
        }
        else if (isPlayer)
        {
            AddEmptyEquipmentPanel(slot, equipmentContentPanel);
        }
    }

    /// <summary>
    /// The current skin always gets a panel built from characterData.Texture. For the player it
    /// also gets a hidden Change button that opens the skin store.
    /// </summary>
    private void AddCurrentSkinPanel()
    {
        var panel = AddPanelForSkin(characterData.Texture, equipmentContentPanel);

       if (isPlayer)
        {
            GameObject go = GameObject.Instantiate(basicButtonPrefab.gameObject);
            RectTransform rt = go.GetComponent<RectTransform>();
            RectTransform panelRect = panel.GetComponent<RectTransform>();
            rt.SetParent(panelRect);
            SetupButtonTransform(rt);
            rt.SetSiblingIndex(panelRect.childCount - 1);
            go.GetComponentInChildren<Text>(true).text = "Change";
            panel.ContentModeChanged += (bool showContent) =>
            {
                go.SetActive(showContent);
            };
            go.SetActive(false);
            go.GetComponent<Button>().onClick.AddListener(() =>
            {
                ShowSkinStore();
            });
        }
            
       
    }

    /// <summary>
    /// The back button is inserted as the first child so it sits at the top of the list, and
    /// clicking it calls Back.
    /// </summary>
    void MakeBackButton( RectTransform panel)
    {
        GameObject go = GameObject.Instantiate(backButtonPrefab.gameObject);
        var button = go.GetComponent<Button>();
        button.onClick.AddListener(() =>
        {
            Back();
        });
      
        go.transform.SetParent(panel, false);

        go.GetComponent<RectTransform>().SetSiblingIndex(0);
    }

    /// <summary>
    /// Lists the items selectable for the slot, sorted by OrderNum from highest to lowest. Each
    /// item's hidden button gets a label and an action chosen from its equipped state, unlocked
    /// state and cost. Expanding an item previews it on the character through
    /// menu.PreviewEquipment, and collapsing clears the preview.
    /// </summary>
    void MakeEquipmentChangeView(Equipment.Slot slot)
    {
        List<EquipmentContainer> availableEquipment = new EquipmentSelection(slot).availableEquipment.OrderByDescending(x => x.OrderNum()).ToList();

        DestroyChildren(equipmentChangeContentPanel);

        // Beard, hat, belt, chest and wrist can be left empty, so they get a None row that calls
        // Equip with a null id; the weapon and shield hands get no such row.
        if (slot == Equipment.Slot.Beard || slot == Equipment.Slot.Hat || slot == Equipment.Slot.Belt || slot == Equipment.Slot.Chest || slot == Equipment.Slot.Wrist)
        {
            GameObject none = GameObject.Instantiate(noEquipmentPrefab.gameObject);
            Button button = none.GetComponentInChildren<Button>(true);
            Text txt = none.GetComponentInChildren<Text>(true);
            txt.text = "None";
            button.onClick.AddListener(() =>
            {
                Equip(null, slot);
            });
            none.transform.SetParent(equipmentChangeContentPanel, false);
        }

        for (int i = 0; i < availableEquipment.Count; i++)
        {
            // Null entries in the selection are skipped without a panel.
            if (availableEquipment[i] == null)
            {
                continue;
            }
            var panel = AddPanelForEquipment(availableEquipment[i], equipmentChangeContentPanel);

            // For Slot.Undefined the item panels get no button at all.
            if (slot != Equipment.Slot.Undefined)
            {
                GameObject go = GameObject.Instantiate(basicButtonPrefab.gameObject);
                RectTransform rt = go.GetComponent<RectTransform>();
                RectTransform panelRect = panel.GetComponent<RectTransform>();
                var button = go.GetComponent<Button>();
                rt.SetParent(panelRect);
                SetupButtonTransform(rt);
                rt.SetSiblingIndex(panelRect.childCount - 1);
                // Ownership and equipped state are read from Player.GetCharacterData(), not from
                // characterData. An item counts as unlocked when it is in that character's
                // equipment list or EquipmentPersistentData reports it unlocked.
                bool unlocked = Player.GetCharacterData().equipment.Contains(availableEquipment[i].id) || EquipmentPersistentData.IsUnlocked(availableEquipment[i].id);
                bool equipped = Player.GetCharacterData().selectedEquipment.Contains(availableEquipment[i].id);

                if (equipped)
                {
                    button.interactable = false;
                }
                // Label precedence: Equipped, then Equip when unlocked, then the epic price, then
                // the silver price, then Free when both costs are zero, otherwise Equip. Example:
                // a locked item with costEpic 5 and costSilver 100 shows "Buy € 5".
                for (int j = 0; j < rt.childCount; j++)
                {
                    Text txt = rt.GetChild(j).GetComponent<Text>();
                    if (txt != null)
                    {

                        if (equipped)
                        {
                            txt.text = "Equipped";
                        }
                        else if (unlocked)
                        {
                            txt.text = "Equip";
                        }
                        else if (availableEquipment[i].costEpic > 0)
                        {
                            txt.text = "Buy € " + availableEquipment[i].costEpic;
                        }
                        else if (availableEquipment[i].costSilver > 0)
                        {
                            txt.text = "Buy $" + availableEquipment[i].costSilver;
                        }
                        else if (availableEquipment[i].costSilver == 0 && availableEquipment[i].costEpic == 0)
                        {
                            txt.text = "Free";
                        }
                        else
                        {
                            txt.text = "Equip";
                        }
                    }
                }

                // Unlocked items, and items whose costs are both zero or below, equip directly and
                // get the owned background. Example: a locked item with both costs 0 is labelled
                // Free and equips on click. Every other item goes through Purchase.
                if (unlocked || (availableEquipment[i].costEpic <= 0 && availableEquipment[i].costSilver <= 0))
                {
                    // Each iteration copies the id into its own local so its lambda keeps this
                    // item. The for variable i is shared across iterations and would hold the
                    // final value by the time a click happens.
                    string eq = availableEquipment[i].id;
                    button.onClick.AddListener(() =>
                    {
                        Equip(eq, slot);
                    });
                    Image im = panel.GetComponent<Image>();
                    if (im != null)
                    {
                        im.sprite = ownedItemBackgroundSprite;
                    }
                }
                else
                {
                    EquipmentContainer eq = availableEquipment[i];
                    button.onClick.AddListener(() =>
                    {
                        Purchase(eq, slot);
                    });
                }

                Equipment eq1 = availableEquipment[i].equipment;
                // Expanding the item previews it on the character model; collapsing passes null to
                // clear the preview.
                panel.ContentModeChanged += (bool showContent) =>
                {
                    go.SetActive(showContent);
                    menu.PreviewEquipment(showContent ? eq1 : null);
                };

                go.SetActive(false);
            }
        }

        MakeBackButton(equipmentChangeContentPanel);
    }

    /// <summary>
    /// Follows the same pattern as the equipment change view, for the skins CharacterSkinManager
    /// allows this character. A skin is unlocked when it is in characterData.availableSkins or
    /// persistently unlocked, and equipped when it matches the current Texture.
    /// </summary>
    void MakeSkinChangeView()
    {
        List<string> availableSkins = CharacterSkinManager.GetAvailableSkinIds(characterData);

        DestroyChildren(skinChangeContentPanel);

        for (int i = 0; i < availableSkins.Count; i++)
        {
            var skinId = availableSkins[i];
            var panel = AddPanelForSkin(skinId, skinChangeContentPanel);

            GameObject go = GameObject.Instantiate(basicButtonPrefab.gameObject);
            RectTransform rt = go.GetComponent<RectTransform>();
            RectTransform panelRect = panel.GetComponent<RectTransform>();
            var button = go.GetComponent<Button>();
            rt.SetParent(panelRect);
            SetupButtonTransform(rt);
            rt.SetSiblingIndex(panelRect.childCount - 1);
            bool unlocked = characterData.availableSkins.Contains(skinId) || EquipmentPersistentData.IsUnlocked(skinId);
            bool equipped = characterData.Texture == skinId;
            if (equipped)
            {
                button.interactable = false;
            }
            var skin = CharacterSkinManager.GetSkin(skinId, characterData.model);
            for (int j = 0; j < rt.childCount; j++)
            {
                Text txt = rt.GetChild(j).GetComponent<Text>();
                if (txt != null)
                {
                    if (equipped)
                    {
                        txt.text = "Equipped";
                    }
                    else if (unlocked)
                    {
                        txt.text = "Equip";
                    }
                    else if (skin.requirementAmount <= 0)
                    {
                        txt.text = "Free";
                    }
                    else if (skin.requirementType == CharacterSkin.RequirementType.EpicPoints)
                    {
                        txt.text = "Buy € " + skin.requirementAmount;
                    }
                    else if (skin.requirementType == CharacterSkin.RequirementType.Money)
                    {
                        txt.text = "Buy $" + skin.requirementAmount;
                    }
                    else
                    {
                        txt.text = "Equip";
                    }
                }
            }

            // Skins that are unlocked or need nothing equip directly; the others go through
            // PurchaseSkin.
            if (unlocked || skin.requirementAmount <= 0)
            {
                button.onClick.AddListener(() =>
                {
                    EquipSkin(skinId);
                });

                Image im = panel.GetComponent<Image>();
                if (im != null)
                {
                    im.sprite = ownedItemBackgroundSprite;
                }
            }
            else
            {
                button.onClick.AddListener(() =>
                {
                    PurchaseSkin(skinId);
                });
            }

            // Expanding a skin previews it; collapsing restores the current Texture rather than
            // clearing it.
            panel.ContentModeChanged += (bool showContent) =>
            {
                go.SetActive(showContent);
                menu.SetCharacterSkin(showContent ? skinId : characterData.Texture);
            };

            go.SetActive(false);
        }

        MakeBackButton(skinChangeContentPanel);
    }

    /// <summary>
    /// Refreshes availableHomeUpgrades and lists the owned buildings. For the player, each building
    /// with an upgrade available gets an icon and a hidden Upgrade button. That button builds the
    /// upgrade view before switching to it, because that view has no builder of its own in
    /// ShowSection. An add-building placeholder is appended when new buildings are available.
    /// </summary>
    void MakeHomeView()
    {
        DestroyChildren(homeContentPanel.GetComponent<Transform>());

        availableHomeUpgrades = Perk.GetAvailableBuildingPerkList(characterData);

        var homeUpgrades = characterData.homeUpgrades;

        for (int i = 0; i < homeUpgrades.Count; i++)
        {
			var panel = AddPanelForPerk(homeUpgrades[i], homeContentPanel);

            if (isPlayer && HomeUpgrade.BuildingHasUpgradeAvailable(characterData, homeUpgrades[i]))
            {
                // Copied into a local so each button's lambda keeps its own building.
                Perk building = homeUpgrades[i];
                panel.SetUpgradeAvailableIcon(true);

                GameObject go = GameObject.Instantiate(basicButtonPrefab.gameObject);
                RectTransform rt = go.GetComponent<RectTransform>();
                RectTransform panelRect = panel.GetComponent<RectTransform>();
                rt.SetParent(panelRect);
                SetupButtonTransform(rt);
                rt.SetSiblingIndex(panelRect.childCount - 1);
                var txt = go.GetComponentsInChildren<Text>(true);
                txt[0].text = "Upgrade";
                panel.ContentModeChanged += (bool showContent) =>
                {
                    go.SetActive(showContent);
                };
                go.GetComponent<Button>().onClick.AddListener(() =>
                {
                    MakeUpgradeBuildingView(building);
                    ShowSection(Section.UpgradeBuilding);
                });
                go.SetActive(false);
            }
        }
        if (isPlayer && HomeUpgrade.NewBuildingsAvailable(characterData))
        {
            AddEmptyHomeUpgradePanel();
        }
    }

    /// <summary>
    /// Lists the available buildings whose upgrade slot the character does not already occupy. Each
    /// Buy button charges the silver price from HomeUpgrade.upgradeCosts. On success it records the
    /// purchase and returns to Home; on failure it reports the shortfall and opens the silver
    /// store.
    /// </summary>
    void MakeNewBuildingView()
    {
        DestroyChildren(homeNewBuildingContentPanel.GetComponent<Transform>());
        for (int i = 0; i < availableHomeUpgrades.Count; i++)
        {
            bool hasBuilding = false;
            // Matching is by slot, not by id, so any owned building in that slot hides every
            // available building for the same slot.
            for (int j = 0; j < characterData.homeUpgrades.Count; j++)
            {
                //check if the character already has one of the available buildings and don't display it.
                if (HomeUpgrade.GetSlot(characterData.homeUpgrades[j].id) == HomeUpgrade.GetSlot(availableHomeUpgrades[i].id))
                {
                    hasBuilding = true;
                    break;
                }
            }
            if (!hasBuilding)
            {
                Perk building = availableHomeUpgrades[i];
                var panel = AddPanelForPerk(availableHomeUpgrades[i], homeNewBuildingContentPanel);

                GameObject go = GameObject.Instantiate(basicButtonPrefab.gameObject);
                RectTransform rt = go.GetComponent<RectTransform>();
                RectTransform panelRect = panel.GetComponent<RectTransform>();
                rt.SetParent(panelRect);
                SetupButtonTransform(rt);
                rt.SetSiblingIndex(panelRect.childCount - 1);
                int cost = HomeUpgrade.upgradeCosts[building.id];
                var txt = go.GetComponentsInChildren<Text>(true);
                txt[0].text = "Buy $" + cost;
                panel.ContentModeChanged += (bool showContent) =>
                {
                    go.SetActive(showContent);
                };
                go.GetComponent<Button>().onClick.AddListener(() =>
                {
                    if (Player.PaySilver(cost))
                    {
                        OverlayMessageManager.ShowMessage("New Building", building.name, null);
                       
                        BuyHomeUpgrade(building);
                        ShowSection(Section.Home);
                    }
                    else {
                        // Example: a cost of 500 with 320 money gives "You need $180 more".
                        OverlayMessageManager.Instance.AddMessage("Not enough $ Silver", "You need $" + (cost - careerData.money) + " more");
                        menu.OpenSilverStore();
                    }
                });
                go.SetActive(false);
            }
        }
        MakeBackButton(homeNewBuildingContentPanel);
    }

    /// <summary>
    /// Takes the first available upgrade whose slot matches baseBuilding's slot and shows it as a
    /// single panel with an Upgrade button. Payment and failure handling are the same as for a new
    /// building.
    /// </summary>
    void MakeUpgradeBuildingView(Perk baseBuilding)
    {
        DestroyChildren(homeUpgradeContentPanel.GetComponent<RectTransform>());
        Perk upgrade=null;
        HomeUpgrade.UpgradeSlot slot = HomeUpgrade.GetSlot(baseBuilding.id);
        for (int j = 0; j < availableHomeUpgrades.Count; j++)
        {
            if (HomeUpgrade.GetSlot(availableHomeUpgrades[j].id) == slot)
            {
                upgrade = availableHomeUpgrades[j];
                break;
            }
        }

        var panel = AddPanelForPerk(upgrade, homeUpgradeContentPanel);

        GameObject go = GameObject.Instantiate(basicButtonPrefab.gameObject);
        RectTransform rt = go.GetComponent<RectTransform>();
        RectTransform panelRect = panel.GetComponent<RectTransform>();
        rt.SetParent(panelRect);
        SetupButtonTransform(rt);
        rt.SetSiblingIndex(panelRect.childCount - 1);
        int cost = HomeUpgrade.upgradeCosts[upgrade.id];
        var txt = go.GetComponentsInChildren<Text>(true);
        txt[0].text = "Upgrade $" + cost;
        panel.ContentModeChanged += (bool showContent) =>
        {
            go.SetActive(showContent);
        };
        go.GetComponent<Button>().onClick.AddListener(() =>
        {
            if (Player.PaySilver(cost))
            {
                
                OverlayMessageManager.ShowMessage("Building Upgraded", upgrade.name, null);
                
                BuyHomeUpgrade(upgrade);
                ShowSection(Section.Home);
            }
            else
            {
                OverlayMessageManager.Instance.AddMessage("Not enough $ Silver", "You need $" + (cost - careerData.money) + " more");
                menu.OpenSilverStore();
            }
        });
        // The single panel gets a fixed height of 300 and is put into full-content mode right away
        // instead of waiting for a tap.
        panel.FullHeight = 300;
        panel.SetContentMode(true, true);
        MakeBackButton(homeUpgradeContentPanel);
    }
    /// <summary>
    /// Callers must already have taken the payment, since this only records the building. It adds
    /// the building to both characterData and the player's character data, logs two analytics
    /// events carrying the cost, and updates the building object in the scene when a HomeUpgrade
    /// instance exists. It then reports the achievement and refreshes the whole menu.
    /// </summary>
    void BuyHomeUpgrade(Perk upgrade)
    {
        characterData.AddHomeUpgrade(upgrade);
        GameStats.Log("use_silver", new Dictionary<string, string>()
                {
                    {"amount", HomeUpgrade.upgradeCosts[upgrade.id].ToString()},
                    {"context", "home_upgrade"}
                });
        GameStats.Log("home_upgrade", new Dictionary<string, string>()
                {
                    {"building", upgrade.id},
                    {"cost", HomeUpgrade.upgradeCosts[upgrade.id].ToString()}
                });
        // Hack to apply the selected home upgrades to all loaded career data.
        Player.GetCharacterData().AddHomeUpgrade(upgrade);

        if (HomeUpgrade.Instance != null)
            HomeUpgrade.Instance.SetBuildingObject(upgrade.id);

        SocialManager.ReportAchievement(SocialManager.Achievement.HomeBoy, 100);


        menu.Refresh();
    }


    /// <summary>
    /// Each child is detached before Destroy because Unity defers destruction to the end of the
    /// frame. Without the detach, childCount would never drop and the loop would not end.
    /// </summary>
    void DestroyChildren(Transform parent)
    {
        while (parent.childCount > 0)
        {
            var child = parent.GetChild(0);
            child.SetParent(null);
            Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Returns null when the prefab or parent is missing. Otherwise it returns a perk panel whose
    /// expansion collapses the previously expanded panel under the same parent.
    /// </summary>
    CharacterPerkPanel AddPanelForPerk(Perk perk, RectTransform parentPanel)
    {
        if (perkDisplayPrefab == null || parentPanel == null) return null;
        GameObject go = GameObject.Instantiate(perkDisplayPrefab.gameObject);
        var perkPanel = go.GetComponent<CharacterPerkPanel>();
        perkPanel.Initialize(perk, characterData);
        go.transform.SetParent(parentPanel, false);
        perkPanel.ContentModeChanged += (bool showFullInfo) =>
        {
            if (showFullInfo)
            {
                HandlePanelExpanded(perkPanel, parentPanel);
            }
        };
        return perkPanel;
    }

    /// <summary>
    /// Clones buttonPanelPrefab under the parent and sets its first Text when text is given. When
    /// an action is given, it wires the action to the first Button; if there is no button, it logs
    /// an error in debug builds only.
    /// </summary>
    GameObject AddSimpleButtonPanel(RectTransform parentPanel, string text, System.Action action)
    {
        GameObject go = GameObject.Instantiate(this.buttonPanelPrefab);
        go.transform.SetParent(parentPanel, false);
        if (text != null)
        {
            Text txt = go.GetComponentInChildren<Text>(true);
            if (txt != null)
            {
                txt.text = text;
            }
        }
        if (action != null)
        {
            Button b = GameObjectTools.GetComponentInChildren<Button>(go);
            if (b != null)
            {
                b.onClick.AddListener(delegate {
                    action();
                });
            }
            else if (GameVersion.ShouldDebug())
            {
                Debug.LogError("Null button!", go);
            }
        }
        return go;
    }

    /// <summary>
    /// The first expansion under a parent is simply recorded. Later, the recorded panel is
    /// collapsed if it is a different panel that still shows full info, and the new panel is
    /// recorded in its place.
    /// </summary>
    private void HandlePanelExpanded(CharacterMenuDetailsPanel panel, RectTransform parent)
    {
        if (!activePanels.ContainsKey(parent))
        {
			activePanels.Add(parent, panel);
		} else
        {
			var activePanel = activePanels[parent];
            if (activePanel != null && activePanel != panel && activePanel.ShowFullInfo)
            {
				activePanel.SetContentMode(false, true);
			}
			activePanels[parent] = panel;
        }
    }

    /// <summary>
    /// The placeholder's callback receives the slot back and opens the equipment store for it.
    /// </summary>
    EmptyEquipmentSlotPanel AddEmptyEquipmentPanel(Equipment.Slot slot, RectTransform parentPanel)
    {
        GameObject go = GameObject.Instantiate(emptyEquipmentSlotPrefab.gameObject);
        var perkPanel = go.GetComponent<EmptyEquipmentSlotPanel>();
        perkPanel.Initialize(slot, (Equipment.Slot s) =>
        {
            ShowEquipmentStore(s);
        });
        go.transform.SetParent(parentPanel, false);
        return perkPanel;
    }

    /// <summary>
    /// Appended as the last row of the home list. Clicking it builds the new-building view and then
    /// shows it.
    /// </summary>
    void AddEmptyHomeUpgradePanel()
    {
        GameObject go = GameObject.Instantiate(emptyHomeUpgradePrefab.gameObject);
        Button b = go.GetComponentInChildren<Button>(true);
        b.onClick.AddListener(() =>
        {
            HandleAddNewBuildingButtonClicked();
        });
        go.transform.SetParent(homeContentPanel, false);
    }

    void HandleAddNewBuildingButtonClicked()
    {
        MakeNewBuildingView();
        ShowSection(Section.NewBuilding);
    }
    

    /// <summary>
    /// Wraps the item's perk in a perk panel, with the same expand handling as AddPanelForPerk but
    /// without its null checks.
    /// </summary>
    CharacterPerkPanel AddPanelForEquipment(EquipmentContainer equipment, RectTransform parentPanel)
    {
        GameObject go = GameObject.Instantiate(perkDisplayPrefab.gameObject);
        var perkPanel = go.GetComponent<CharacterPerkPanel>();
        perkPanel.Initialize(Equipment.GetEquipmentPerk(equipment.id) , characterData);
        go.transform.SetParent(parentPanel, false);
        perkPanel.ContentModeChanged += (bool showFullInfo) =>
        {
            if (showFullInfo)
            {
                HandlePanelExpanded(perkPanel, parentPanel);
            }
        };
        return perkPanel;
    }

    /// <summary>
    /// Uses the skin's data as a perk so skins share the perk panel prefab and its expand handling.
    /// </summary>
    CharacterPerkPanel AddPanelForSkin(string skinId, RectTransform parentPanel)
    {
        GameObject go = GameObject.Instantiate(perkDisplayPrefab.gameObject);
        var perkPanel = go.GetComponent<CharacterPerkPanel>();
        perkPanel.Initialize(CharacterSkinManager.GetSkinDataAsPerk(skinId), characterData);
        go.transform.SetParent(parentPanel, false);
        perkPanel.ContentModeChanged += (bool showFullInfo) =>
        {
            if (showFullInfo)
            {
                HandlePanelExpanded(perkPanel, parentPanel);
            }
        };
        return perkPanel;
    }

    public enum Section
    {
        /// <summary>
        /// Marks that nothing is shown yet; ShowSection maps it to no panel, and Back returns false
        /// from it.
        /// </summary>
        Unknown,
        Overview,
        Perks,
        Equipment,
        Home,
        ChangeEquipment,
        ChangeSkin,
        NewBuilding,
        UpgradeBuilding
    }


    public void ShowPerks()
    {
        ShowSection(Section.Perks);
    }

    public void ShowOverview()
    {
        ShowSection(Section.Overview);
    }

    public void ShowEquipment()
    {
        ShowSection(Section.Equipment);
    }
    public void ShowHomePerks()
    {
        ShowSection(Section.Home);
    }

    public void ShowEquipmentStore(Equipment.Slot slot)
    {
        ShowSection(Section.ChangeEquipment, slot);
    }

    public void ShowSkinStore()
    {
        ShowSection(Section.ChangeSkin);
    }

    /// <summary>
    /// Switches only when the section or param differs. Param is compared by reference, so a slot
    /// boxed anew on each ShowEquipmentStore call always counts as different and the change view is
    /// rebuilt.
    /// </summary>
    public void ShowSection(Section section, object param=null)
    {
        menu.PreviewEquipment(null);
        if (section != this.CurrentSection || param != CurrentSectionParams)
        {
            CurrentSection = section;
            CurrentSectionParams = param;

            var oldPanel = currentContentPanel == null ? null : currentContentPanel.gameObject;

            RectTransform newPanel = null;
            if (CurrentSection == Section.Overview)
            {
                newPanel = overViewContentPanel;
            }
            else if (CurrentSection == Section.Perks)
            {
                newPanel = perksContentPanel;
            }
            else if (CurrentSection == Section.Equipment)
            {
                newPanel = equipmentContentPanel;
            }
            else if (CurrentSection == Section.Home)
            {
                newPanel = homeContentPanel;
            }
            else if (CurrentSection == Section.NewBuilding)
            {
                newPanel = homeNewBuildingContentPanel;
            }
            else if (CurrentSection == Section.UpgradeBuilding)
            {
                newPanel = homeUpgradeContentPanel;
            }
            else if (CurrentSection == Section.ChangeEquipment)
            {
                // The change views are rebuilt on every entry, so ownership, equipped state and
                // prices reflect the latest purchases.
                this.MakeEquipmentChangeView((Equipment.Slot)param);
                newPanel = equipmentChangeContentPanel;
            }
            else if (CurrentSection == Section.ChangeSkin)
            {
                this.MakeSkinChangeView();
                newPanel = skinChangeContentPanel;
            }

            // Running tweens on both panels are cancelled. A fast switch therefore cannot leave a
            // panel mid-slide, and an earlier slide-out's completion cannot hide a panel that is
            // being shown again.
            if (oldPanel != null)
            {
                LeanTween.cancel(oldPanel);
            }
            LeanTween.cancel(newPanel.gameObject);

            infoScroll.content = newPanel;

            // The old panel slides to x = -1000 over 0.2 s and is deactivated when done; the new
            // panel slides to x = 0 over 0.3 s.
            if (oldPanel && oldPanel != newPanel.gameObject)
            {
                var tween = LeanTween.moveLocalX(oldPanel, -1000f, .2f);
                // At time scales of 0.5 or less the tweens use estimated real time, so the slide
                // keeps its normal speed during slow motion.
                if (Time.timeScale <= .5f)
                {
                    tween.setUseEstimatedTime(true);
                }
                tween.setEase(LeanTweenType.easeInQuad);

                tween.setOnComplete(() => { oldPanel.SetActive(false); } );
            }
            newPanel.gameObject.SetActive(true);

            var t = LeanTween.moveLocalX(newPanel.gameObject, 0f, .3f);
            if (Time.timeScale <= .5f)
            {
                t.setUseEstimatedTime(true);
            }
            t.setEase(LeanTweenType.easeOutQuad);


            currentContentPanel = newPanel;

            // A VerticalListController on the new panel refreshes its list once the panel is
            // active.
            var listController = newPanel.GetComponent<VerticalListController>();
            if (listController)
            {
                listController.UpdateList();
            }
        }

        if (section != Section.Equipment && section != Section.ChangeEquipment)
        {
            menu.PreviewEquipment(null);
        }
    }

    /// <summary>
    /// Tweens the highlighter to the target's world y over 0.15 s.
    /// </summary>
    public void MoveSectionHighlight(RectTransform target)
    {
        var tw = LeanTween.moveY(sectionHighlighter.gameObject, target.transform.position.y, 0.15f);
        tw.setEase(LeanTweenType.easeOutCirc);
        tw.setUseEstimatedTime(true); // otherwise it get's annoying with slow time stuff
    }

    /// <summary>
    /// Returns false on Overview or Unknown so the caller can handle the back action itself. The
    /// change views return to Equipment, the building views return to Home, and every other section
    /// returns to Overview with the highlighter moved.
    /// </summary>
    public bool Back()
    {
        if (CurrentSection == Section.Overview || CurrentSection == Section.Unknown)
        {
            return false;
        }

        if (CurrentSection == Section.ChangeEquipment || CurrentSection == Section.ChangeSkin)
        {
            ShowSection(Section.Equipment);


        } else if (CurrentSection == Section.UpgradeBuilding || CurrentSection == Section.NewBuilding)
        {
            ShowSection(Section.Home);
        } else {
            MoveSectionHighlight(overViewButtonTransform);
            ShowSection(Section.Overview);
        }

        return true;
    }

    /// <summary>
    /// The slot is always cleared first; a null or empty id leaves it empty. Otherwise the id is
    /// added and the equipment perks are recomputed. When a combat controller exists, the model
    /// piece is swapped too and the replaced object is destroyed. The equipment and overview panels
    /// are then rebuilt, the character is remade and the view returns to Equipment.
    /// </summary>
    private void Equip(string equipmentId, Equipment.Slot slot)
    {
        characterData.Unequip(slot);

        if (!string.IsNullOrEmpty(equipmentId))
        {
            characterData.selectedEquipment.Add(equipmentId);
            characterData.SetEquipmentPerks();
            if (PlayerController.Instance.combatController != null)
            {
                bool isWoman = characterData.gender == Gender.Female;
                var eq = CharacterFactory.GetEquipment(equipmentId, true, isWoman).GetComponent<Equipment>();
                var destroyObj = PlayerController.Instance.combatController.SetEquipment(eq, true);
                if (destroyObj != null)
                {
                    Destroy(destroyObj.gameObject);
                }
            }
        }
        else if (PlayerController.Instance.combatController != null)
        {
            var removed = PlayerController.Instance.combatController.RemoveEquipment(slot);
            if (removed != null)
                Destroy(removed.gameObject);
        }

        this.MakeEquipmentView();
        this.MakeOverview();
        menu.MakeCharacter();

        menu.PreviewEquipment(null);
        this.ShowEquipment();

        // In the Home scene a shield change also refreshes the shield shown at home.
        if (slot == Equipment.Slot.ShieldHand)
        {

            if (SceneManager.GetActiveScene().name == "Home")
            {
                PlayerController.Instance.SetHomeShield();
            }
        }
    }

    /// <summary>
    /// Sets the texture, updates the model and returns to the rebuilt equipment list; nothing is
    /// charged here.
    /// </summary>
    private void EquipSkin(string skinId)
    {
        characterData.Texture = skinId;
        menu.SetCharacterSkin(skinId);

        this.MakeEquipmentView();
        this.ShowEquipment();
    }

    /// <summary>
    /// Charges by costType. A failed payment shows the shortfall and opens the matching store; for
    /// example, costEpic 10 with 4 epic points gives "You need €6 more". Other cost types charge
    /// nothing and leave purchased false. On success the item is added to the player's equipment
    /// before Equip runs, so it counts as owned when the change view is next built.
    /// </summary>
    private void Purchase(EquipmentContainer container, Equipment.Slot slot)
    {
        bool purchased = false;
        if (container.costType == EquipmentContainer.CostType.Epic)
        {
            if (Player.PayEpic(container.costEpic))
            {
                SoundManager.PlaySound(SoundManager.SoundEffect.PayEpic);
                purchased = true;
            }
            else
            {
                OverlayMessageManager.Instance.AddMessage("Not enough € Epic Points", "You need €" + (container.costEpic - Player.GetPlayerData().epicPoints) + " more");
                menu.OpenEpicStore();
            }
        }
        else if (container.costType == EquipmentContainer.CostType.Silver)
        {
            if (Player.PaySilver(container.costSilver))
            {
                SoundManager.PlaySound(SoundManager.SoundEffect.PayMoney);
                purchased = true;
            }
            else
            {
                OverlayMessageManager.Instance.AddMessage("Not enough $ Silver", "You need $" + (container.costSilver - careerData.money) + " more");
                menu.OpenSilverStore();
            }
        }

        if (purchased)
        {
            Player.GetCharacterData().equipment.Add(container.equipment.id);
            Equip(container.id, slot);
            menu.RefreshEpic();
            menu.RefreshMoney();
            EquipmentPersistentData.Unlock(container.equipment.id);

            OverlayMessageManager.ShowMessage(container.equipment.GetPerk().name, "purchased");
        }
    }

    /// <summary>
    /// Follows the same flow as Purchase, driven by the skin's requirement type. Unallowed skins do
    /// nothing. Any other non-paying type is equipped directly without being added to
    /// availableSkins.
    /// </summary>
    private void PurchaseSkin(string skinId)
    {
        bool purchased = false;
        CharacterSkin skin = CharacterSkinManager.GetSkin(skinId);

        if (skin.requirementType == CharacterSkin.RequirementType.EpicPoints)
        {
            if (Player.PayEpic(skin.requirementAmount))
            {
                SoundManager.PlaySound(SoundManager.SoundEffect.PayEpic);
                purchased = true;
            }
            else
            {
                OverlayMessageManager.ShowMessage("Not enough € Epic Points", "You need €" + (skin.requirementAmount - Player.GetPlayerData().epicPoints) + " more");
                menu.OpenEpicStore();
            }
        }
        else if (skin.requirementType == CharacterSkin.RequirementType.Money)
        {
            if (Player.PaySilver(skin.requirementAmount))
            {
                SoundManager.PlaySound(SoundManager.SoundEffect.PayMoney);
                purchased = true;
            }
            else
            {
                OverlayMessageManager.ShowMessage("Not enough $ Silver", "You need $" + (skin.requirementAmount - careerData.money) + " more");
                menu.OpenSilverStore();
            }
        }
        else if (skin.requirementType != CharacterSkin.RequirementType.Unallowed)
        {
            // automatic unlock, should not be needed here
            EquipSkin(skinId);
        }

        if (purchased)
        {
            characterData.availableSkins.Add(skinId);
            EquipSkin(skinId);
            menu.RefreshEpic();
            menu.RefreshMoney();
            EquipmentPersistentData.Unlock(skin.id);
            OverlayMessageManager.ShowMessage(skin.name, "purchased");
        }
    }

    /// <summary>
    /// The anchors span the middle half of the panel horizontally and 2% to 22% of its height, and
    /// the zero offsets make the button fill exactly that box. Example: in a 400 by 300 panel the
    /// button is 200 wide and 60 tall, from x 100 to 300 and y 6 to 66.
    /// </summary>
    private void SetupButtonTransform(RectTransform rt)
    {
        rt.localPosition = Vector3.zero;
        rt.anchoredPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        rt.anchoredPosition3D = Vector3.zero;
        rt.sizeDelta = Vector2.zero;
        rt.anchorMin = new Vector2(0.25f, 0.02f);
        rt.anchorMax = new Vector2(0.75f, 0.22f);
        rt.pivot = new Vector2(0.5f, 0.05f);
        rt.offsetMax = Vector2.zero;
        rt.offsetMin = Vector2.zero;
    }
}
