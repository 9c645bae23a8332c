/*
 * Checks the mod's game-option changes against the stub game. xunit builds a new ModTests for each
 * test: its constructor initializes the mod on fresh settings and makes a game from the settings'
 * factory, and Dispose shuts the mod down again. Tests turn an option on through
 * game.maeGameOptions, build players with Start and fort-like tiles with Fort, and compare the
 * results with the stub's plain behaviour. Many then clear the options to check that the plain
 * result comes back.
 */
using System;
using ps_Longplay_GameOptions;
using TenCrowns.GameCore;
using Xunit;

// Harmony's patches are process-wide: all tests stay in this one class, which xunit runs one at a time.
public class ModTests : IDisposable
{
    readonly psExtraGameOptionsModEntry mod = new();
    readonly ModSettings settings = new();
    readonly Game game;

    public ModTests()
    {
        // Initialize runs before the game and any player are created; LoadAndUnload expects the
        // factory to return PsGOPlayer after it.
        mod.Initialize(settings);
        game = settings.Factory.CreateGame(settings);
    }

    Globals globals => settings.Infos.Globals;

    public void Dispose() => mod.Shutdown();

    Player Start(bool bHuman)
    {
        Player player = settings.Factory.CreatePlayer();
        player.start(game, 0, new InfoNation { maeStartingTech = { 0 }, maeStartingLaw = { [0] = (LawType)5, [(LawClassType)1] = LawType.NONE } }, bHuman);
        return player;
    }

    /// <summary>
    /// Height 1 and a territory city with range 2 but no city on the tile, so the stub's own sum is
    /// 1; a null zType leaves no improvement class.
    /// </summary>
    Tile Fort(string zType = "IMPROVEMENTCLASS_FORT") => new Tile { mGame = game, mHeight = new() { miRangeChange = 1 }, mbImprovement = true,
        mImprovementClass = zType == null ? null : new() { mzType = zType }, mTerritory = new() { miRangeChange = 2 } };

    [Fact]
    public void LoadAndUnload()
    {
        game.maeGameOptions.Add(globals.GAMEOPTION_ROLE_PLAYING);
        Assert.IsType<PsGOPlayer>(settings.Factory.CreatePlayer());
        // With role-playing on, a fort is expected to give 4; after Shutdown the stub's plain 1
        // returns.
        Assert.Equal(4, Fort().rangeChange());
        mod.Shutdown();
        Assert.Equal(1, Fort().rangeChange());
        // Shutdown on an entry that was never initialized must not throw; Dispose then shuts down
        // the test's entry a second time.
        new psExtraGameOptionsModEntry().Shutdown();
    }

    [Fact]
    public void FortAndGarrisonRange()
    {
        game.maeGameOptions.Add(globals.GAMEOPTION_ROLE_PLAYING);
        Assert.Equal(4, Fort("IMPROVEMENTCLASS_GARRISON").rangeChange());
        Assert.Equal(1, Fort(null).rangeChange());
        // A tile with its own city keeps the plain sum: height 1 plus city 3 gives 4.
        Assert.Equal(4, new Tile { mGame = game, mHeight = new() { miRangeChange = 1 }, mCity = new() { miRangeChange = 3 } }.rangeChange());
        game.maeGameOptions.Clear();
        Assert.Equal(1, Fort().rangeChange());
    }

    [Fact]
    public void OneCityChallengeFoundingLimit()
    {
        game.maeGameOptions.Add(globals.GAMEOPTION_ONE_CITY_CHALLENGE);
        Player human = Start(true), ai = Start(false);
        human.miNumCities = ai.miNumCities = 2;
        Assert.False(game.isUnitInvalid(0, human));
        human.maiUnits[0] = ai.maiUnits[0] = 1;
        // Owning one founding unit makes unit 0 invalid for the human only; unit 1 does not found
        // cities, and the AI is not limited.
        Assert.True(game.isUnitInvalid(0, human));
        Assert.False(game.isUnitInvalid((UnitType)1, human));
        Assert.False(game.isUnitInvalid(0, ai));
        game.maeGameOptions.Clear();
        Assert.False(game.isUnitInvalid(0, human));
    }

    [Fact]
    public void CityCap()
    {
        bool CanFound(Player player, int iCities) { player.miNumCities = iCities; return player.canFoundCity(); }
        Player human = Start(true), ai = Start(false);
        game.maeGameOptions.Add(globals.GAMEOPTION_ONE_CITY_CHALLENGE);
        globals.MAX_CITIES = 5;
        // Expected caps: 3 for the human under the challenge, the 10 city sites for the AI, 5 from
        // MAX_CITIES without the option, and 10 again when MAX_CITIES is 0.
        Assert.True(CanFound(human, 2) && !CanFound(human, 3));
        Assert.True(CanFound(ai, 9) && !CanFound(ai, 10));
        game.maeGameOptions.Clear();
        Assert.True(CanFound(human, 4) && !CanFound(human, 5));
        globals.MAX_CITIES = 0;
        Assert.True(CanFound(human, 9) && !CanFound(human, 10));
    }

    [Fact]
    public void NationStart()
    {
        game.meDevelopment = 0;
        Player human = Start(true);
        // Development 0 grants two techs: the nation's tech 0 is acquired, and the stub's
        // addTechAvailable adds the lowest free ones, 1 and 2.
        Assert.Equal("1,2", string.Join(",", human.maeTechsAvailable));
        Assert.Equal("0", string.Join(",", human.maeTechsAcquired));
        Assert.Equal((LawType)5, human.maeActiveLaw[0]);
        Assert.False(human.maeActiveLaw.ContainsKey((LawClassType)1));
        Assert.True(human.hasLeader());

        game.mbCharacters = false;
        Player ai = Start(false);
        // With characters off, the AI is expected to own techs 0 to 2, keep 3 and 4 available and
        // have no leader.
        Assert.Equal("0,1,2", string.Join(",", ai.maeTechsAcquired));
        Assert.Equal("3,4", string.Join(",", ai.maeTechsAvailable));
        Assert.False(ai.hasLeader());
    }

    [Fact]
    public void LockedSaveOrders()
    {
        Player human = Start(true);
        human.maiYieldStockpile[0] = 5;
        human.maiYieldStockpile[1] = 25;
        game.maeGameOptions.Add(globals.GAMEOPTION_LOCKED_SAVE);
        Assert.True(human.canAct(2) && !human.canAct(3));
        human.act(2);
        Assert.Equal(3, human.getOrdersLeft());
        // Acting for 2 orders is expected to take 20 food as well (25 down to 5), and canAct(3)
        // fails even with 5 orders.
        Assert.Equal(5, human.maiYieldStockpile[1]);
        game.maeGameOptions.Clear();
        // Without the option only orders count, and 3 are left after act(2).
        Assert.True(human.canAct(3) && !human.canAct(4));
    }
}
