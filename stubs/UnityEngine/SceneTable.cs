// Part of the stand-in for the Unity engine: what the game's unwritten scenes hold beyond the wiring, as data.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal static class SceneTable
    {
        // Fields whose objects start hidden (besides every Debug_ field).
        internal static readonly HashSet<string> Hidden = new HashSet<string>
        {
            "EventView.SelectButtonsRT", "EventView.FinPanelRT", "EventView.GoodEffectImage", "EventView.BadEffectImage",
            "DialogView.PositiveButton", "DialogView.SecondPositiveButton", "AlbumView.BodyRT",
            "RouletteView.BodyRT", "RouletteView.StartGO", "RouletteView.ResultPanelGO", "RouletteView.ResultIconImage",
            "RouletteView.ResultIconFrameImageRT", "PhotoView.PhotoImage", "PurchaseDialogView.IndicatorPanel", "StageButton.completeGO",
        };

        // Fields left empty.
        internal static readonly HashSet<string> Empty = new HashSet<string> { "EventView.TalentImage" };

        // Array lengths and the names of their elements' objects.
        internal static readonly Dictionary<string, (int length, string name, int first)> Arrays = new Dictionary<string, (int, string, int)>
        {
            ["AlbumView.PhotoImages"] = (12, "photo{0:D3}", 1),
            ["MainView.FeverLogoParticleTRs"] = (5, "FeverLogoParticleTRs{0}", 0),
        };

        // Components placed in scenes: object name, component type, and a string field to set.
        internal static readonly Dictionary<string, (string child, string type, string field, string value)[]> Placed =
            new Dictionary<string, (string, string, string, string)[]>
            {
                ["StageSelectScene"] = Enumerable.Range(1, 6).Select(i => ("talent0" + i, "StageButton", "TalentId", "talent0" + i)).ToArray(),
                ["MainScene"] = new[] { ("NativeAd", "NativeAd", (string)null, (string)null) },
                ["LoadingScene"] = new[] { ("Spinner", "RotationComponent", (string)null, (string)null) },
            };
    }
}
