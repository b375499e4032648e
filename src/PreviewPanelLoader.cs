/*
 * Fills the spawn screen's preview panel for one spawn brush. ShowPreviewPanel stores the brush
 * and has the UnitPreviewLoader on UnitContainer build a spinning model of the unit, then colours
 * and writes the title and stats. The stats come from two strings passed by ref through the
 * Get…Desc helpers: labels go to header and values to content, and they are shown in the
 * DescriptionHeader and DescriptionContent texts. The model is both what is displayed and where
 * the stats come from, since its components are read for class, parts and bonuses. Enabling the
 * panel loads the model, disabling it unloads it, and Escape hides the panel.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PreviewPanelLoader : MonoBehaviour
{
    /// <summary>
    /// Holds the UnitPreviewLoader. When it is null or has no loader, no model is loaded or
    /// unloaded, and CurrentPreview keeps its old value.
    /// </summary>
    public GameObject UnitContainer;

    /// <summary>
    /// Set by ShowPreviewPanel before the panel is activated, because OnEnable reloads the preview
    /// from it. The title, cost, description and team colour all read it.
    /// </summary>
    public SpawnMapBrush CurrentBrush;
    /// <summary>
    /// The model last returned by the loader. The stats are read from its components, and text is
    /// written only while it is non-null. Unity's null check treats the model as null once it has
    /// been destroyed.
    /// </summary>
    public GameObject CurrentPreview;
    /// <summary>
    /// Used when the brush's team is TeamBlue; RedTeamColor covers every other team.
    /// </summary>
    public Color BlueTeamColor;
    public Color RedTeamColor;
    public GameObject Title;
    public GameObject DescriptionHeader;
    public GameObject DescriptionContent;

    /// <summary>
    /// Must carry a Scrollbar, because ShowPreviewPanel resets it every time a unit is shown.
    /// </summary>
    public GameObject VerticalScroll;

    /// <summary>
    /// Looks up the Text on Title at every access, so Title must carry one or setting its colour or
    /// text fails.
    /// </summary>
    public Text TitleText
    {
        get
        {
            return Title.GetComponent<Text>();
        }
    }

    public Text DescriptionHeaderText
    {
        get
        {
            return DescriptionHeader.GetComponent<Text>();
        }
    }

    public Text DescriptionContentText
    {
        get
        {
            return DescriptionContent.GetComponent<Text>();
        }
    }

    /// <summary>
    /// Builds the title from the registry entry's ident name plus a general word for the brush's
    /// unit type. For example, name "X" with HeavyTank gives "X Tank", and an empty name with
    /// Artillery gives just "Artillery". The registry lookup must return an entry, because its
    /// result is used without a null check.
    /// </summary>
    string GetTitle()
    {
        SpawnableUnit unit = SpawnableUnitRegistry.Instance.FindSpawnable(CurrentBrush.UnitIdent);

        string name = unit.UnitIdent.UnitIdent;
        // The space is added only for a non-empty name, so a nameless unit's title has no leading
        // space.
        if (name.Length > 0) name += " ";

        // Several tank types share the word "Tank"; the finer class appears in the stats through
        // GetUnitClassDesc.
        switch (CurrentBrush.UnitIdent.UnitType)
        {
            case UnitType.SuperHeavyTank:
            case UnitType.HeavyTank:
            case UnitType.MediumTank:
            case UnitType.LightTank:
            case UnitType.UltraHeavyTank:
            case UnitType.ArtilleryTank:
                name += "Tank";
                break;
            case UnitType.AntiTank:
                name += "Anti-tank";
                break;
            case UnitType.Artillery:
                name += "Artillery";
                break;
            case UnitType.HeavyArtillery:
                name += "Heavy Artillery";
                break;
            case UnitType.ArtilleryTruck:
                name += "Launcher";
                break;
            case UnitType.TrackedMine:
                name += "Robot Mine";
                break;
            case UnitType.LandMine:
                name += "Landmine";
                break;
            case UnitType.HeavyLandMine:
                name += "Heavy Landmine";
                break;
            case UnitType.DiveBomber:
                name += "Dive Bomber";
                break;
            case UnitType.FighterPlane:
                name += "Fighter";
                break;
            case UnitType.AntiAirGun:
                name += "AA Machine Gun";
                break;
            case UnitType.AntiAirTruck:
                name += "AA Truck";
                break;
            // Adds no type word, so the title is the name alone, with its trailing space when the
            // name is non-empty.
            case UnitType.SpecialWeapon:
                name += string.Empty;
                break;
            case UnitType.MilitaryBunker:
                name += "Anti-Tank Bunker";
                break;
            case UnitType.TankDestroyer:
            case UnitType.HeavyTankDestroyer:
                name += "Tank destroyer";
                break;
            case UnitType.LightFireTank:
                name += "Fire tank";
                break;
            default:
                name += "Car";
                break;
        }

        return name;
    }

    /// <summary>
    /// Reads the class from the IUnitClass on the preview model, not from the brush. It returns
    /// null when the model has none, and GetUnitDesc then leaves out the "Unit class" row. Types
    /// not listed, LandMine among them, fall to "Landmine".
    /// </summary>
    string GetUnitClassDesc(GameObject g)
    {
        var unitClass = g.GetComponent<IUnitClass>();

        if (unitClass == null)
        {
            return null;
        }

        switch (unitClass.UnitType)
        {
            case UnitType.AntiTank:
                return "Anti-tank cannon";
            case UnitType.Artillery:
                return "Artillery";
            case UnitType.HeavyArtillery:
                return "Heavy artillery";
            case UnitType.SuperHeavyTank:
                return "Super-heavy tank";
            case UnitType.UltraHeavyTank:
                return "Ultra-heavy tank";
            case UnitType.HeavyTank:
                return "Heavy tank";
            case UnitType.MediumTank:
                return "Medium tank";
            case UnitType.LightTank:
                return "Light tank";
            case UnitType.HeavyLandMine:
                return "Heavy landmine";
            case UnitType.TrackedMine:
                return "Robot mine";
            case UnitType.OfficerCar:
                return "Officer's car";
            case UnitType.ArtilleryTruck:
                return "Rocket launcher";
            case UnitType.DiveBomber:
                return "Dive bomber";
            case UnitType.FighterPlane:
                return "Fighter plane";
            case UnitType.AntiAirGun:
                return "Anti-air machine gun";
            case UnitType.AntiAirTruck:
                return "Anti-air gun truck";
            case UnitType.SpecialWeapon:
                return "Special weapon";
            case UnitType.MilitaryBunker:
                return "Anti-tank bunker";
            case UnitType.AirportBase:
                return "Airport";
            case UnitType.TankDestroyer:
                return "Tank destroyer";
            case UnitType.HeavyTankDestroyer:
                return "Heavy tank destroyer";
            case UnitType.LightFireTank:
                return "Fire tank";
            case UnitType.ArtilleryTank:
                return "Rocket tank";
            default:
                return "Landmine";
        }
    }

    /// <summary>
    /// Adds one part's defence rows: HP always, armour value and armour class only when set, and
    /// nothing when defenseInfo is null. Values go through Mathf.RoundToInt, so 249.6 shows as 250.
    /// The asterisk after the class points to the footnote added by GetSpawnDesc.
    /// </summary>
    void GetDefenseInfoDesc(IDefenseInfo defenseInfo, ref string header, ref string content)
    {
        if (defenseInfo == null)
        {
            return;
        }

        header += "HP:\n";
        content += Mathf.RoundToInt(defenseInfo.HitPoints) + "\n";

        if (defenseInfo.Armour != null)
        {
            header += "Armour:\n";
            content += Mathf.RoundToInt(defenseInfo.Armour.Value) + "\n";
        }

        if (defenseInfo.ArmourIdent_ != null)
        {
            header += "Armour class:\n";
            content += GetArmourIdentDesc(defenseInfo.ArmourIdent_) + "*\n";
        }
    }

    /// <summary>
    /// Turns an armour ident into its display word. The kind picks the noun, and for tank,
    /// special-tank, wall and TD armour the heaviness adds a prefix; Medium or unlisted heaviness
    /// gives the plain form, so TankArmour with Heavy gives "heavy tank". The argument must hold a
    /// value, because .Value is read without a check; GetDefenseInfoDesc calls this only after its
    /// null test.
    /// </summary>
    string GetArmourIdentDesc(ArmourIdent? armourIdent)
    {
        switch (armourIdent.Value.ArmourKind)
        {
            case ArmourKind.Standard:
                return "regular";
            case ArmourKind.TankArmour:

                switch (armourIdent.Value.Heaviness)
                {
                    case UnitHeaviness.Light:
                        return "light tank";
                    case UnitHeaviness.Medium:
                        return "tank";
                    case UnitHeaviness.Heavy:
                        return "heavy tank";
                    case UnitHeaviness.SuperHeavy:
                        return "super-heavy tank";
                    case UnitHeaviness.UltraHeavy:
                        return "ultra-heavy tank";
                    default:
                        return "tank";
                }
               
            case ArmourKind.SpecialTankArmour:

                switch (armourIdent.Value.Heaviness)
                {
                    case UnitHeaviness.Light:
                        return "light special tank";
                    case UnitHeaviness.Medium:
                        return "special tank";
                    case UnitHeaviness.Heavy:
                        return "special heavy tank";
                    case UnitHeaviness.SuperHeavy:
                        return "special super tank";
                    case UnitHeaviness.UltraHeavy:
                        return "special ultra tank";
                    default:
                        return "special tank";
                }

            case ArmourKind.CannonShield:
                return "cannon shield";
            case ArmourKind.Wall:


                switch (armourIdent.Value.Heaviness)
                {
                    case UnitHeaviness.Light:
                        return "light wall";
                    case UnitHeaviness.Medium:
                        return "regular wall";
                    case UnitHeaviness.Heavy:
                        return "heavy wall";
                    case UnitHeaviness.SuperHeavy:
                        return "super-heavy wall";
                    case UnitHeaviness.UltraHeavy:
                        return "ultra-heavy wall";
                    default:
                        return "regular wall";
                }

            case ArmourKind.PlaneArmour:
                return "plane body";
            case ArmourKind.TankDestroyerArmour:

                switch (armourIdent.Value.Heaviness)
                {
                    case UnitHeaviness.Light:
                        return "light TD";
                    case UnitHeaviness.Medium:
                        return "TD";
                    case UnitHeaviness.Heavy:
                        return "heavy TD";
                    case UnitHeaviness.SuperHeavy:
                        return "super-heavy TD ";
                    case UnitHeaviness.UltraHeavy:
                        return "ultra-heavy TD";
                    default:
                        return "TD";
                }

            case ArmourKind.FireTankArmour:
                return "fire tank";
        }

        // Reached only for armour kinds the switch does not handle.
        return "regular";
    }

    /// <summary>
    /// Uses the same scheme for damage classes: the kind names the noun and the heaviness prefixes
    /// it, so AntiTankShell with Light gives "light AT shell". Force, the bunker weapons,
    /// SpecialTankShell, TrackedMine and FireTankFireFlame ignore heaviness. Standard has no noun,
    /// so its text is the heaviness word alone. The argument must hold a value.
    /// </summary>
    string GetArmourPiercingIdentDesc(ArmourPiercingIdent? armourPiercingIdent)
    {
        switch (armourPiercingIdent.Value.ArmourPiercingKind)
        {
            case ArmourPiercingKind.Standard:

                switch (armourPiercingIdent.Value.Heaviness)
                {
                    case UnitHeaviness.Light:
                        return "light";
                    case UnitHeaviness.Medium:
                        return "regular";
                    case UnitHeaviness.Heavy:
                        return "heavy";
                    case UnitHeaviness.SuperHeavy:
                        return "super-heavy";
                    case UnitHeaviness.UltraHeavy:
                        return "ultra-heavy";
                    default:
                        return "regular";
                }

            case ArmourPiercingKind.MachineGun:

                switch (armourPiercingIdent.Value.Heaviness)
                {
                    case UnitHeaviness.Light:
                        return "light machine gun";
                    case UnitHeaviness.Medium:
                        return "machine gun";
                    case UnitHeaviness.Heavy:
                        return "heavy machine gun";
                    case UnitHeaviness.SuperHeavy:
                        return "super-heavy machine gun";
                    case UnitHeaviness.UltraHeavy:
                        return "ultra-heavy machine gun";
                    default:
                        return "machine gun";
                }
            case ArmourPiercingKind.TankShell:

                switch (armourPiercingIdent.Value.Heaviness)
                {
                    case UnitHeaviness.Light:
                        return "light tank shell";
                    case UnitHeaviness.Medium:
                        return "tank shell";
                    case UnitHeaviness.Heavy:
                        return "heavy tank shell";
                    case UnitHeaviness.SuperHeavy:
                        return "super-heavy tank shell";
                    case UnitHeaviness.UltraHeavy:
                        return "ultra-heavy tank shell";
                    default:
                        return "tank shell";
                }

            case ArmourPiercingKind.GermanTankShell:

                switch (armourPiercingIdent.Value.Heaviness)
                {
                    case UnitHeaviness.Light:
                        return "light tank shell / german";
                    case UnitHeaviness.Medium:
                        return "tank shell / german";
                    case UnitHeaviness.Heavy:
                        return "heavy tank shell / german";
                    case UnitHeaviness.SuperHeavy:
                        return "super-heavy tank shell / german";
                    case UnitHeaviness.UltraHeavy:
                        return "ultra-heavy tank shell / german";
                    default:
                        return "tank shell / german";
                }

            case ArmourPiercingKind.ArtilleryShell:

                switch (armourPiercingIdent.Value.Heaviness)
                {
                    case UnitHeaviness.Light:
                        return "light artillery shell";
                    case UnitHeaviness.Medium:
                        return "artillery shell";
                    case UnitHeaviness.Heavy:
                        return "heavy artillery shell";
                    case UnitHeaviness.SuperHeavy:
                        return "super-heavy artillery shell";
                    case UnitHeaviness.UltraHeavy:
                        return "ultra-heavy artillery shell";
                    default:
                        return "artillery shell";
                }


            case ArmourPiercingKind.AntiTankShell:

                switch (armourPiercingIdent.Value.Heaviness)
                {
                    case UnitHeaviness.Light:
                        return "light AT shell";
                    case UnitHeaviness.Medium:
                        return "AT shell";
                    case UnitHeaviness.Heavy:
                        return "heavy AT shell";
                    case UnitHeaviness.SuperHeavy:
                        return "super-heavy AT shell";
                    case UnitHeaviness.UltraHeavy:
                        return "ultra-heavy AT shell";
                    default:
                        return "AT shell";
                }

            case ArmourPiercingKind.Bomb:

                switch (armourPiercingIdent.Value.Heaviness)
                {
                    case UnitHeaviness.Light:
                        return "light bomb";
                    case UnitHeaviness.Medium:
                        return "bomb";
                    case UnitHeaviness.Heavy:
                        return "heavy bomb";
                    case UnitHeaviness.SuperHeavy:
                        return "super-heavy bomb";
                    case UnitHeaviness.UltraHeavy:
                        return "ultra-heavy bomb";
                    default:
                        return "bomb";
                }

            case ArmourPiercingKind.Rocket:

                switch (armourPiercingIdent.Value.Heaviness)
                {
                    case UnitHeaviness.Light:
                        return "light rocket";
                    case UnitHeaviness.Medium:
                        return "rocket";
                    case UnitHeaviness.Heavy:
                        return "heavy rocket";
                    case UnitHeaviness.SuperHeavy:
                        return "super-heavy rocket";
                    case UnitHeaviness.UltraHeavy:
                        return "ultra-heavy rocket";
                    default:
                        return "rocket";
                }

            case ArmourPiercingKind.AntiAirShell:

                switch (armourPiercingIdent.Value.Heaviness)
                {
                    case UnitHeaviness.Light:
                        return "light AA shell";
                    case UnitHeaviness.Medium:
                        return "AA shell";
                    case UnitHeaviness.Heavy:
                        return "heavy AA shell";
                    case UnitHeaviness.SuperHeavy:
                        return "super-heavy AA shell";
                    case UnitHeaviness.UltraHeavy:
                        return "ultra-heavy AA shell";
                    default:
                        return "AA shell";
                }

            case ArmourPiercingKind.Force:
                return "force";
            case ArmourPiercingKind.BunkerFireFlame:
                return "bunker flamethrower";
            case ArmourPiercingKind.BunkerGun:
                return "bunker machine gun";
            case ArmourPiercingKind.Mine:

                switch (armourPiercingIdent.Value.Heaviness)
                {
                    case UnitHeaviness.Light:
                        return "light mine";
                    case UnitHeaviness.Medium:
                        return "mine";
                    case UnitHeaviness.Heavy:
                        return "heavy mine";
                    case UnitHeaviness.SuperHeavy:
                        return "super-heavy mine";
                    case UnitHeaviness.UltraHeavy:
                        return "ultra-heavy mine";
                    default:
                        return "mine";
                }

            case ArmourPiercingKind.SpecialTankShell:
                return "special tank shell";
            case ArmourPiercingKind.TrackedMine:
                return "robot mine";
            case ArmourPiercingKind.FireTankFireFlame:
                return "fire tank flamethrower";
            default:
                return "regular";
        }
    }

    /// <summary>
    /// Adds one part's weapon rows and nothing when weaponInfo is null. Damage is always shown;
    /// damage class, fire rate, ammo, range and turret turn are each shown only when set. Damage
    /// and its spread share one content line, so 120.4 damage over 4.6 gives "120 over 5 meters".
    /// </summary>
    void GetWeaponInfoDesc(IWeaponInfo weaponInfo, ref string header, ref string content)
    {
        if (weaponInfo == null)
        {
            return;
        }

        header += "Fire damage:\n";
        // No newline here, because the optional range text belongs on this same line.
        content += Mathf.RoundToInt(weaponInfo.DamageAmount);

        if (weaponInfo.DamageRange != null)
        {
            content += " over " +
                Mathf.RoundToInt(weaponInfo.DamageRange.Value) + " meters";
        }

        content += "\n";

        if (weaponInfo.ArmourPiercing_ != null)
        {
            header += "Damage class:\n";
            content += GetArmourPiercingIdentDesc(weaponInfo.ArmourPiercing_) + "*\n";
        }

        if (weaponInfo.FireRPM != null)
        {
            header += "Fire RPM:\n";
            content += Mathf.RoundToInt(weaponInfo.FireRPM.Value) + "\n";
        }

        if (weaponInfo.AmmoCapacity != null)
        {
            header += "Ammo capacity:\n";
            content += Mathf.RoundToInt(weaponInfo.AmmoCapacity.Value);

            // Only an AmmoResupply equal to true adds the suffix; the newline after it ends the
            // ammo row either way.
            if (weaponInfo.AmmoResupply == true)
            {
                content += " with resupply";
            }

            content += "\n";
        }

        if (weaponInfo.StrikingRange != null)
        {
            header += "Fire range:\n";
            content += Mathf.RoundToInt(weaponInfo.StrikingRange.Value) + " meters\n";
        }

        if (weaponInfo.HorizontalTurnSpeed != null)
        {
            header += "Turret turn:\n";
            content += weaponInfo.HorizontalTurnSpeed.Value + " deg / sec\n";
        }
    }

    /// <summary>
    /// Adds one speed row: the top speed in km/h, or a stationary note when TopSpeed is null.
    /// vehicleInfo must be non-null.
    /// </summary>
    void GetVehicleInfoDesc(IVehicleInfo vehicleInfo, ref string header, ref string content)
    {
        if (vehicleInfo.TopSpeed != null)
        {
            header += "Speed\n";
            content += vehicleInfo.TopSpeed + " km/h\n";
        }
        else
        {
            header += "Speed:\n";
            content += "N/A (stationary)\n";
        }
    }

    /// <summary>
    /// Adds one bonus row. The label is the bonus name, or just a blank header line when skipName
    /// is set. The value is any point and percentage bonus with explicit signs, then the
    /// applicability text in parentheses. A negative value is written as "-" plus its rounded
    /// absolute value, so the sign never doubles, and zero shows as "+0". For example, PointBonus 5
    /// and PercentageBonus -12.5 give "+5 -12% (…)", because RoundToInt rounds halves to the even
    /// integer.
    /// </summary>
    void GetBonusInfoDesc(IBonusInfo bonusInfo, ref string header, ref string content, bool skipName = false)
    {
        if (!skipName)
        {
            header += bonusInfo.BonusName + ":\n";
        }
        else
        {
            header += "\n";
        }

        if (bonusInfo.PointBonus != null)
        {
            if (bonusInfo.PointBonus.Value >= 0)
            {
                content += "+" + Mathf.RoundToInt(bonusInfo.PointBonus.Value);
            }
            else
            {
                content += "-" + Mathf.RoundToInt(Mathf.Abs(bonusInfo.PointBonus.Value));
            }
            content += " ";
        }

        if (bonusInfo.PercentageBonus != null)
        {
            if (bonusInfo.PercentageBonus.Value >= 0)
            {
                content += "+" + Mathf.RoundToInt(bonusInfo.PercentageBonus.Value) + "%";
            }
            else
            {
                content += "-" + Mathf.RoundToInt(Mathf.Abs(bonusInfo.PercentageBonus.Value)) + "%";
            }
            content += " ";
        }

        content += "(" + bonusInfo.ApplicabilityDesc + ")\n";
    }

    /// <summary>
    /// Adds the cost row and, when non-empty, a description row, both read from CurrentBrush.
    /// Description must be non-null, because its Length is read.
    /// </summary>
    void GetBrushDesc(SpawnMapBrush brush, ref string header, ref string content)
    {
        header += "Cost:\n";
        content += CurrentBrush.Cost + "\n";

        if (CurrentBrush.Description.Length > 0)
        {
            header += "Description:\n";
            content += CurrentBrush.Description + "\n";
        }
    }

    /// <summary>
    /// Lists a part's defence rows before its weapon rows; each helper skips its own section when
    /// that info is null.
    /// </summary>
    void GetUnitPartDesc(IUnitPartInfo part, ref string header, ref string content)
    {
        GetDefenseInfoDesc(part.DefenseInfo, ref header, ref content);
        GetWeaponInfoDesc(part.WeaponInfo, ref header, ref content);
    }

    /// <summary>
    /// Writes the unit section: the class row, then every part in order, then every bonus. The
    /// model must carry an IUnitInfo, which is used without a null check. Parts are copied to an
    /// array so their count is known before the loop.
    /// </summary>
    void GetUnitDesc(GameObject spawn, ref string header, ref string content)
    {
        var classDesc = GetUnitClassDesc(spawn);
        if (classDesc != null)
        {
            header += "Unit class:\n";
            content += classDesc + "\n";
        }

        var unit = spawn.GetComponent<IUnitInfo>();
        var parts = unit.Parts.ToArray();

        foreach (var part in parts)
        {
            // A part name becomes a sub-heading only for multi-part units with a non-empty name.
            // The blank content line keeps the values in step with the extra label line.
            if (parts.Length > 1 && part.PartName != null && part.PartName.Length > 0)
            {
                header += part.PartName + "\n";
                content += "\n";
            }

            GetUnitPartDesc(part, ref header, ref content);
        }

        foreach (var bonus in unit.Bonuses)
        {
            GetBonusInfoDesc(bonus, ref header, ref content);
        }
    }

    /// <summary>
    /// Returns false, with both strings null, when there is no model. Otherwise both strings start
    /// empty and receive the unit rows, then cost and description, then a footnote explaining the
    /// asterisks after the armour and damage classes.
    /// </summary>
    bool GetSpawnDesc(SpawnMapBrush brush, GameObject spawn, out string header, out string content)
    {
        if (spawn == null)
        {
            content = null;
            header = null;
            return false;
        }

        content = string.Empty;
        header = string.Empty;

        GetUnitDesc(spawn, ref header, ref content);
        GetBrushDesc(brush, ref header, ref content);

        content += "\n*Different damage classes vary in effectiveness against different armour classes. To learn more follow on Twitter at @ExampleGameStudio";

        return true;
    }

    /// <summary>
    /// Stores CurrentBrush first, because activating the object runs OnEnable at once and OnEnable
    /// loads the model from it. When the panel is already active, OnEnable does not run, so the
    /// preview is reloaded directly. Title and stats are written only when a model exists, and the
    /// scrollbar is set back to 1 so each unit's text starts from the same end.
    /// </summary>
    public void ShowPreviewPanel(SpawnMapBrush brush)
    {
        CurrentBrush = brush;

        if (!this.gameObject.activeSelf)
        {
            this.gameObject.SetActive(true);
        }
        else
        {
            ReloadPreview();
        }

        if (CurrentPreview != null)
        {

            // The title and the values take the team colour; the labels keep their own colour.
            if (CurrentBrush.UnitIdent.TeamIdent == GameTeam.TeamBlue)
            {
                TitleText.color = BlueTeamColor;
                DescriptionContentText.color = BlueTeamColor;
            }
            else
            {
                TitleText.color = RedTeamColor;
                DescriptionContentText.color = RedTeamColor;
            }

            TitleText.text = GetTitle();

            string header;
            string content;
            // The result is not needed: CurrentPreview was checked to be non-null, so this call
            // always fills both strings.
            GetSpawnDesc(CurrentBrush, CurrentPreview, out header, out content);

            DescriptionHeaderText.text = header;
            DescriptionContentText.text = content;
        }

        // Runs even when no model was loaded, so VerticalScroll must be set.
        VerticalScroll.GetComponent<Scrollbar>().value = 1.0f;
    }

    /// <summary>
    /// Asks the loader for a new model only when none is loaded or the brush names a different
    /// unit. Choosing the same unit again keeps the current model and its rotation.
    /// </summary>
    void ReloadPreview()
    {
        if (UnitContainer != null)
        {
            // Load unit preview
            var loader = UnitContainer.GetComponent<UnitPreviewLoader>();

            if (loader != null)
            {
                if (!loader.Loaded || loader.CurrentUnitIdent != CurrentBrush.UnitIdent)
                {
                    CurrentPreview = loader.LoadPreview(CurrentBrush.UnitIdent);
                }
            }
        }
    }

    /// <summary>
    /// Unity calls this on activation, including the SetActive(true) in ShowPreviewPanel, so the
    /// model exists before the text is written.
    /// </summary>
    void OnEnable()
    {
        ReloadPreview();
    }

    /// <summary>
    /// Destroys the model when the panel hides. The loader's Loaded flag turns false, so the next
    /// enable loads again even for the same unit.
    /// </summary>
    void OnDisable()
    {
        if (UnitContainer != null)
        {
            var loader = UnitContainer.GetComponent<UnitPreviewLoader>();

            if (loader != null)
            {
                loader.UnloadPreview();
            }
        }
    }

    /// <summary>
    /// Escape hides the panel, which runs OnDisable and unloads the model; Update runs only while
    /// the panel is active.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            this.gameObject.SetActive(false);
        }
    }
}
