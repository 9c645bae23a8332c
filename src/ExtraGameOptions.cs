/*
 * Installs a mod that replaces the game factory and applies Harmony patches, so the engine builds
 * the Game and Player subclasses below. Initialize sets the factory first and then patches, so
 * later game and player creation goes through these types. The rules depend on game options.
 * One-city challenge caps human cities and founding units, role-playing gives forts and garrisons
 * extra tile range, and locked-save makes each order also cost food. The tile range postfix
 * recomputes the engine's result instead of adjusting it.
 */
using System;
using TenCrowns.AppCore;
using TenCrowns.GameCore;
using HarmonyLib;
namespace ps_Longplay_GameOptions
{
    public class psExtraGameOptionsModEntry : ModEntryPointAdapter
    {
        public const String Ps_Harmony_ID = "p.psExtraGameOptionsModEntry.patch";

        public Harmony harmony;

        public override void Initialize(ModSettings modSettings)
        {
            // Game and player creation after this point goes through the custom factory, which
            // returns the subclasses defined below.
            modSettings.Factory = new psGameOptionsGameFactory();

            harmony = new Harmony(Ps_Harmony_ID);
            // PatchAll scans this assembly for HarmonyPatch classes, which picks up
            // PatchrangeChange.
            harmony.PatchAll();
        }

        public override void Shutdown()
        {
            // Only patches under this ID are removed, and the null check covers a Shutdown that
            // runs without Initialize.
            if (harmony is not null) { harmony.UnpatchAll(Ps_Harmony_ID); }
        }

        [HarmonyPatch(typeof(Tile), nameof(Tile.rangeChange))]
        class PatchrangeChange
        {
            /// <summary>
            /// The original result is discarded. Range starts from the height modifier, then adds
            /// the city's range change on a city tile. Under role-playing, a fort or garrison
            /// instead adds 1 plus its territory city's change. For example, height 1 with a fort
            /// whose territory city has change 0 gives 2.
            /// </summary>
            static void Postfix(ref int __result, ref Tile __instance)
            {
                int RangeChange = (__instance.height()?.miRangeChange ?? 0);
                if (__instance.hasCity())
                {
                    RangeChange += (__instance.city()?.getRangeChange() ?? 0);
                }
                else if (__instance.hasImprovement() && __instance.game().isGameOption(__instance.infos().Globals.GAMEOPTION_ROLE_PLAYING))
                {
                    // Type matching is by substring, so any improvement class type containing FORT
                    // or GARRISON qualifies.
                    if (__instance.improvementClass() is not null)
                        if (__instance.improvementClass().mzType.Contains("FORT") || __instance.improvementClass().mzType.Contains("GARRISON"))
                        {
                            RangeChange += 1;
                            RangeChange += (__instance.cityTerritory()?.getRangeChange() ?? 0);
                        }
                }
                __result = RangeChange;
            }
        }
    }
    
    class psGameOptionsGame : Game
    {
        public psGameOptionsGame(ModSettings pModSettings) : base(pModSettings)
        {

        }

        public override Boolean isUnitInvalid(UnitType eUnit, Player pPlayer)
        {
            // Only human teams are restricted here, and returning false means the unit may be
            // built.
            if (pPlayer.isTeamHuman())
            {
                if (isGameOption(infos().Globals.GAMEOPTION_ONE_CITY_CHALLENGE) && infos().unit(eUnit).mbFound)
                {
                    // Founding units on hand plus current cities must stay below three, so a
                    // human player with two cities and no settlers on hand can build one more.
                    if(pPlayer.getNumUnits(eUnit) + pPlayer.getNumCities() < 3) { return false; }
                    else { return true; }
                }
            }
            return false;
        }
    }

    class psGameOptionsGameFactory : GameFactory
    {
        public psGameOptionsGameFactory()
        {

        }

        public override Game CreateGame(ModSettings pModSettings)
        {
            return new psGameOptionsGame(pModSettings);
        }

        public override Player CreatePlayer()
        {
            return new PsGOPlayer();
        }

    }

