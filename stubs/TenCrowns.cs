// Stand-in for the game's TenCrowns.AppCore and TenCrowns.GameCore assemblies: what the mod, example and tests call.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace TenCrowns.AppCore
{
    public class ModEntryPointAdapter
    {
        public virtual void Initialize(GameCore.ModSettings modSettings) { }
        public virtual void Shutdown() { }
    }
}

namespace TenCrowns.GameCore
{
    public enum UnitType { NONE = -1 }
    public enum TechType { NONE = -1 }
    public enum LawType { NONE = -1 }
    public enum LawClassType { NONE = -1 }
    public enum YieldType { NONE = -1 }
    public enum GameOptionType { NONE = -1 }
    public enum DevelopmentType { NONE = -1 }
    public enum PlayerType { NONE = -1 }

    public class ModSettings
    {
        public GameFactory Factory = new GameFactory();
        public Infos Infos = new Infos();
    }

    public class GameFactory
    {
        public virtual Game CreateGame(ModSettings pModSettings) => new Game(pModSettings);
        public virtual Player CreatePlayer() => new Player();
    }

    public class Globals
    {
        public GameOptionType GAMEOPTION_ROLE_PLAYING = 0, GAMEOPTION_ONE_CITY_CHALLENGE = (GameOptionType)1, GAMEOPTION_LOCKED_SAVE = (GameOptionType)2;
        public int MAX_TECHS_AVAILABLE = 3, MAX_CITIES;
        public YieldType ORDERS_YIELD = 0;
    }

    public class InfoUnit { public bool mbFound; }
    public class InfoYield { public string mzType; public YieldType meType; }
    public class InfoDevelopment { public int miTechs; }
    public class InfoHeight { public int miRangeChange; }
    public class InfoImprovementClass { public string mzType; }
    public class InfoNation { public List<TechType> maeStartingTech = new(); public Dictionary<LawClassType, LawType> maeStartingLaw = new(); }

    // Unit 0 founds cities, unit 1 doesn't; yield 0 is the orders, yield 1 the food; development 0 gives two techs.
    public class Infos
    {
        public Globals Globals = new Globals();
        public InfoUnit[] maUnits = { new() { mbFound = true }, new() };
        public List<InfoYield> maYields = new() { new() { mzType = "YIELD_ORDERS", meType = 0 }, new() { mzType = "YIELD_FOOD", meType = (YieldType)1 } };
        public InfoDevelopment[] maDevelopments = { new() { miTechs = 2 } };
        public InfoUnit unit(UnitType eUnit) => maUnits[(int)eUnit];
        public List<InfoYield> yields() => maYields;
        public LawClassType lawClassesNum() => (LawClassType)2;
    }

    public class City { public int miRangeChange; public int getRangeChange() => miRangeChange; }

    public class Tile
    {
        public Game mGame;
        public InfoHeight mHeight;
        public City mCity, mTerritory;
        public bool mbImprovement;
        public InfoImprovementClass mImprovementClass;
        public Game game() => mGame;
        public Infos infos() => mGame.infos();
        public InfoHeight height() => mHeight;
        public bool hasCity() => mCity != null;
        public City city() => mCity;
        public bool hasImprovement() => mbImprovement;
        public InfoImprovementClass improvementClass() => mImprovementClass;
        public City cityTerritory() => mTerritory;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int rangeChange() => (height()?.miRangeChange ?? 0) + (city()?.getRangeChange() ?? 0);
    }

    public class Game(ModSettings pModSettings)
    {
        public HashSet<GameOptionType> maeGameOptions = new();
        public bool mbCharacters = true;
        public DevelopmentType meDevelopment = DevelopmentType.NONE;
        public int miCitySiteCount = 10;
        public Infos infos() => pModSettings.Infos;
        public bool isGameOption(GameOptionType eOption) => maeGameOptions.Contains(eOption);
        public bool isCharacters() => mbCharacters;
        public DevelopmentType getDevelopment() => meDevelopment;
        public InfoDevelopment development() => infos().maDevelopments[(int)meDevelopment];
        public int getCitySiteCount() => miCitySiteCount;
        public void sendPlayerOrdersLeft(PlayerType ePlayer) { }
        public virtual bool isUnitInvalid(UnitType eUnit, Player pPlayer) => false;
    }

    public class Player
    {
        Game mGame;
        PlayerType mePlayer;
        InfoNation mNation;
        public bool mbHuman, mbLeader;
        public int miNumCities;
        public int[] maiUnits = new int[2], maiYieldStockpile = new int[2];
        public List<TechType> maeTechsAvailable = new(), maeTechsAcquired = new();
        public Dictionary<LawClassType, LawType> maeActiveLaw = new();

        // How the game starts a player.
        public void start(Game pGame, PlayerType ePlayer, InfoNation pNation, bool bHuman)
        {
            (mGame, mePlayer, mNation, mbHuman) = (pGame, ePlayer, pNation, bHuman);
            initNation();
        }

        public Game game() => mGame;
        public Infos infos() => mGame.infos();
        public PlayerType getPlayer() => mePlayer;
        public bool hasNation() => mNation != null;
        public InfoNation nation() => mNation;
        public bool isHuman() => mbHuman;
        public bool isTeamHuman() => mbHuman;
        public bool hasLeader() => mbLeader;
        public void createNationCharacters() => mbLeader = true;
        public int getTechsAvailableChange() => 0;
        public int countTechsAvailable() => maeTechsAvailable.Count;
        public void addTechAvailable(object pSource, bool bNotify)
        {
            TechType eTech = 0;
            while (maeTechsAvailable.Contains(eTech) || maeTechsAcquired.Contains(eTech)) { eTech++; }
            maeTechsAvailable.Add(eTech);
        }
        public void makeTechAcquired(TechType eTech, bool bFree, bool bNotify) { maeTechsAvailable.Remove(eTech); maeTechsAcquired.Add(eTech); }
        public void addFreeTech() { if (countTechsAvailable() > 0) makeTechAcquired(maeTechsAvailable[0], true, false); }
        public void setActiveLaw(LawClassType eLawClass, LawType eLaw) => maeActiveLaw[eLawClass] = eLaw;
        public int getYieldStockpile(YieldType eYield) => maiYieldStockpile[(int)eYield];
        public void changeYieldStockpileWhole(YieldType eYield, int iChange, bool bNotify) => maiYieldStockpile[(int)eYield] += iChange;
        public int getOrdersLeft() => getYieldStockpile(infos().Globals.ORDERS_YIELD);
        public int getNumUnits(UnitType eUnit) => maiUnits[(int)eUnit];
        public int getNumCities() => miNumCities;
        public bool canFoundCity() => getNumCities() < getCityMax();
        protected virtual void initNation() { }
        protected virtual int getCityMax() => game().getCitySiteCount();
        public virtual void act(int iCost = 1) { changeYieldStockpileWhole(infos().Globals.ORDERS_YIELD, -iCost, false); game().sendPlayerOrdersLeft(getPlayer()); }
        public virtual bool canAct(int iCost = 1) => iCost <= getOrdersLeft();
    }
}
