/*
 * Holds a path string, a placed location and a list of combo locations. Only the constructor sets
 * the properties, but the list stays shared with the caller.
 */
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Interfaces;

namespace EvdeMex.App.ReversiD.Battles.Core.ViewModels
{
    public class ComboablePair
    {
        public ComboablePair(string path, ILocation location, List<ILocation> comboLoc)
        {
            Path = path;
            PlacedLocation = location;
            ComboLoc = comboLoc;
        }

        public string Path { get; private set; }
        public ILocation PlacedLocation { get; private set; }
        public List<ILocation> ComboLoc { get; private set; }
    }
}
