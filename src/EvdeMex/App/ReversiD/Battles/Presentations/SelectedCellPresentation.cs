/*
 * Keeps one shared highlight object that marks the selected board cell. Initialize instantiates it
 * once and hides it, and later calls do nothing. ChangeLocation moves it onto a cell, while Show
 * and Hide toggle it and do nothing before Initialize.
 */
namespace EvdeMex.App.ReversiD.Battles.Presentations
{
    public static class SelectedCellPresentation
    {
        private static UnityEngine.GameObject _selected;

        public static void Initialize()
        {
            if (_selected != null)
            {
                return;
            }

            _selected = EvdeMex.App.ReversiD.Battles.Views.BattleEmbededResourceLoader.Instantiate<UnityEngine.GameObject>(EvdeMex.App.ReversiD.Battles.Views.BattleEmbededResource.selectedCell);
            Hide();
        }

        public static UnityEngine.Transform Transform { get { return _selected.transform; } }

        public static void ChangeLocation(EvdeMex.App.ReversiD.Common.Interfaces.ILocation loc)
        {
            // Unlike Show and Hide, this method and Transform use _selected without a null check,
            // so Initialize must run first. After reparenting to the cell and resetting local
            // rotation and scale, the object sits 1.03 units above the cell's origin in the cell's
            // own space.
            var transform = _selected.transform;
            var cell = EvdeMex.App.ReversiD.Battles.Views.GameBoardView.Instance.GetCellByLocation(loc);

            transform.parent = cell.transform;
            transform.localPosition = new UnityEngine.Vector3(0, 1.03f, 0);
            transform.localRotation = UnityEngine.Quaternion.identity;
            transform.localScale = UnityEngine.Vector3.one;
        }

        public static void Show()
        {
            if (_selected == null)
            {
                return;
            }

            _selected.SetActive(true);
        }

        public static void Hide()
        {
            if (_selected == null)
            {
                return;
            }

            _selected.SetActive(false);
        }
    }
}
