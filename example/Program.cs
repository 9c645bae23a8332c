// Plays the game's part: loads the mod, starts a human and an AI player and prints what the mod changes.
using System;
using ps_Longplay_GameOptions;
using TenCrowns.GameCore;

var settings = new ModSettings();
var mod = new psExtraGameOptionsModEntry();
mod.Initialize(settings);
Game game = settings.Factory.CreateGame(settings);
foreach (string zName in args)
{
    // Each argument is looked up by reflection as a public field of Globals, so
    // "GAMEOPTION_ROLE_PLAYING" gives option 0; an unknown name, or a field that is not a
    // GameOptionType such as MAX_CITIES, ends the run with exit code 1.
    if (typeof(Globals).GetField(zName)?.GetValue(settings.Infos.Globals) is not GameOptionType eOption) { Console.Error.WriteLine($"Unknown game option: {zName}"); return 1; }
    game.maeGameOptions.Add(eOption);
}
// Development 0 lets development() find the stub's only entry; the NONE default would index -1.
game.meDevelopment = 0;
// The nation starts with tech 0; law class 1 maps to NONE.
var nation = new InfoNation { maeStartingTech = { 0 }, maeStartingLaw = { [0] = 0, [(LawClassType)1] = LawType.NONE } };
Player human = settings.Factory.CreatePlayer(), ai = settings.Factory.CreatePlayer();
human.start(game, 0, nation, true);
ai.start(game, (PlayerType)1, nation, false);
foreach (Player player in new[] { human, ai })
    Console.WriteLine($"{player.GetType().Name}, human {player.isHuman()}: techs available [{string.Join(", ", player.maeTechsAvailable)}], acquired [{string.Join(", ", player.maeTechsAcquired)}]; active laws [class, law] {string.Join(", ", player.maeActiveLaw)}; leader {player.hasLeader()}");
foreach (var (player, iCities) in new[] { (human, 1), (human, 2), (human, 3), (ai, 3) })
{
    player.miNumCities = iCities;
    Console.WriteLine($"Human {player.isHuman()}, {iCities} cities: may build founding unit 0 {!game.isUnitInvalid(0, player)}, may found a city {player.canFoundCity()}");
}

// The fort has no city of its own, only a territory city, so the stub's plain sum is height 1 plus
// 0.
var fort = new Tile { mGame = game, mHeight = new() { miRangeChange = 1 }, mbImprovement = true, mImprovementClass = new() { mzType = "IMPROVEMENTCLASS_FORT" }, mTerritory = new() { miRangeChange = 1 } };
var cityTile = new Tile { mGame = game, mHeight = new() { miRangeChange = 1 }, mCity = new() { miRangeChange = 2 } };
Console.WriteLine($"Range change: fort {fort.rangeChange()}, city {cityTile.rangeChange()}");

human.maiYieldStockpile = new[] { 5, 25 }; // orders, food
// Both calls ask about the same 5 orders and 25 food.
Console.WriteLine($"Human with 5 orders and 25 food: canAct(2) {human.canAct(2)}, canAct(3) {human.canAct(3)}");
human.act(2);
Console.WriteLine($"After act(2): orders {human.getOrdersLeft()}, food {human.maiYieldStockpile[1]}");

mod.Shutdown();
// This uses the same fort as before, so its value can be compared with the one printed while the
// mod was loaded.
Console.WriteLine($"After Shutdown: fort range change {fort.rangeChange()}");
return 0;