    public class PsGOPlayer : Player
    {
        public PsGOPlayer()
        {

        }

        /// <summary>
        /// Setup runs in order: characters, empty tech slots, starting techs, development bonus
        /// techs for AI, a second slot refill, then starting laws.
        /// </summary>
        protected override void initNation()
        {
            if (!hasNation())
            {
                return;
            }

            if (game().isCharacters() && !hasLeader())
            {
                createNationCharacters();
            }

            // This is the number of empty tech slots. For example, a maximum of 4 with change 0
            // and 1 already available gives 3.
            int iNumTechsAvailable = infos().Globals.MAX_TECHS_AVAILABLE + getTechsAvailableChange() - countTechsAvailable();

            for (int i = 0; i < iNumTechsAvailable; i++)
            {
                addTechAvailable(null, false);
            }

            foreach (TechType eTech in nation().maeStartingTech)
            {
                makeTechAcquired(eTech, false, false);
            }

            if (!isHuman() && game().getDevelopment() != DevelopmentType.NONE)
            {
                for (int i = 0; i < game().development().miTechs; i++)
                {
                    addFreeTech();
                }
            }

            // The second fill passes true and stops one short of the maximum, leaving one slot
            // open.
            iNumTechsAvailable = infos().Globals.MAX_TECHS_AVAILABLE + getTechsAvailableChange() - countTechsAvailable() - 1;
            for (int i = 0; i < iNumTechsAvailable; i++)
            {
                addTechAvailable(null, true);
            }

            for (LawClassType eLawClass = 0; eLawClass < infos().lawClassesNum(); eLawClass++)
            {
                LawType eLaw = nation().maeStartingLaw[eLawClass];
                // Law classes with no starting law keep their current state.
                if (eLaw == LawType.NONE)
                {
                    continue;
                }

                setActiveLaw(eLawClass, eLaw);
            }
        }

        protected override int getCityMax()
        {
            // AI players and humans without a cap keep the map's city site count.
            int iMax = game().getCitySiteCount();

            if (isTeamHuman())
            {
                if (game().isGameOption(infos().Globals.GAMEOPTION_ONE_CITY_CHALLENGE))
                {
                    // The one-city value of three takes priority over MAX_CITIES, which applies
                    // only when positive.
                    iMax = 3;
                }
                else if (infos().Globals.MAX_CITIES > 0)
                {
                    iMax = infos().Globals.MAX_CITIES;
                }
            }

            return iMax;
        }

        public override void act(int iCost = 1)
        {
            changeYieldStockpileWhole(infos().Globals.ORDERS_YIELD, -iCost, false);

            game().sendPlayerOrdersLeft(getPlayer());

            // Under locked-save, each yield whose type contains FOOD loses ten per order cost, so
            // a cost of 2 removes 20.
            if (game().isGameOption(game().infos().Globals.GAMEOPTION_LOCKED_SAVE))
            {
                for (int j = 0; j < infos().yields().Count; j++)
                {
                  if (infos().yields()[j].mzType.Contains("FOOD"))
                    {
                        changeYieldStockpileWhole(infos().yields()[j].meType, -iCost * 10, false);
                    }
                }
            }
        }

        public override Boolean canAct(int iCost = 1)
        {
            int food = 0;
            Boolean bEnoughFood = false;

            if (game().isGameOption(game().infos().Globals.GAMEOPTION_LOCKED_SAVE))
            {
                food = 0;
                // The loop stops at the first yield whose type contains FOOD, and only that
                // stockpile is compared.
                for (; food < infos().yields().Count; food++)
                {
                    if (infos().yields()[food].mzType.Contains("FOOD"))
                    {
                        break;
                    }
                }
                bEnoughFood = (iCost * 10 <= getYieldStockpile(infos().yields()[food].meType));

                // Locked-save requires both enough orders and enough food, while otherwise orders
                // alone decide.
                if (iCost <= getOrdersLeft() && bEnoughFood)
                {
                    return true;
                }
                else { return false; }
            }
            else { if (iCost <= getOrdersLeft()) { return true; } else { return false; } }
        }
    }
}
