/*
 * Holds a static catalog that maps equipment ids to Perk records, plus a table that links some
 * perk ids to equipment ids. Static helpers look up a perk, price an item from its perk's tier and
 * condition, and derive a body slot from the underscore-separated tokens of an id. Each component
 * instance carries one id: OnEnable saves the renderer's outline color and copies the perk's
 * display name into text, and GetPerk caches the lookup. PulsateOutline and StopPulsate only
 * switch state; Update animates the outline every frame while the flag is set, and StopPulsate
 * writes back the color saved on enable.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A MonoBehaviour whose instance fields describe the one item on its GameObject, while the static
/// tables and helpers can be used without any instance.
/// </summary>
public class Equipment : MonoBehaviour
{
    /// <summary>
    /// GetSlot returns one of the first eight values for a recognized token and Undefined
    /// otherwise; None is never returned by GetSlot.
    /// </summary>
    public enum Slot
    {
        WeaponHand, ShieldHand, Hat, Beard, Boots, Belt, Chest, Wrist, Undefined, None
    }

    /// <summary>
    /// Every catalog perk is built through this helper, so each one gets Perk.Category.Equipment;
    /// the id, display name, tier, effect, condition and description pass through unchanged.
    /// </summary>
    private static Perk MakePerk(string id, string name, int tier, Perk.EffectType effectType, Perk.Condition condition, string description)
    {
        return new Perk(id, Perk.Category.Equipment, name, tier, effectType, condition, description);
    }
    /// <summary>
    /// Short form for cosmetic entries: tier 1, EffectType.None and Condition.Always.
    /// GetDefaultEpicPrice returns 0 for any perk with EffectType.None, so every item built with
    /// this overload prices at 0.
    /// </summary>
    private static Perk MakePerk(string id, string name, string description)
    {
        return MakePerk(id, name, 1, Perk.EffectType.None, Perk.Condition.Always, description);
    }


    /// <summary>
    /// Dictionary for equipment that grants perks to non-hired helper characters
    /// </summary>
    public static readonly Dictionary<string, string> perkEquipment = new Dictionary<string, string>{ 
        {"conservative", "hat_simple"},
        {"shaman", "hat_shaman"},
        {"bear_clan", "shield_bear_color"},
        {"eagle_clan", "shield_eagle_color"},
        {"elk_clan", "shield_elk_color"},
        {"stable", "hair_medium_blond"},
        {"organized","beard_braided_blond" }
    };
    /// <summary>
    /// Keyed by equipment id, the same string kept in the id field and parsed by GetSlot; the perk
    /// id inside need not match the key, as "shield_white_cross" holds "eq_white_cross". Each value
    /// of perkEquipment is a key here. The initializer calls Add for every entry, so a repeated key
    /// throws when the class is first initialized. "sword_basic" and "basicsword" hold two
    /// separately built Perk objects that share the id "eq_basicsword".
    /// </summary>
    public static readonly Dictionary<string, Perk> equipmentPerks = new Dictionary<string, Perk>
    {
        // Weapon hand equipment
        { "sword_basic", MakePerk("eq_basicsword", "Basic Sword", "A no-nonsense tool meant exclusively for cutting deep wounds in other people") },
        { "basicsword", MakePerk("eq_basicsword", "Basic Sword", "A no-nonsense tool meant exclusively for cutting deep wounds in other people") },
        { "sword_hawk", MakePerk("eq_sword_hawk", "Sword - the Hawk", 2, Perk.EffectType.Dominance, Perk.Condition.Always, "Crafted by a legendary swordsmith, the Hawk has a long blade and superb balancing.") },
        { "sword_fang", MakePerk("eq_sword_fang", "Sword - the Fang", 1, Perk.EffectType.Damage, Perk.Condition.Always, "Richly decorated, long and well balanced sword made by a famous swordsmith for maximum hurt.") },
        { "sword_saex", MakePerk("eq_sword_saex", "Saex", 1, Perk.EffectType.Speed, Perk.Condition.Always, "A big knife useful for lots of tasks, such as carpentry or settling feuds.") },
        { "sword_gold", MakePerk("eq_sword_gold", "The Golden Sword", 1, Perk.EffectType.AllGlory, Perk.Condition.Always, "A gilded hilt to make an impression on the ladies, and a sharp blade for the men.") },
        { "sword_spatha", MakePerk("eq_sword_spatha", "Spatha", 2, Perk.EffectType.Defense, Perk.Condition.Always, "An ancient but well-kept sword. This sword has outlasted empires, and has a knack for survival.") },
        { "sword_falcata", MakePerk("eq_sword_falcata", "Falcata", 1, Perk.EffectType.Damage, Perk.Condition.AttackFast, "An exotic sword brought from far-away lands. Short, but makes mean cuts.") },
        { "sword_dt2070", MakePerk("eq_sword_2070", "The Broadbite", 3, Perk.EffectType.Damage, Perk.Condition.VsNonWarrior, "An old-fashioned sword with an intricately decorated bronze hilt. Not just a status symbol, but also strikes with authority.") },
        { "sword_va-castile", MakePerk("eq_sword_va-castile", "The Red Antler", 3, Perk.EffectType.Damage, Perk.Condition.VsWarrior, "A modern blade of the finest quality, designed to pierce to defenses of even the mightiest warrior.") },
        { "axe_crude", MakePerk("eq_axe_crude", "Crude Axe", "A crude tool for some crude work.") },
        { "axe_bearded", MakePerk("eq_axe_bearded", "Bearded Axe", 1, Perk.EffectType.Damage, Perk.Condition.AttackPower, "A powerful battle axe, perfect for cleaving some skulls.") },
        { "axe_shaftcleaver", MakePerk("eq_axe_shaftcleaver", "The Shaft Cleaver", 2, Perk.EffectType.Dominance, Perk.Condition.VsSpear, "A masterpiece of some ancient smith. Heavy, but well balanced axe perfect for fighting against spearmen.") },
        { "spear_hunting", MakePerk("eq_spear_hunting", "Hunting Spear", "A basic spear for hunting") },
        { "spear_war", MakePerk("eq_spear_war", "Spear of War", 1, Perk.EffectType.None, Perk.Condition.Always, "A spear built for one thing - war") },
        { "spear_sunbeam", MakePerk("eq_spear_sunbeam", "Sun Beam", 2, Perk.EffectType.Damage, Perk.Condition.VsDarkness, "A bane of all things that dwell in the dark") },
        { "spear_adder", MakePerk("eq_spear_adder", "Adder Spear", 1, Perk.EffectType.Dominance, Perk.Condition.VsSword, "A sturdy spear specifically built with swords in mind") },
        { "spear_banner_red", MakePerk("eq_spear_banner", "Spear of Tuonela", 2, Perk.EffectType.CombatGlory, Perk.Condition.OnDeath, "Your ancestors await you. Hurry!") },
        { "mace_dark", MakePerk("eq_mace_dark", "The Dark Mace", 2, Perk.EffectType.Damage, Perk.Condition.NotTired, "A heavy, black mace that seems to ooze darkness.") },

        // head gear
        { "hat_simple", MakePerk("eq_basichat", "Old-Fashioned Hat", "Just something to keep your head warm") },
        { "hat_shaman", MakePerk("eq_hat_shaman", "Shaman's Hat", "A Shaman's hat with antlers. No magic powers included.") },
        { "hat_fur", MakePerk("eq_hat_fur", "Fur Hat", "A sturdy fur hat provides extra warmth") },
        { "hat_hood", MakePerk("eq_hat_hood", "Hood", "A hood to keep your head warm and dry. Favored by priest, thieves and adulterers.") },
        { "helmet_norman", MakePerk("eq_helmet_norman", "Metal Helmet", 1, Perk.EffectType.Defense, Perk.Condition.Always, "A strong metal helmet") },
        { "helmet_eyeslits", MakePerk("eq_helmet_eyeslits", "Dragon Helmet", 2, Perk.EffectType.Defense, Perk.Condition.Always, "A high-quality metal helmet with eye protection") },
        { "helmet_roman", MakePerk("eq_helmet_roman", "Centurion Helmet", 1, Perk.EffectType.Dominance, Perk.Condition.Always, "A helmet of ancient design from a foreign lands, that strikes fear in the hearts of enemies.") },

        // hair
        { "hair_long_blond", MakePerk("eq_hair_long_blond", "Long Hair (blond)", "Long blond hair") },
        { "hair_long_braided_blond", MakePerk("eq_hair_long_braided_blond", "Long Braided Hair (blond)", "Long blond hair with braids") },
        { "hair_medium_blond", MakePerk("eq_hair_medium_blond", "Medium Length Hair (blond)", "Medium length blond hair") },
        { "hair_medium_braided_blond", MakePerk("eq_hair_medium_braided_blond", "Medium Braided Hair (blond)", "Medium length blond hair with braids") },
        { "hair_ponytail_blond", MakePerk("eq_hair_ponytail_blond", "Ponytail (blond)", "Blond hair with ponytail") },
        { "hair_short_blond", MakePerk("eq_hair_short_blond", "Short Hair (blond)", "Short blond hair") },
        { "hair_long_dark", MakePerk("eq_hair_long_dark", "Long Hair (dark)", "Long dark hair") },
        { "hair_long_braided_dark", MakePerk("eq_hair_long_braided_dark", "Long Braided Hair (dark)", "Long dark hair with braids") },
        { "hair_medium_dark", MakePerk("eq_hair_medium_dark", "Medium Length Hair (dark)", "Medium length dark hair") },
        { "hair_medium_braided_dark", MakePerk("eq_hair_medium_braided_dark", "Medium Braided Hair (dark)", "Medium length dark hair with braids") },
        { "hair_ponytail_dark", MakePerk("eq_hair_ponytail_dark", "Ponytail (dark)", "Dark hair with ponytail") },
        { "hair_short_dark", MakePerk("eq_hair_short_dark", "Short Hair (dark)", "Short dark hair") },

        // chest / neck
        { "necklace_dualaxe", MakePerk("eq_necklace_dualaxe", "Dual Axe Necklace", 1, Perk.EffectType.Damage, Perk.Condition.Always, "A Necklace with dual axes, especially favored by Elk Clan nobles") },
        { "necklace_fangs", MakePerk("eq_necklace_fangs", "Wolf Fang Necklase", 1, Perk.EffectType.Speed, Perk.Condition.Always, "A necklace made of wolf fangs") },
        { "necklace_horse", MakePerk("eq_necklace_horse", "Horse Necklace", 1, Perk.EffectType.AllGlory, Perk.Condition.Always, "A Glorious horse necklace") },
        { "necklace_knot", MakePerk("eq_necklace_knot", "Magic Knot Necklace", 1, Perk.EffectType.Defense, Perk.Condition.Always, "A necklace with a magic knot for protection") },
        { "necklace_thor", MakePerk("eq_necklace_thor", "Thundergod Necklace", 1, Perk.EffectType.Dominance, Perk.Condition.Always, "A necklace with the symbol of the Thundergod for extra strength in battle") },

        // wrist
        { "bracelet_1", MakePerk("eq_bracelet_1", "Iron Bracelet", 1, Perk.EffectType.StaminaRecovery, Perk.Condition.Always, "A sturdy iron bracelet") },
        { "bracelet_2", MakePerk("eq_bracelet_2", "Silver Bracelet", 1, Perk.EffectType.Stamina, Perk.Condition.Always, "An expensive silver bracelet") },
        { "bracelet_3", MakePerk("eq_bracelet_3", "Decorated Bracelet", 1, Perk.EffectType.AllGlory, Perk.Condition.Always, "A richly decorated silver bracelet that is sure to get you noticed") },
        { "bracelet_light", MakePerk("eq_bracelet_light", "Bracelet of Light", 1, Perk.EffectType.Dominance, Perk.Condition.VsDarkness, "A silver bracelet that eminates a strange, soothing light ") },

        // shield hand
        { "shield_cross", MakePerk("eq_shield_cross", "Cross Shield", "A shield with a cross-pattern") },
        { "shield_dragon", MakePerk("eq_shield_dragon", "Serpent Shield", 1, Perk.EffectType.ShieldDefense, Perk.Condition.Always, "A shield depicting a dragon") },
        { "shield_stripes", MakePerk("eq_shield_stripes", "Striped Shield", "A shield with a striped pattern") },
        { "shield_sun", MakePerk("eq_shield_sun", "Sun Shield", "A shield depicting the symbol of the Sun") },
        { "shield_vortex", MakePerk("eq_shield_vortex", "Vortex Shield", 1, Perk.EffectType.ShieldDefense, Perk.Condition.Always, "A shield with the Vortex depicted on its face") },
        { "shield_x", MakePerk("eq_shield_x", "Cross Pattern Shield", "A shield with a simple cross pattern") },
        { "basicshield", MakePerk("eq_basicshield", "Basic Shield", "A simple but effective and affordable shield") },
        { "basicShieldChristian", MakePerk("eq_basicShieldChristian", "Christian Shield", "A simple but effective and affordable shield showing the Cross. Who would dare to strike against the mark of God?") },
        { "basicShieldPagan", MakePerk("eq_basicShieldPagan", "Pagan Shield", "A simple but effective and affordable shield showing a magic symbol for protection.") },
        { "shield_bear", MakePerk("eq_shield_bear", "Bear Clan Shield", "A shield depicting the image of the Bear") },
        { "shield_bear_color", MakePerk("eq_shield_bear_color", "Bear Clan Color Shield", "A shield in Bear Clan colors") },
        { "shield_eagle", MakePerk("eq_shield_eagle", "Eagle Clan Shield", "A shield depicting the image of the Eagle") },
        { "shield_eagle_color", MakePerk("eq_shield_eagle_color", "Eagle Clan Color Shield", "A shield in Eagle Clan colors") },
        { "shield_elk", MakePerk("eq_shield_elk", "Elk Clan Shield", "A shield depicting the image of the Elk") },
        { "shield_elk_color", MakePerk("eq_shield_elk_color", "Elk Clan Color Shield", "A shield in Elk Clan colors") },
        { "shield_red_yellow", MakePerk("eq_shield_red_yellow", "Red & Yellow shield", "A shield with red and yellow fields") },
        { "shield_red_yellow_swirl", MakePerk("eq_shield_red_yellow_swirl", "Red & Yellow Swirl shield", "A red and yellow shield with swirling pattern") },
        { "shield_white_cross", MakePerk("eq_white_cross", "White & Red Cross Shield", "A white and red cross-pattern shield") },
        { "shield_white_red", MakePerk("eq_white_red", "White & Red shield", "A shield with white and red fields") },
        { "shield_black_arrows", MakePerk("eq_shield_black_arrows", "Red & Black Arrows shield", "A red shield with black arrows") },
        { "shield_black_cross", MakePerk("eq_shield_black_cross", "Black & Yellow Cross shield", 1, Perk.EffectType.ShieldDefense, Perk.Condition.Always, "A black and yelllow cross-pattern shield of superb quality") },
        { "shield_roman", MakePerk("eq_shield_roman", "The Redtangle", 1, Perk.EffectType.Defense, Perk.Condition.Always, "A shield of foreign design, build for all-round defense, but not very good for bashing.") },
        { "shield_celtic_targe", MakePerk("eq_shield_celtic_targe", "Bronze Targe", 1, Perk.EffectType.Speed, Perk.Condition.Always, "A small shield of foreign design, build for speed and richly decorated.") },
        { "shield_metal_decorated", MakePerk("eq_shield_metal_decorated", "Steel Cross", 2, Perk.EffectType.Damage, Perk.Condition.ShieldBash, "A metal shield of foreign design, build for damage at the expense of reach.") },
        { "shield_star_blue", MakePerk("eq_shield_star_blue", "Blue Star Shield", 1, Perk.EffectType.Defense, Perk.Condition.NotTired, "Reinforced shield") },
        { "shield_star_yellow", MakePerk("eq_shield_star_yellow", "Yellow Star Shield", 1, Perk.EffectType.ShieldDefense, Perk.Condition.NotTired, "Reinforced shield") },
        { "shield_dragon_red", MakePerk("eq_shield_dragon_red", "The Red Dragon", 1, Perk.EffectType.Defense, Perk.Condition.VsAttackCarefulFast, "The Red Dragon favors aggression over caution") },
        { "shield_serpent_green", MakePerk("eq_shield_serpent_green", "Green Serpent Shield", 2, Perk.EffectType.ShieldDefense, Perk.Condition.Tired, "The Green Serpent coils back to recover its vigor") },
        { "shield_runic", MakePerk("eq_shield_runic", "Foreign Sigil Shield", 1, Perk.EffectType.Defense, Perk.Condition.RandomIntervals, "Magic symbol with poorly understood magical qualities") },
        { "shield_holy_tree", MakePerk("eq_shield_holy_tree", "World Tree Shield", 1, Perk.EffectType.Defense, Perk.Condition.VsStronger, "The World Tree reminds the enemy of his mortality") },
        { "shield_flag_belgium", MakePerk("eq_shield_flag_belgium", "Colors of Belgium", "A basic shield with the colors of Belgium on its face side.") },
        { "shield_flag_brazil", MakePerk("eq_shield_flag_brazil", "Colors of Brazil", "A basic shield with the colors of Brazil on its face side.") },
        { "shield_flag_bulgaria", MakePerk("eq_shield_flag_bulgaria", "Colors of Bulgaria", "A basic shield with the colors of Bulgaria on its face side.") },
        { "shield_flag_canada", MakePerk("eq_shield_flag_canada", "Colors of Canada", "A basic shield with the colors of Canada on its face side.") },
        { "shield_flag_china", MakePerk("eq_shield_flag_china", "Colors of China", "A basic shield with the colors of China on its face side.") },
        { "shield_flag_czech", MakePerk("eq_shield_flag_czech", "Colors of Czech Republic", "A basic shield with the colors of Czech Republic on its face side.") },
        { "shield_flag_denmark", MakePerk("eq_shield_flag_denmark", "Colors of Denmark", "A basic shield with the colors of Denmark on its face side.") },
        { "shield_flag_estonia", MakePerk("eq_shield_flag_estonia", "Colors of Estonia", "A basic shield with the colors of Estonia on its face side.") },
        { "shield_flag_finland", MakePerk("eq_shield_flag_finland", "Colors of Finland", "A basic shield with the colors of Finland on its face side.") },
        { "shield_flag_france", MakePerk("eq_shield_flag_france", "Colors of France", "A basic shield with the colors of France on its face side.") },
        { "shield_flag_germany", MakePerk("eq_shield_flag_germany", "Colors of Germany", "A basic shield with the colors of Germany on its face side.") },
        { "shield_flag_hungary", MakePerk("eq_shield_flag_hungary", "Colors of Hungary", "A basic shield with the colors of Hungary on its face side.") },
        { "shield_flag_iceland", MakePerk("eq_shield_flag_iceland", "Colors of Iceland", "A basic shield with the colors of Iceland on its face side.") },
        { "shield_flag_italy", MakePerk("eq_shield_flag_italy", "Colors of Italy", "A basic shield with the colors of Italy on its face side.") },
        { "shield_flag_jamaica", MakePerk("eq_shield_flag_jamaica", "Colors of Jamaica", "A basic shield with the colors of Jamaica on its face side.") },
        { "shield_flag_japan", MakePerk("eq_shield_flag_japan", "Colors of Japan", "A basic shield with the colors of Japan on its face side.") },
        { "shield_flag_mexico", MakePerk("eq_shield_flag_mexico", "Colors of Mexico", "A basic shield with the colors of Mexico on its face side.") },
        { "shield_flag_netherlands", MakePerk("eq_shield_flag_netherlands", "Colors of Netherlands", "A basic shield with the colors of Netherlands on its face side.") },
        { "shield_flag_norway", MakePerk("eq_shield_flag_norway", "Colors of Norway", "A basic shield with the colors of Norway on its face side.") },
        { "shield_flag_poland", MakePerk("eq_shield_flag_poland", "Colors of Poland", "A basic shield with the colors of Poland on its face side.") },
        { "shield_flag_portugal", MakePerk("eq_shield_flag_portugal", "Colors of Portugal", "A basic shield with the colors of Portugal on its face side.") },
        { "shield_flag_russia", MakePerk("eq_shield_flag_russia", "Colors of Russia", "A basic shield with the colors of Russia on its face side.") },
        { "shield_flag_slovakia", MakePerk("eq_shield_flag_slovakia", "Colors of Slovakia", "A basic shield with the colors of Slovakia on its face side.") },
        { "shield_flag_spain", MakePerk("eq_shield_flag_spain", "Colors of Spain", "A basic shield with the colors of Spain on its face side.") },
        { "shield_flag_sweden", MakePerk("eq_shield_flag_sweden", "Colors of Sweden", "A basic shield with the colors of Sweden on its face side.") },
        { "shield_flag_switzerland", MakePerk("eq_shield_flag_switzerland", "Colors of Switzerland", "A basic shield with the colors of Switzerland on its face side.") },
        { "shield_flag_turkey", MakePerk("eq_shield_flag_turkey", "Colors of Turkey", "A basic shield with the colors of Turkey on its face side.") },
        { "shield_flag_uk", MakePerk("eq_shield_flag_uk", "Colors of United Kingdom", "A basic shield with the colors of the United Kingdom of Great Britain and Northern Ireland on its face side.") },
        { "shield_flag_ukraine", MakePerk("eq_shield_flag_ukraine", "Colors of Ukraine", "A basic shield with the colors of Ukraine on its face side.") },
        { "shield_flag_usa", MakePerk("eq_shield_flag_usa", "Colors of USA", "A basic shield with the colors of the United States on its face side.") },

        // beard
        { "beard_big_blond", MakePerk("eq_beard_big_blond", "Big Beard (blond)", "A good full beard to show off your manliness") },
        { "beard_braided_blond", MakePerk("eq_beard_braided_blond", "Braided Beard (blond)", "Braided beard for showing off") },
        { "beard_braided_mustache_blond", MakePerk("eq_beard_braided_mustache_blond", "Braided Beard & Mustache (blond)", "Braided beard for showing off, with a good mustache") },
        { "beard_double_braided_blond", MakePerk("eq_beard_double_braided_blond", "Double Braided Beard (blond)", 1, Perk.EffectType.AllGlory, Perk.Condition.Always, "A Glorious white beard that will make sure you'll be noticed") },
        { "beard_small_blond", MakePerk("eq_beard_small_blond", "Short Beard (blond)", "A short, well kept beard") },
        { "beard_small_mustache_blond", MakePerk("eq_beard_small_mustache_blond", "Short Beard & Mustache (blond)", "A short, well kept beard with a neat mustache") },
        { "beard_big_dark", MakePerk("eq_beard_big_dark", "Big Beard (dark)", "A good full beard to show off your manliness") },
        { "beard_braided_dark", MakePerk("eq_beard_braided_dark", "Braided Beard (dark)", "Braided beard for showing off") },
        { "beard_braided_mustache_dark", MakePerk("eq_beard_braided_mustache_dark", "Braided Beard & Mustache (dark)", "Braided beard for showing off, with a good mustache") },
        { "beard_double_braided_dark", MakePerk("eq_beard_double_braided_dark", "Double Braided Beard (dark)", 1, Perk.EffectType.AllGlory, Perk.Condition.Always, "A Glorious black beard that will make sure you'll be noticed") },
        { "beard_small_dark", MakePerk("eq_beard_small_dark", "Short Beard (dark)", "A short, well kept beard") },
        { "beard_small_mustache_dark", MakePerk("eq_beard_small_mustache_dark", "Short Beard & Mustache (dark)", "A short, well kept beard with a neat mustache") },
        { "beard_red", MakePerk("eq_beard_red", "Mighty Red Beard", 1, Perk.EffectType.Damage, Perk.Condition.Always, "A mighty beard of a powerful man.") },
    };

    /// <summary>
    /// Key into equipmentPerks, read by OnEnable and GetPerk; an id absent from the table leaves
    /// the perk null and text unchanged.
    /// </summary>
    public string id;
    public Slot slot;
    public int subslot;

    // Used with equiment sets
    public int priority = 100;
    /// <summary>
    /// Display label; OnEnable overwrites it with the perk's name whenever the id is found, so a
    /// value set beforehand survives only for unknown ids.
    /// </summary>
    public string text;

    /// <summary>
    /// Renderer whose material's _OutlineColor is read on enable and animated by Update; it may be
    /// left null, because every method that uses it checks it first.
    /// </summary>
    public Renderer objectRenderer;
    /// <summary>
    /// Filled by GetPerk on the first successful lookup; it stays null for unknown ids, so those
    /// lookups repeat on every call.
    /// </summary>
    private Perk equipmentPerk;
    /// <summary>
    /// Set by PulsateOutline and cleared by StopPulsate; Update animates only while it is true.
    /// </summary>
    private bool pulsate = false;
    /// <summary>
    /// Pulse endpoints: colora is shown while the sine is at or below zero, and colorb at the
    /// sine's peak.
    /// </summary>
    private Color colora, colorb;
    /// <summary>
    /// Captured in OnEnable and written back by StopPulsate; it stays black when there is no
    /// renderer or the material lacks an _OutlineColor property.
    /// </summary>
    private Color originalOutlineColor = Color.black;
    /// <summary>
    /// Multiplies Time.time inside the sine, so it is in radians per second: a speed of 1 gives one
    /// full cycle about every 6.28 seconds, and a speed of 2 about every 3.14.
    /// </summary>
    private float pulsateSpeed = 1f;

    /// <summary>
    /// Runs on each enable, so the saved outline color is read again every time the component is
    /// re-enabled.
    /// </summary>
    private void OnEnable()
    {
        // The chain of checks keeps the black default for objects with no renderer, no material or
        // a shader without _OutlineColor, instead of calling GetColor on them.
        if (objectRenderer != null && objectRenderer.material != null && objectRenderer.material.HasProperty("_OutlineColor"))
            originalOutlineColor = objectRenderer.material.GetColor("_OutlineColor");

        Perk perk = GetEquipmentPerk(id);
        if (perk != null)
            text = GetEquipmentPerk(id).name;
        else
        {
            // Debug.isDebugBuild is true in the editor and in development builds, so this warning
            // is left out of release players.
            if (Debug.isDebugBuild)
                Debug.LogWarning("No perk for equipment " + id);
        }
    }

    /// <summary>
    /// Lazy accessor: the first call with a known id stores the catalog perk, and later calls
    /// return the stored perk without a lookup.
    /// </summary>
    public Perk GetPerk()
    {
        // Because the cache is checked first, changing id after a successful call does not change
        // what this returns.
        if (equipmentPerk == null)
            equipmentPerk = GetEquipmentPerk(id);

        return equipmentPerk;
    }

    // Update is called once per frame
    void Update()
    {
        // Color.Lerp clamps its factor to 0..1, so while the sine is negative the outline sits at
        // colora, then it swings to colorb and back during the positive half. With speed 1 it
        // reaches colorb about 1.57 seconds into each 6.28-second cycle of Time.time.
        if (pulsate && objectRenderer && QualitySettings.GetQualityLevel() > 1) // Pulsation based on Trig is expensive, only occur for higher quality levels if you must
            objectRenderer.material.SetColor("_OutlineColor", Color.Lerp(colora, colorb, Mathf.Sin(Time.time * pulsateSpeed)));
    }

    /// <summary>
    /// Only records the colors and speed, and Update does the animation. A second call replaces
    /// them, and because the phase comes from Time.time the pulse does not start at colora.
    /// </summary>
    public void PulsateOutline(float speed, Color colora, Color colorb)
    {
        pulsate = true;
        this.colora = colora;
        this.colorb = colorb;
        pulsateSpeed = speed;
    }
    /// <summary>
    /// Restores the outline under the same conditions Update uses to animate it, so below quality
    /// level 2, or without a renderer, the material keeps its last animated color.
    /// </summary>
    public void StopPulsate()
    {
        if (pulsate && objectRenderer && QualitySettings.GetQualityLevel() > 1) // Pulsation based on Trig is expensive, only occur for higher quality levels if you must
            objectRenderer.material.SetColor("_OutlineColor", originalOutlineColor);
        // Cleared only after the restore, because the restore condition itself reads pulsate.
        pulsate = false;
    }

    /// <summary>
    /// Returns the catalog entry, or null for an unknown id. The default string comparer is
    /// case-sensitive, and ContainsKey throws ArgumentNullException for a null eqId, so OnEnable
    /// and GetPerk throw when id is null.
    /// </summary>
    public static Perk GetEquipmentPerk(string eqId)
    {
        if (equipmentPerks.ContainsKey(eqId))
            return equipmentPerks[eqId];
        else if (Debug.isDebugBuild)
            Debug.LogWarning("Equipment perk for " + eqId + " not found");

        return null;
    }

    /// <summary>
    /// Price is derived from the perk: items with no effect cost 0, and the others scale with tier
    /// and with the condition's entry in Perk.effectConditionFactors, where a lower factor gives a
    /// higher price.
    /// </summary>
    public static int GetDefaultEpicPrice(string equipmentId)
    {
        if (!equipmentPerks.ContainsKey(equipmentId))
        {
            // Unlike GetEquipmentPerk, this warning is logged in every build.
            Debug.LogWarning(equipmentId + " not found");
            // An unknown id therefore gets the same 0 as a cosmetic item.
            return 0;
        }
        // Indexing cannot throw here because ContainsKey has just passed.
        Perk p = equipmentPerks[equipmentId];

        // Items from the short MakePerk overload, and any perk with EffectType.None such as
        // spear_war, return 0 here before the condition factor is read.
        if (p.effectType == Perk.EffectType.None)
            return 0;

        // The factor, cast to int, is subtracted from 11 and clamped to 1..10: a factor of 4 gives
        // 7, a factor of 0 or below gives 10, and a factor of 10 or more gives 1.
        int effectFactor = Mathf.Clamp(11 - (int)Perk.effectConditionFactors[p.condition], 1, 10);
        // Multiplied by tier and 6, so a tier 2 perk with effectFactor 7 costs 84; with the
        // catalog's tiers of 1 to 3, the result runs from 6 to 180.
        return effectFactor * p.tier * 6;
    }
	/// <summary>
	/// This is a lookup table that tells functions what type of equipment `id` is. E.g. a "basicsword" should be WeaponHand.
	/// It determines how the equipment is displayed when equipped, so it is important to add new items here when new items are added.
	/// </summary>
	/// <returns>A slot enum.</returns>
	/// <param name="id">Identifier.</param>
	public static Slot GetSlot(string id)
    {
        // Split cannot be called on a null string, and an empty id yields no tokens anyway, so
        // both map to Undefined.
        if (string.IsNullOrEmpty(id))
            return Slot.Undefined;

        // Only underscores separate tokens. RemoveEmptyEntries drops blanks left by doubled,
        // leading or trailing underscores, and hyphens stay inside a token, so "sword_va-castile"
        // splits into "sword" and "va-castile".
        string[] p = id.Split(new char[] { '_' }, System.StringSplitOptions.RemoveEmptyEntries);
        // Tokens are tested left to right and the first one that matches any rule decides the
        // slot, so "shield_bear_color" returns ShieldHand at "shield" and "hair_medium_blond"
        // returns Hat at "hair"; later tokens matter only when the earlier ones match nothing.
        foreach (string s in p)
        {
            // Comparison is exact and case-sensitive, which is why ids without underscores, such
            // as "basicsword" and "basicShieldChristian", need their own whole-token rules.
            if (s.Equals("basicsword"))
                return Slot.WeaponHand;
            else if (s.Equals("sword"))
                return Slot.WeaponHand;
            else if (s.Equals("axe"))
                return Slot.WeaponHand;
            else if (s.Equals("spear"))
                return Slot.WeaponHand;
            else if (s.Equals("mace"))
                return Slot.WeaponHand;
            else if (s.Equals("shield"))
                return Slot.ShieldHand;
            else if (s.Equals("basicshield"))
                return Slot.ShieldHand;
            else if (s.Equals("basicShieldChristian"))
                return Slot.ShieldHand;
            else if (s.Equals("basicShieldPagan"))
                return Slot.ShieldHand;
            else if (s.Equals("hat"))
                return Slot.Hat;
            else if (s.Equals("helmet"))
                return Slot.Hat;
            else if (s.Equals("hair"))
                return Slot.Hat;            
            else if (s.Equals("basichair"))
                return Slot.Hat;
            else if (s.Equals("helmet"))
                return Slot.Hat;            
            else if (s.Equals("beard"))
                return Slot.Beard;
            else if (s.Equals("belt"))
                return Slot.Belt;
            else if (s.Equals("necklace"))
                return Slot.Chest;
            else if (s.Equals("boots"))
                return Slot.Boots;
            else if (s.Equals("bracelet"))
                return Slot.Wrist;
        }

        // Reached when no token matches; for example, an id like "cloak_red" yields Undefined.
        return Slot.Undefined;
    }
}
