/*
 * Wraps the "aura" child clip of the given asset: the constructor parks it stopped on frame 0 with
 * looping off, and the routine from Show plays it once from frame 1 when that routine runs.
 */
using System.Collections;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Views.ClassMatch {
    using pumpkin.display;

    internal class Aura : DisplayObjectContainer {
        public Aura(MovieClip asset) {
            _aura = asset.getChildByName<MovieClip>("aura");
            _aura.gotoAndStop(0);
            _aura.looping = false;
        }

        public IEnumerator Show() {
            return Routine2.Serial(
                Routine2.Func(() => {
                    _aura.gotoAndPlay(1);
                })
            );
        }
        
        public void Dispose() {
            removeAllChildren();
            _aura = null;
        }

        private MovieClip _aura;
    }
}
