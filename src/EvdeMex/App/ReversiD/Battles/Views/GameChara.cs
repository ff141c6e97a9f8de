namespace EvdeMex.App.ReversiD.Battles.Views
{
    using System.Collections;
    using System.Collections.Generic;
    using EvdeMex.App.ReversiD.Battles.Presentations;
    using EvdeMex.App.ReversiD.Utils;
    using EvdeMex.App.ReversiD.Views;
    using UnityEngine;

    /// <summary>
    /// キャラクター
    /// The character that stands on a piece put and shoots at the pieces it flips: it appears
    /// (Show), fires a fireball at each flipped piece (Shoot), draws the combo line to another
    /// character (Line) and goes (Hide).
    /// </summary>
    public class GameChara : MonoBehaviour, ILayoutElement
    {
        private Material _material;
        private int _shots;
        private FireBall _fireBall;

        private readonly Dictionary<Vector3, Vector2> _vertices3DTo2D = new Dictionary<Vector3, Vector2>();

        public bool IsShown { get; private set; }

        public bool ReqLayout { get; set; }

        public Dictionary<Vector3, Vector2> Vertices3DTo2D { get { return _vertices3DTo2D; } }

        /// <summary>
        /// How much of the character shows (1: all, 0: nothing).
        /// </summary>
        public float Transparent { get; set; } = 1f;
        public int ShotCount { get; private set; }

        public void ValidateRotation(SubstanceMode mode)
        {
            transform.rotation = Quaternion.identity;
        }

        public IEnumerator Show()
        {
            return Routine2.Func(() =>
            {
                IsShown = true;
                gameObject.SetActive(true);
            });
        }

        public IEnumerator Hide(bool withAnim)
        {
            return Hide();
        }

        public IEnumerator Hide()
        {
            return Routine2.Func(() =>
            {
                IsShown = false;
                gameObject.SetActive(false);
            });
        }

        public IEnumerator ShowParticles()
        {
            return Routine2.Wait(0.1f);
        }

        /// <summary>
        /// Gets ready to shoot count times.
        /// </summary>
        public void PrepareShoot(int count)
        {
            _shots = count;
            ShotCount = 0;
        }

        /// <summary>
        /// The character stays hidden while its fire ball shoots (a trap of the other side).
        /// </summary>
        public void ActiveOnlyFireBall()
        {
            gameObject.SetActive(true);
        }

        public void Revert_ActiveOnlyFireBall()
        {
            gameObject.SetActive(IsShown);
        }

        /// <summary>
        /// A fire ball of the pool (BattleObjectPool.FBPool) over the character, or back to it.
        /// </summary>
        public void ShowFireBall(int shooter, bool visible)
        {
            if (visible && _fireBall == null)
            {
                _fireBall = TakeFireBall();
                _fireBall.Show(true);
            }
            else if (!visible && _fireBall != null)
            {
                BattleObjectPool.FBPool.Return(_fireBall);
                _fireBall = null;
            }
        }

        private FireBall TakeFireBall()
        {
            var ball = BattleObjectPool.FBPool.New();
            ball.transform.parent = transform;
            return ball;
        }

        /// <summary>
        /// The idx-th shot at target: the fire ball shown (or another of the pool) flies there
        /// and goes back to its pool; a hit leaves a star.
        /// </summary>
        public IEnumerator Shoot(int idx, Vector3 target, bool hit, bool isSecret)
        {
            var ball = _fireBall ?? TakeFireBall();
            _fireBall = null;
            return Routine2.Serial(
                ball.Shoot(target, hit),
                Routine2.Func(() => ShotCount = Mathf.Min(_shots, idx + 1)));
        }

        /// <summary>
        /// The line of a combo from this character to another, with its fire, over the middle.
        /// </summary>
        public IEnumerator Line(Transform to, Vector3 mid, Quaternion rotation, float distance, bool isPlayersTurn)
        {
            return Routine2.Serial(
                Routine2.Func(() =>
                {
                    foreach (var resource in new[] { BattleEmbededResource.ComboLine, BattleEmbededResource.ComboLineFire })
                    {
                        var line = BattleEmbededResourceLoader.Instantiate<GameObject>(resource);
                        line.transform.position = mid;
                        line.transform.rotation = rotation;
                        line.transform.localScale = new Vector3(1f, 1f, distance);
                        ParticleManager.PlayParticle(line);
                        line.AddComponent<LifeTime>().Time = 1f;
                    }
                }),
                Routine2.Wait(0.2f));
        }

        public IEnumerator SetTex(Material material)
        {
            return Routine2.Func(() => _material = material);
        }

        public void ResetShader()
        {
        }
    }

    /// <summary>
    /// 猛毒
    /// The mark of a deadly poison on a cell, whose level rises each turn it lasts.
    /// </summary>
    public class DeadlyPoison : MonoBehaviour
    {
        public Transform Location { get; set; }

        public int Level { get; private set; }

        public IEnumerator LvUp()
        {
            return Routine2.Func(() => Level++);
        }
    }

    /// <summary>
    /// Calls back the events of an animation (its markers), then forgets them on Reset.
    /// </summary>
    public class AnimatorEventListener : MonoBehaviour
    {
        private System.Action _onEvent;

        public void Listen(System.Action onEvent)
        {
            _onEvent = onEvent;
        }

        public void OnAnimationEvent()
        {
            if (_onEvent != null)
            {
                _onEvent();
            }
        }

        public void Reset()
        {
            _onEvent = null;
        }
    }
}
